using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// One request, waited on as a coroutine until its answer comes or Config.DefaultTimeout passes.
/// Then HTTP.beforeCallback gets it with the callback. A request the newbie guide answers itself
/// (GuideServer) has no www and gets its answer a frame later.
/// </summary>
public class HTTPOperation : IEnumerator
{
    private static int errorTimes = 0;

    public WWW www;
    public HTTPCallback callback;

    private string url;
    private WWWForm form;
    private JsonData json;
    private float startTime;
    private bool waited;
    private bool done;

    public HTTPOperation(string url, WWWForm form)
    {
        this.url = url;
        this.form = form;
        startTime = Time.realtimeSinceStartup;
        if (!GuideServer.IsGuideRequest(url))
        {
            www = new WWW(url, form);
        }
    }

    public static void ResetErrorTimes()
    {
        errorTimes = 0;
    }

    /// <summary>
    /// True once the answer has been handed on.
    /// </summary>
    public bool isDone
    {
        get { return done; }
    }

    public string error
    {
        get
        {
            if (www == null)
            {
                return null;
            }
            return www.isDone ? www.error : "Request timeout.";
        }
    }

    public string text
    {
        get { return www != null && www.isDone ? www.text : null; }
    }

    /// <summary>
    /// The answer's data as callbacks get it; null on an error or timeout.
    /// </summary>
    public JsonData GetJsonData()
    {
        return json;
    }

    /// <summary>
    /// The error with the count of failed requests since ResetErrorTimes.
    /// </summary>
    public string GetErrorLog()
    {
        return error + " (errors: " + errorTimes + ")";
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        if (done)
        {
            return false;
        }
        if (www == null ? !waited : !www.isDone && Time.realtimeSinceStartup - startTime < Config.DefaultTimeout)
        {
            waited = true;
            return true;
        }
        done = true;
        HTTPCallback cb = callback ?? (data => json = data);
        if (www == null)
        {
            GuideServer.Respond(url, form, cb);
            return false;
        }
        if (!string.IsNullOrEmpty(error))
        {
            errorTimes++;
        }
        HTTP.beforeCallback(cb, this);
        return false;
    }

    public void Reset()
    {
    }
}
