/// <summary>
/// The game's log: writes through UnityEngine.Debug only while enabled, which GameController turns
/// on in the editor, or when the feedback logger or a Reporter is there.
/// </summary>
public static class Debug
{
	public static bool enabled = true;

	public static void Log(object message, UnityEngine.Object context = null)
	{
		if (enabled) UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message, UnityEngine.Object context = null)
	{
		if (enabled) UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message, UnityEngine.Object context = null)
	{
		if (enabled) UnityEngine.Debug.LogError(message);
	}
}
