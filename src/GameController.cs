/*
 * Boots the game once and keeps running across scene loads. Awake sets up logging, the crash
 * reporter, language, user data and the HTTP hooks. Start subscribes to the login, game-start,
 * logout, bind and update events. Those handlers move the game from login to playing and back:
 * login data is parsed, then the playing session starts (music, UI data, a heartbeat client and
 * optional WiFi preloading). Logout clears global state and returns to the login scene. Every HTTP
 * request and response is rewritten by the two hooks at the end.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Holoville.HOTween;
using Mogo.Util;
using Mogo.RPC;

public class GameController : MonoBehaviour
{
    private DateTime pauseTime;
    /// <summary>
    /// Static, so it outlives this object: each GameStart replaces it, and OnLogout disconnects
    /// whichever instance is current.
    /// </summary>
    private static WebScoketClient webSocketClient;
    
    /// <summary>
    /// Runs before Start, so every subsystem initialised here is ready before any event listener
    /// below can fire.
    /// </summary>
    private void Awake()
    {
        // Keeps the controller through scene changes; it is removed only at the end of the Logout
        // coroutine.
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = Config.TargetFrameRate;

        // In the editor logging is always on. In builds it is on only if the feedback logger flag
        // is set or a Reporter exists in the scene.
        if (Utils.IsUnityEditor())
        {
            Debug.enabled = true;
        }
        else
        {
            Reporter reporter = FindObjectOfType<Reporter>();
            Debug.enabled = FeedbackPanel.Commond.showLogger || reporter != null;
        }

        Language.Initialize();
        Global.userData.Initialize();
        Global.CgiBaseUrl = Config.CgiBaseUrl;
        HTTPOperation.ResetErrorTimes();

        // The crash reporter is set up only when an app id is configured. A stored "User.uid" is
        // used if present, otherwise "1000".
        if (!string.IsNullOrEmpty(Config.BuglyAppId))
        {
            BuglyAgent.ConfigDefault(Language.CurrentLanguage, Global.userData.version, PlayerPrefs.GetString("User.uid", "1000"), 10000);
            BuglyAgent.ConfigDebugMode(false);
            BuglyAgent.InitWithAppId(Config.BuglyAppId);
            BuglyAgent.EnableExceptionHandler();
        }

        // These hooks are installed before any request can be sent, so every call through HTTP
        // gets default fields and the base URL added, and every response goes through
        // GameHTTPBeforeCallback.
        HTTP.beforeReqeust = GameHTTPBeforeRequest;
        HTTP.beforeCallback = GameHTTPBeforeCallback;

        HOTween.Init(true, true, true);
        FeedbackPanel.Commond.Initialize();
        ImgUtils.Init();
        NativeInterface.Init();

        EventCenter.RegisterNonRealTimeEvent("GameStart");
        // Gives the first resume a baseline even when no pause event arrived before it.
        pauseTime = System.DateTime.Now;
        AndroidBtnBack.Init();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            pauseTime = System.DateTime.Now;
            Debug.Log("Game Pause:" + pauseTime.ToString("HH:mm:ss"));
        }
        else
        {
            // The idle-time checks run only while playing with guide equal to 0. If ReloginTime
            // were 600 and UpdateTime 60, a 120-second pause would refresh through UpdateGame and
            // a 700-second pause would log out. Relogin is tested first, so it wins when both
            // limits are passed.
            if (Global.gameStatus == GameStatus.Playing && Global.userData.guide == 0)
            {
                DateTime curTime = System.DateTime.Now;
                Debug.Log("Game Replay:" + curTime.ToString("HH:mm:ss"));
                
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidNative.DisposePush();
                }
                
                TimeSpan span = curTime - pauseTime;

                double totalSeconds = span.TotalSeconds;
                if (totalSeconds >= Config.ReloginTime)
                {
                    EventCenter.Invoke("Logout", Global.loginType);
                }
                else if (totalSeconds >= Config.UpdateTime)
                {
                    StartCoroutine(UpdateGame());
                }
            }
            else
            {
                Debug.Log("Game Replay.");
            }
        }
        AudioPlayer.OnApplicationPause(pause);
    }

    /// <summary>
    /// 玩家拉起，服务器时间未变化，则走更新流程
    /// </summary>
    private IEnumerator UpdateGame()
    {
        // Does nothing while guide is above 0, whether it was started from a resume or from
        // RequestUpdateGame.
        if (Global.userData.guide > 0)
        {
            yield break;
        }
		BadGuysModel.Instance.needRefresh = true;

        EventCenter.Invoke("LoadingActive", true);
        HTTPOperation operation = HTTP.Submit("game/update/", null);
        yield return StartCoroutine(operation);        
        LitJson.JsonData json = operation.GetJsonData();
        // A missing "ret" reads as int.MinValue, so only an explicit 0 applies the update. Either
        // way, the loading overlay is hidden at the end.
        if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
        {
            Global.userData.ParseFromUpdateGame(json);
            EventCenter.Invoke("MainPeoperty");
            // The buildings are awaited before new islands are searched for and GameUpdated is
            // raised, so listeners see the refreshed island.
            yield return StartCoroutine(Global.selfIsland.UpdateBuildings());
            Global.islandData.TryFindNewIsland();
            StartCoroutine(UIMessage.LoginMsg());
            
            EventCenter.Invoke("GameUpdated");
        }
        EventCenter.Invoke("LoadingActive", false);
    }

    private void Start()
    {
        EventCenter.AddListener<object>("LoginSuccess", OnLoginSuccess);
        EventCenter.AddListener<object>("GameStart", OnGameStart);
        EventCenter.AddListener<object>("Logout", OnLogout);
        EventCenter.AddListener<object>("BindAccount", OnBindAccount);
        EventCenter.AddListener<object>("RequestUpdateGame", OnRequestUpdateGame);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<object>("LoginSuccess", OnLoginSuccess);
        EventCenter.RemoveListener<object>("GameStart", OnGameStart);
        EventCenter.RemoveListener<object>("Logout", OnLogout);
        EventCenter.RemoveListener<object>("BindAccount", OnBindAccount);
        EventCenter.RemoveListener<object>("RequestUpdateGame", OnRequestUpdateGame);
    }

    private void OnLoginSuccess(object args)
    {
        // Expects the raw login JsonData. The same object then feeds the user data, the login task
        // queue and the activity center.
        LitJson.JsonData json = args as LitJson.JsonData;
        Global.userData.Parse(json);
        PaymentData.Init();
		
        StartCoroutine(Mogo.Util.LoginTaskQueue.Run(json));
        StartCoroutine(ActivityCenter.Initialize(json));
    }

    private void OnGameStart(object args)
    {
        // Unsubscribes itself, so the playing-session setup runs once for each controller
        // instance.
        EventCenter.RemoveListener<object>("GameStart", OnGameStart);
        Global.gameStatus = GameStatus.Playing;

        AudioPlayer.Play(new AudioParms("BackgroundMusic.mp3").Type(AudioType.Music).Loop());
        
        Global.camera.AddLitener();
        UIFreeSpins.InitData();
        UIMap.InitData();
        UIDailyBonus.InitData();
        NativeInterface.RegisterXg();
        RewardMoney.AddListener();
        ExceedFriend.AddListener();
        UIIslandUpgrade.CalculateBuildNum(null);
        InviteActivities.Init();
        InviteActivities.AddListener();
        UIFirstPay.init();
        OnlineData.Init();
        StartCoroutine(FeedbackPanel.InitNotice());

        webSocketClient = new WebScoketClient();
        StartCoroutine(webSocketClient.Heartbeat());
        
        if (!string.IsNullOrEmpty(Config.BuglyAppId))
        {
            BuglyAgent.SetUserId(Global.userData.uid.ToString());
        }
		
        if (!Global.isGuest)
        {
            UIFriends.Init();
        }
		
        // With guide equal to 0 the main UI and menu button are shown and the buy button is
        // enabled. Otherwise only the buy button is disabled.
        if (Global.userData.guide == 0)
        {
            EventCenter.Invoke("UIMainToggle", Utils.Hash(new object[] { "show", true }));
            EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash(new object[] { "show", true }));
            EventCenter.Invoke("MainBuyActive", true);
        }
        else
        {
            EventCenter.Invoke("MainBuyActive", false);
        }

        // Bundle preloading is attempted only on a local-area connection.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            LoadViaWiFi();
        }
        
        DolphinController.CreateDolphins();
    }

    private void LoadViaWiFi()
    {
        string url = null;
        int i;
        // islandAssets is indexed from 1 to maxIslandId. The loop stops at the first island whose
        // bundle is neither cached nor packed. For example, with maxIslandId 3, where island 1 is
        // cached and island 2 is not, only island 2 is loaded.
        for (i = 1; i <= Global.userData.maxIslandId; ++i)
        {
            url = AssetBundleManager.islandAssets[i].islandAssetBundle;
            if (!AssetBundleManager.IsCached(url) && !Island.IsPackedAssetBundle(url))
            {
                break;
            }
        }
        // i passes maxIslandId only when every island qualified, so there is nothing to load.
        if (i > Global.userData.maxIslandId)
        {
            return;
        }
        // At most one bundle is loaded per game start, and it is unloaded right away, including
        // its loaded objects.
        AssetBundleManager.LoadAssetBundle(url);
        AssetBundleManager.UnloadAssetBundle(url, true);
    }

    private void OnBindAccount(object o)
    {
        FacebookDelegate.Login(OnFBLoginSuccess, OnFBLoginFail);
    }

    private void OnRequestUpdateGame(object o)
    {
        // Update requests are ignored until GameStart has set the status to Playing.
        if (Global.gameStatus == GameStatus.Playing)
        {
            StartCoroutine(UpdateGame());
        }
    }

    private IEnumerator BindAccount(string result)
    {
        Debug.Log("BindAccount");
        EventCenter.Invoke("LoadingActive", true);
        WWWForm form = new WWWForm();
        form.AddField("access_token", FacebookDelegate.AccessToken);
        FacebookDelegate.AddFields(result, form);
        HTTPOperation operation = HTTP.Submit("game/bind/", form);
        yield return StartCoroutine(operation);                
        // The overlay is hidden before the response is checked, so it closes on failure too.
        EventCenter.Invoke("LoadingActive", false);
        LitJson.JsonData json = operation.GetJsonData();        
        int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
        // A ret of 0 or 1 logs out with 1 as the auto-login type. Any other value, including a
        // missing ret, reports bad network.
        if (ret == 0 || ret == 1)
        {
            EventCenter.Invoke("Logout", 1);
            yield break;
        }
        NetUtils.BadNetwork();
    }

    private void OnFBLoginSuccess(string result)
    {
        StartCoroutine(BindAccount(result));
    }

    private void OnFBLoginFail(bool canceled, string error)
    {
        TopTip.Show(Language.GetText("Common.connectFBFailed"));
    }

    private void OnLogout(object args)
    {
        // The event argument must be null or a boxed int, because the cast throws on any other
        // type.
        Global.autoLoginType = args == null ? LoginType.None : (int)args;
        Global.Reset();
        AssetBundleManager.Reset();
        Popup.Reset();
        VirtualList.Reset();
        // All listeners are dropped before the scene reload, so nothing reacts to events during
        // teardown. This object's own OnDestroy then removes listeners that are already gone.
        EventCenter.RemoveAll();
        LightmapSetter.RemoveAll();
        AudioPlayer.StopAll();
        if (webSocketClient != null) {
            webSocketClient.Disconnect();
        }
        StartCoroutine(Logout());
    }

    /// <summary>
    /// The order matters: proxied coroutines stop first, then the login scene loads. Unused assets
    /// are released a frame later, and this persistent object is destroyed only after one more
    /// frame.
    /// </summary>
    private IEnumerator Logout()
    {
        CoroutineProxy.StopAll();
        yield return SceneManager.LoadSceneAsync(Levels.Login);
        yield return 0;
        Resources.UnloadUnusedAssets();
        yield return 0;
        Destroy(this.gameObject);
        System.GC.Collect();
    }

    private void GameHTTPBeforeRequest(ref string url, ref WWWForm wwwForm)
    {
        Debug.Log("BeforeRequest: " + url);

        // Callers pass relative paths such as "game/update/"; the base URL and default form fields
        // are added here.
        wwwForm = NetUtils.AddDefaultFields(wwwForm);
        url = NetUtils.AddCGIBaseURL(url);
    }

    private void GameHTTPBeforeCallback(HTTPCallback callback, HTTPOperation operation)
    {
        WWW www = operation.www;
        LitJson.JsonData json = null;
        // Each branch only logs: transport errors, unfinished requests and text that is not JSON
        // all leave json null.
        if (!string.IsNullOrEmpty(www.error))
        {
            if (Global.CgiBaseUrl == Config.CgiBaseUrl)
            {
                Debug.LogError(www.url + ": " + operation.GetErrorLog());
            }
            else
            {
                Debug.LogError(www.url + ": " + operation.GetErrorLog());
            }
        }
        else if (!www.isDone)
        {
            if (Global.CgiBaseUrl == Config.CgiBaseUrl)
            {
                Debug.LogError(www.url + ": Request timeout.");
            }
            else
            {
                Debug.LogError(www.url + ": Request timeout.");
            }
        }
        else
        {
            Debug.Log(www.url + ": " + www.text);
            try
            {
                json = LitJson.JsonMapper.ToObject(www.text);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }
        
        if (callback != null)
        {
            // The callback gets only the "_d" payload, with "_t" copied into it when present. It
            // gets null when there was an error, a timeout, a parse failure or no "_d".
            LitJson.JsonData data = json != null && json.Keys.Contains("_d") ? json["_d"] : null;
            if (data != null && json.Keys.Contains("_t"))
            {
                data["_t"] = json["_t"];
            }
            callback(data);
        }
    }
    
    void Update()
    {
        // The Escape key is handled only while guide equals 0.
        if(Input.GetKeyDown(KeyCode.Escape) && Global.userData.guide == 0)
        {
            AndroidBtnBack.OnClick();
        }
    }
}
