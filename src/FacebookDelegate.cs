/*
 * Connects the game to the Facebook Unity SDK. It initializes the SDK, logs in and fetches the
 * profile, posts feed shares, sends app requests, and turns the profile JSON into a signed form.
 * Static fields hold one pending callback per operation, so each new call replaces the previous
 * one, and the Logout event clears them all. Login stores its callbacks and a start time, then
 * runs LoginInternal at once or defers it to OnInitComplete. LoginInternal requests permissions if
 * needed, then asks the Graph API for /me. The reply goes to GetUserDataCallback or OnLoginFail,
 * and either one fires one callback and clears both. Update fails a login that takes too long
 * while the game is still loading.
 */
using Facebook.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Facebook代理
/// </summary>
public class FacebookDelegate : MonoBehaviour
{
    #region Field

    /// <summary>
    /// FB Permissions
    /// </summary>
    private static string FBPermissions = "public_profile,email,user_friends";
    /// <summary>
    /// 成功回调
    /// </summary>
    private static UnityAction<string> successCallback;

    /// <summary>
    /// 失败回调
    /// </summary>
    private static UnityAction<bool, string> failCallback;

    /// <summary>
    /// 初始化回调
    /// </summary>
    private static UnityAction initCallback;

    /// <summary>
    /// 分享回调
    /// </summary>
    private static UnityAction shareCallback;

    /// <summary>
    /// 邀请回调
    /// </summary>
    private static InviteCallback inviteCallback;

    /// <summary>
    /// 索取回调
    /// </summary>
    private static SendSpinsCallback sendSpinsCallback;

    /// <summary>
    /// 登入时间
    /// </summary>
    private static float loginTime;

    #endregion

    #region General

    /// <summary>
    /// Start
    /// </summary>
    IEnumerator Start()
    {        
        // Start runs as a coroutine and calls FB.Init again every 10 seconds until the SDK reports
        // it is initialized, so a slow or failed init is retried.
        while (!FB.IsInitialized)
        {
            Log("FB init. time: " + Time.time);
            FB.Init(OnInitComplete, OnHideUnity);
            yield return new WaitForSeconds(10f);
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        //FB登入超时
        if (Global.gameStatus == GameStatus.Loading && loginTime > 0 && !Utils.IsUnityEditor() && Time.time - loginTime > Config.FacebookLoginTimeout)
        {
            // loginTime is nonzero only between Login and its outcome, and OnLoginFail sets it
            // back to 0, so this fires once. For example, with a timeout of 20, a login started at
            // time 5 fails on the first loading frame after time 25. The check is skipped in the
            // editor.
            OnLoginFail(false, "Time out.");
        }
    }

    /// <summary>
    /// 启用时被调用
    /// </summary>
    void OnEnable()
    {
        // Paired with RemoveListener in OnDisable, so the handler is never registered twice on the
        // same component.
        EventCenter.AddListener("Logout", OnLogout);
    }

    /// <summary>
    /// 禁用时被调用
    /// </summary>
    void OnDisable()
    {
        EventCenter.RemoveListener("Logout", OnLogout);
    }

    /// <summary>
    /// 暂停应用时被调用
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // Reports an app activation each time the app resumes (pause is false), but only after
        // init has finished.
        if (!pause && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// OnLogout
    /// </summary>
    /// <param name="args">Args</param>
    private void OnLogout(object args)
    {
        // A login, invite or spins reply that arrives after this finds null callbacks and is
        // dropped. ShareCallback still shows its tip.
        loginTime = 0;
        successCallback = null;
        failCallback = null;
        initCallback = null;
        shareCallback = null;
        inviteCallback = null;
        sendSpinsCallback = null;
    }

    #endregion

    #region Login

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="success">成功回调</param>
    /// <param name="fail">失败回调</param>
    public static void Login(UnityAction<string> success, UnityAction<bool, string> fail)
    {
        //回调
        successCallback = success;
        // A second Login before the first finishes overwrites both callbacks, so only the latest
        // caller gets an answer.
        failCallback = fail;
        // Starts the timeout that Update watches.
        loginTime = Time.time;

        //Login internal
        if (FB.IsInitialized)
        {
            LoginInternal();
        }
        else
        {
            // Deferred until OnInitComplete, which runs it once and clears it.
            initCallback = LoginInternal;
        }
    }

    /// <summary>
    /// 登出
    /// </summary>
    public static void Logout()
    {
        // Only signs out of the SDK; the static callbacks are cleared by the Logout event handler,
        // not here.
        FB.LogOut();
    }

    /// <summary>
    /// 初始化操作
    /// </summary>
    private static void OnInitComplete()
    {
        FB.ActivateApp();

        // Runs a deferred login once; clearing it keeps a later init completion from starting the
        // login again.
        if (initCallback != null)
        {
            initCallback();
            initCallback = null;
        }

        Log("OnInitComplete.");
    }

    /// <summary>
    /// 显示Unity时被调用
    /// </summary>
    private static void OnHideUnity(bool isUnityShown)
    {
        Log("FB OnHideUnity. isUnityShown:" + isUnityShown);
    }

    /// <summary>
    /// 登录成功
    /// </summary>
    private static void OnLoginSuccess()
    {
        // The raw JSON of this Graph reply is what the success callback receives and what
        // AddFields later parses.
        FB.API("/me?fields=name,first_name,gender,email,id", HttpMethod.GET, GetUserDataCallback);
    }

    /// <summary>
    /// 获取用户数据回调
    /// </summary>
    /// <param name="result">结果</param>
    private static void GetUserDataCallback(IGraphResult result)
    {
        Log("Get user data callback. " + result.RawResult);

        //Login success
        loginTime = 0;
        // loginTime is already 0 at this point, so the timeout can no longer fire. Clearing both
        // callbacks on success means a later failure finds nothing to call.
        if (string.IsNullOrEmpty(result.Error))
        {
            if (successCallback != null)
            {
                successCallback(result.RawResult);
                successCallback = null;
                failCallback = null;
            }
        }
        else
        {
            // A Graph error counts as a failure that was not cancelled.
            OnLoginFail(false, result.Error);
        }
    }

    /// <summary>
    /// 登录失败
    /// </summary>
    /// <param name="cancelled">是否取消</param>
    /// <param name="error">错误</param>
    private static void OnLoginFail(bool cancelled, string error)
    {
        loginTime = 0;
        if (failCallback != null)
        {
            failCallback(cancelled, error);
            successCallback = null;
            failCallback = null;
        }
    }

    /// <summary>
    /// 登录内部实现
    /// </summary>
    private static void LoginInternal()
    {
        if (!FB.IsLoggedIn)
        {
            // Same set as the FBPermissions string, passed as a list because the SDK takes a list.
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
        else
        {
            OnLoginSuccess();
        }
    }

    /// <summary>
    /// 登录回调
    /// </summary>
    /// <param name="result">结果</param>
    private static void LoginCallback(ILoginResult result)
    {
        Log(result.RawResult);

        // Success is decided by FB.IsLoggedIn, not by fields of the result.
        if (FB.IsLoggedIn)
        {
            OnLoginSuccess();
        }
        else
        {
            // Passing Cancelled lets the caller tell a user cancel apart from an error.
            OnLoginFail(result.Cancelled, result.Error);
        }
    }

    #endregion

    #region Share

    /// <summary>
    /// 分享动态
    /// </summary>
    public static void Share(string type, UnityAction callback, Hashtable hash = null)
    {
        //回调
        shareCallback = callback;

		//图片描述
		string caption = Language.GetText(string.Format("Feed.{0}.caption", type));
		// Every text is looked up by key from the type. For example, type "Win" reads
		// "Feed.Win.picture", and that value is appended to the CDN image path.
		string picture = Language.GetText(string.Format("Feed.{0}.picture", type));
        string description = Language.GetText(string.Format("Feed.{0}.description", type));
        string linkName = Language.GetText(string.Format("Feed.{0}.linkName", type));

        //building name
        if (hash != null && hash.ContainsKey("buildid") && hash["buildid"] != null)
        {
            // Unboxes buildid as an int to index the localized building-name array and stores the
            // name under "build" for the templates. The cast throws if the value is not a boxed
            // int.
            hash["build"] = Language.GetArray("Common.yourBuildingName")[(int)hash["buildid"]];
        }

        //friend id
        string friendID = string.Empty;
        if (hash != null && hash.ContainsKey("platformUid") && hash["platformUid"] != null)
        {
            friendID = (string)hash["platformUid"];
            // Empty or "0" both become an empty friend id, so no target id is passed to FeedShare.
            if (string.IsNullOrEmpty(friendID) || friendID == "0")
            {
                friendID = string.Empty;
            }
        }

        //字符串模板化
        if (hash != null)
        {
			// Only description and linkName are templated with the hash; caption and picture are
			// used as read.
			description = StringTemplate.Parse(description, hash);
            linkName = StringTemplate.Parse(linkName, hash);
        }

        //FB动态分享
		FB.FeedShare(friendID, new Uri(Global.FeedUrl), linkName, caption, description, new Uri(Global.CdnUrl + "img/" + Global.userData.feedTag + picture), null, ShareCallback);
        // Shows the loading indicator while the share dialog is open; ShareCallback hides it.
        EventCenter.Invoke("LoadingActive", true);
    }

    /// <summary>
    /// 分享回调
    /// </summary>
    private static void ShareCallback(IShareResult result)
    {
        // Hidden first, whatever the outcome.
        EventCenter.Invoke("LoadingActive", false);

        //判断是否取消
        if (!result.Cancelled)
        {
            // A cancel shows no tip and raises no FBShare event, but shareCallback still runs
            // below.
            if (string.IsNullOrEmpty(result.Error))
            {
				TopTip.Show(Language.GetText("Feed.success"));
                EventCenter.Invoke("FBShare", "success");
            }
            else
            {
				TopTip.Show(Language.GetText("Feed.false"));
                EventCenter.Invoke("FBShare", "fail");
            }
        }

        //分享回调
        if (shareCallback != null)
        {
            // shareCallback is not cleared, so it stays set until the next Share or a logout.
            shareCallback();
        }
    }
    #endregion

    #region Field
    /// <summary>
    /// 添加字段
    /// </summary>
    public static void AddFields(string result, WWWForm form)
    {
        //转换为JSON对象
        JsonData json = null;
        // If the JSON cannot be parsed, the stack trace is logged and nothing is added to the
        // form.
        try
        {
            json = JsonMapper.ToObject(result);
        }
        catch (Exception e)
        {
            LogError(e.StackTrace);
            return;
        }

        // id, name and gender must all be present, or the form is left untouched. email is
        // optional and defaults to an empty string.
        if (json != null && json.Keys.Contains("id") && json.Keys.Contains("name") && json.Keys.Contains("gender"))
        {
            //id
            string id = JsonUtils.GetString(json, "id", string.Empty);

            //name
            string name = JsonUtils.GetString(json, "name", string.Empty);

            //gender
            string gender = JsonUtils.GetString(json, "gender", string.Empty);

            //字段
            form.AddField("siteuid", id);
            form.AddField("name", name);
            form.AddField("gender", gender);
            form.AddField("email", JsonUtils.GetString(json, "email", string.Empty));
            // sig is the MD5 of "id|name|gender|key". For example, id 12, name Ann and gender
            // female give "12|Ann|female|" followed by the key, so a holder of the same key can
            // recompute it.
            form.AddField("sig", Utils.StringToMD5(string.Format("{0}|{1}|{2}|{3}", id, name, gender, Config.UserDataKey)));
        }
    }

    /// <summary>
    /// 获取AccessToken
    /// </summary>
    public static string AccessToken
    {
        get
        {
            // Precondition: a current access token must exist, meaning login has completed.
            // Otherwise dereferencing CurrentAccessToken fails.
            return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        }
    }
    #endregion

    #region Invite

    /// <summary>
    /// 邀请
    /// </summary>
    public static void Invite(IEnumerable<string> to, InviteCallback callback)
    {
        //回调
        inviteCallback = callback;

        //发送邀请
        FB.AppRequest(Language.GetText("UI.friends.invite.msg"), to, null, null, null, Global.userData.uid.ToString(), Language.GetText("UI.friends.invite.title"), OnInviteCallback);
    }

    /// <summary>
    /// 邀请回调
    /// </summary>
    private static void OnInviteCallback(IAppRequestResult result)
    {
        //回调
        if (inviteCallback != null)
        {
            // Sends RawResult only when there is no error and no cancel, and an empty string
            // otherwise, so callers detect failure by an empty string. To and RequestID are passed
            // either way. The callback stays set afterwards.
            inviteCallback((string.IsNullOrEmpty(result.Error) && !result.Cancelled) ? result.RawResult : string.Empty, result.To, result.RequestID);
        }
    }

    #endregion

    #region Spins

    /// <summary>
    /// 索取金币
    /// </summary>
    /// <param name="to">请求名单</param>
    /// <param name="callback">回调</param>
    public static void SendSpins(IEnumerable<string> to, SendSpinsCallback callback)
    {
        //回调
        sendSpinsCallback = callback;

        //发送邀请
        FB.AppRequest(Language.GetText("Feed.SpinSent.linkName"), to, null, null, null, Global.userData.uid.ToString(), Language.GetText("Feed.SpinSent.caption"), OnSendSpinsCallback);
    }

    /// <summary>
    /// 索取回调
    /// </summary>
    private static void OnSendSpinsCallback(IAppRequestResult result)
    {
        //回调
        if (sendSpinsCallback != null)
        {
            // Same contract as OnInviteCallback: an empty string signals an error or a cancel.
            sendSpinsCallback((string.IsNullOrEmpty(result.Error) && !result.Cancelled) ? result.RawResult : string.Empty, result.To, result.RequestID);
        }
    }

    #endregion

    #region Utils
    /// <summary>
    /// 打印信息
    /// </summary>
    private static void Log(string message)
    {
        // The class-name prefix lets these log lines be filtered.
        Debug.Log(string.Format("[{0}] {1}", typeof(FacebookDelegate).Name, message));
    }

    /// <summary>
    /// 打印错误
    /// </summary>
    private static void LogError(string message)
    {
        Debug.LogError(string.Format("[{0}] {1}", typeof(FacebookDelegate).Name, message));
    }
    #endregion
}
