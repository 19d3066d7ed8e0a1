using UnityEngine;

/// <summary>
/// Sends the game's requests. Paths are relative; beforeReqeust makes them whole.
/// </summary>
public static class HTTP
{
    public static HTTPBeforRequest beforeReqeust;
    public static HTTPBeforeCallback beforeCallback;

    /// <summary>
    /// The request goes out at once; yield on the operation to wait for its answer.
    /// </summary>
    public static HTTPOperation Submit(string url, WWWForm form = null)
    {
        if (beforeReqeust != null)
        {
            beforeReqeust(ref url, ref form);
        }
        return new HTTPOperation(url, form);
    }

    /// <summary>
    /// The callback gets the answer's data, or null on an error or timeout. It survives scene loads.
    /// </summary>
    public static void Submit(string url, WWWForm form, HTTPCallback callback)
    {
        HTTPOperation operation = Submit(url, form);
        operation.callback = callback;
        CoroutineProxy.StartWithoutStop(operation);
    }
}
