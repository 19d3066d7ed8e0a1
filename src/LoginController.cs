/*
 * Runs the login screen, from choosing a login method until the main scene is ready to play. A
 * login path (auto-login in Start or a button handler) sets the status, which rewrites the
 * describe text and Global.gameStatus. The platform callback then builds a WWWForm, and StartLogin
 * submits it to the server while loading the Main scene, game initialization and audio alongside.
 * Four progress entries are filled by separate coroutines, and Update folds them into
 * totalProgress, broadcast as "LoadingProgress". The object survives scene loads, fades out and
 * destroys itself on "GameStart", and sends every failure through OnLoginFail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameUtils;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;
using Holoville.HOTween;
using UnityEngine.SceneManagement;

public class LoginController : MonoBehaviour
{
    public Transform loadingPanel;
    public Transform loginButtons;
    public Text describe;

    private FbRemind fbRemind;
    private AnotherSavePanel anotherSavePanel;

    /// <summary>
    /// Holds the Main scene load started in StartLogin, which waits on it before any initialization
    /// begins.
    /// </summary>
    private AsyncOperation async;
    /// <summary>
    /// Set true in StartLogin only when at least one queued bundle is not cached, so Update shows a
    /// percentage only when real downloading happens.
    /// </summary>
    private bool needShowProgress;

    /// <summary>
    /// 进度类型
    /// </summary>
    enum ProgressKeys
    {
        /// <summary>
        /// Each key carries a fixed weight in GetProgress (0.4, 0.25, 0.30, 0.05), which sum to 1.
        /// </summary>
        InitializeGame,
        Login,
        AssetBundle,
        LoadAudio
    }

    /// <summary>
    /// 登录状态
    /// </summary>
    enum LoginStatus
    {
        None,                                           //无状态
        Facebook,                                       //Facebook登录
        Line,                                           //Line登录
        QQ,                                             //QQ登录
        WX,                                             //WX登录
        Login,                                          //登录游戏
        LoadResource,                                   //加载资源中
        InitializeGame,                                 //初始化游戏中
    }

    /// <summary>
    /// Each value runs from 0 to 1. Awake adds all four keys, so the reads in Update and
    /// GetProgress always find them.
    /// </summary>
    private Dictionary<ProgressKeys, float> progress = new Dictionary<ProgressKeys, float>();
    /// <summary>
    /// Shares its keys with bundleProgressWeights. StartLogin adds to both together, because Update
    /// looks up a weight for every operation key.
    /// </summary>
    private Dictionary<string, AssetBundleOperation> bundleOperations = new Dictionary<string, AssetBundleOperation>();
    private Dictionary<string, float> bundleProgressWeights = new Dictionary<string, float>();
    /// <summary>
    /// A value of -1 means no login has started. StartLogin sets it to 0, and Update works only
    /// while it is in [0, 1), so it stops once the total reaches 1.
    /// </summary>
    private float totalProgress = -1;

    private LoginStatus mStatus = LoginStatus.None;
    private LoginStatus status
    {
        get
        {
            return mStatus;
        }
        set
        {
            // Assigning the current status again changes nothing, so the percentage text Update
            // writes during LoadResource is not overwritten.
            if (mStatus == value) return;

            mStatus = value;

            // Any status other than None marks the game as loading, and going back to None (as
            // OnLoginFail does) pauses it.
            Global.gameStatus = (mStatus == LoginStatus.None) ? GameStatus.Pause : GameStatus.Loading;

            switch (mStatus)
            {
                case LoginStatus.Facebook:
                    describe.text = Language.GetText("Login.connectToFacebook");
                    break;
                case LoginStatus.QQ:
                    describe.text = Language.GetText("Tencent.connectToQQ");
                    break;
                case LoginStatus.WX:
                    describe.text = Language.GetText("Tencent.connectToWX");
                    break;
                case LoginStatus.Login:
                    describe.text = Language.GetText("Login.prepareLogin");
                    break;
                case LoginStatus.LoadResource:
                    describe.text = Language.GetText("Login.loadingResources0");
                    break;
                case LoginStatus.InitializeGame:
                    describe.text = Language.GetText("Login.initializeGame");
                    break;
                // Covers None and also Line, which has no case of its own, so both clear the text.
                default:
                    describe.text = string.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// 上传登录进度
    /// </summary>
    /// <param name="subType"></param>
    /// <param name="error"></param>
    private void ReportLogin(string subType, string error = "")
    {
        // Sends the report without waiting for it and without reading its result.
        WWWForm form = new WWWForm();
        form.AddField("type", "loginProgress");
        form.AddField("subType", subType);

        if (!string.IsNullOrEmpty(error))
        {
            form.AddField("error", error);
        }

        CoroutineProxy.StartWithoutStop(HTTP.Submit("report/info/", form));
    }


    private void Awake()
    {
        // Keeps this object alive while StartLogin loads Levels.Main, so it can keep driving
        // progress in the new scene.
        DontDestroyOnLoad(gameObject);

        loginButtons.gameObject.SetActive(false);
        loadingPanel.gameObject.SetActive(false);

        progress.Add(ProgressKeys.InitializeGame, 0);
        progress.Add(ProgressKeys.Login, 0);
        progress.Add(ProgressKeys.AssetBundle, 0);
        progress.Add(ProgressKeys.LoadAudio, 0);

        status = LoginStatus.None;
    }

    /// <summary>
    /// Static, so the saved PlayerPrefs login type is read only by the first controller created in
    /// the process.
    /// </summary>
    private static bool firstIn = true;
    private IEnumerator Start()
    {
        // Audio preload finishes before any login path is chosen.
        yield return CoroutineProxy.StartWithoutStop(AudioPlayer.Preload());

        // The saved value is written at the end of a successful StartLogin.
        if (firstIn && Global.autoLoginType == LoginType.None && PlayerPrefs.HasKey("AutoLoginType"))
        {
            Global.autoLoginType = PlayerPrefs.GetInt("AutoLoginType");
        }
        switch (Global.autoLoginType)
        {
            case LoginType.Guest:
                GuestLogin();
                break;
            case LoginType.Facebook:
                FBLogin();
                break;
            case LoginType.QQ:
                OnQQLogin();
                break;
            case LoginType.WX:
                OnWXLogin();
                break;
            default:
                loginButtons.gameObject.SetActive(true);
                break;
        }
        // Cleared so that a later controller, for example after a logout, does not repeat the
        // auto-login unless something sets the value again.
        Global.autoLoginType = LoginType.None;
        firstIn = false;

        // The update check starts without being awaited and runs alongside the login.
        CoroutineProxy.StartWithoutStop(UpdatePanel.CheckUpdate(false, false));
    }

    private void OnLevelWasLoaded(int level)
    {
        // Scene 0 loading while this component is disabled (by OnLogout or a bundle error in
        // Update) destroys the persistent object.
        if (level == 0 && !enabled)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        // Alpha is restored because FadeOutLoading tweens it down to 0.
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 1;
        // Added here and removed in OnDisable, so disabling the component also stops it handling
        // GameStart and Logout.
        EventCenter.AddListener("GameStart", OnGameStart);
        EventCenter.AddListener("Logout", OnLogout);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener("GameStart", OnGameStart);
        EventCenter.RemoveListener("Logout", OnLogout);
    }

    private void OnDestroy()
    {
        loginButtons = null;
        loadingPanel = null;
    }

    private void Update()
    {
        // This runs only between StartLogin setting totalProgress to 0 and the weighted total
        // reaching 1.
        if (totalProgress >= 0 && totalProgress < 1)
        {
            //计算AssetBundles的加载进度
            float weightTotal = 0;
            float progressTotal = 0;
            foreach (var keyValue in bundleOperations)
            {
                // Bundle progress is a weighted average. For example, weights 2 and 6 at progress
                // 1.0 and 0.5 give (2 + 3) / 8 = 0.625.
                float weight = bundleProgressWeights[keyValue.Key];
                weightTotal += weight;
                progressTotal += bundleOperations[keyValue.Key].progress * weight;

                //检测AssetBundles加载是否出错。
                if (keyValue.Value.isDone && !string.IsNullOrEmpty(keyValue.Value.error))
                {
                    Debug.LogError(string.Format("Login failed: Load Asset Bundle failed. AssetBundle Name:{0}  Error:{1}", keyValue.Key, keyValue.Value.error));
                    OnLoginFail(true, null);
                    enabled = false;
                    return;
                }
            }
            // With no operations queued yet, progressTotal stays 0 and is written as 0.
            if (weightTotal > 0)
            {
                progressTotal /= weightTotal;
            }

            //设置AssetBundles进度进度.
            progress[ProgressKeys.AssetBundle] = progressTotal;

            //更新进度
            UpdateProgress();

            // The percent shown is truncated, so 0.625 displays as 62.
            if (status == LoginStatus.LoadResource && needShowProgress)
            {
                describe.text = string.Format(Language.GetText("Login.loadingResources1"), (int)(progressTotal * 100));
            }
        }
    }

    //---------------- 登陆 --------------

    #region 游客登陆
    public void OnGuestLogin()
    {
        // When PlayerPrefs holds a Facebook nick, the save-choice panel is shown; otherwise the
        // Facebook reminder is shown. In both panels, cancel leads to GuestLogin and confirm leads
        // to FBLogin.
        if (PlayerPrefs.HasKey("Facebook.nick"))
        {
            StartCoroutine(AnotherSave());
        }
        else
        {
            CoroutineProxy.Start(FbRemind());
        }
    }

    private IEnumerator FbRemind()
    {
        loginButtons.gameObject.SetActive(false);

        // The panel is created once and cached, and the handlers are attached only on creation so
        // they are never added twice.
        if (fbRemind == null)
        {
            ResourceRequest request2 = Resources.LoadAsync<GameObject>("Prefabs/UI/FbRemind");
            yield return request2;

            GameObject go = Instantiate((request2.asset as GameObject)) as GameObject;
            fbRemind = go.GetComponent<FbRemind>();
            fbRemind.transform.SetParent(transform, false);

            fbRemind.OnCancel += GuestLogin;
            fbRemind.OnConfirm += FBLogin;
        }

        fbRemind.Show();
    }

    private void GuestLogin()
    {
        loadingPanel.gameObject.SetActive(true);
        loginButtons.gameObject.SetActive(false);

        WWWForm form = new WWWForm();
        // A guest login has no SDK step, so the form holds only the login type before StartLogin
        // adds the device fields.
        form.AddField("loginType", LoginType.Guest);
        Global.loginType = LoginType.Guest;

        StartCoroutine(StartLogin(form));
    }

    private IEnumerator AnotherSave()
    {
        loginButtons.gameObject.SetActive(false);

        if (anotherSavePanel == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/AnotherSavePanel");

            yield return request;

            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(transform, false);
            anotherSavePanel = go.GetComponent<AnotherSavePanel>();

            anotherSavePanel.OnCancel += GuestLogin;
            anotherSavePanel.OnConfirm += FBLogin;
        }

        // Passes the stored nick and star count, with the count defaulting to 0 when none is
        // stored.
        anotherSavePanel.Show(PlayerPrefs.GetString("Facebook.nick"),PlayerPrefs.GetInt("Facebook.star", 0));
    }
    #endregion
    #region FB登陆
    public void OnFBLogin()
    {
        FBLogin();
    }

    private void FBLogin()
    {
        loadingPanel.gameObject.SetActive(true);
        loginButtons.gameObject.SetActive(false);

        //默认设置为Facebook登录。状态发生改变时。再修改其他状态的文字描述
        status = LoginStatus.Facebook;
        Global.loginType = LoginType.Facebook;

        // On success the SDK result feeds OnFBLoginSuccess; on failure or cancel, OnFBLoginFail
        // runs.
        FacebookDelegate.Login(OnFBLoginSuccess, OnFBLoginFail);
    }

    private void OnFBLoginSuccess(string result)
    {
        WWWForm form = new WWWForm();
        form.AddField("loginType", LoginType.Facebook);
        // The form carries the Facebook access token plus the fields FacebookDelegate extracts
        // from the login result.
        form.AddField("access_token", FacebookDelegate.AccessToken);
        FacebookDelegate.AddFields(result, form);

        StartCoroutine(StartLogin(form));
    }

    private void OnFBLoginFail(bool cancelled, string error)
    {
        if (cancelled)
        {
            Debug.LogError("Login failed: UserCanceled");
        }
        else
        {
            Debug.LogError("Login failed: " + error);
        }

        // Passing false returns the player to the login buttons instead of logging out.
        OnLoginFail(false, Language.GetText("Common.connectFBFailed"));
    }
    #endregion
    #region Line登陆

    public void OnLineLogin()
    {
        LineLogin();
    }

    void LineLogin()
    {
        Debug.Log("OnFBLogin");
        loadingPanel.gameObject.SetActive(true);
        loginButtons.gameObject.SetActive(false);

        // Line has no case in the status setter, so this clears the describe text.
        status = LoginController.LoginStatus.Line;

        Global.loginType = LoginType.Line;
        LineDelegate.Login(OnLineLoginSuccess, OnLineLoginFail);
    }

    private void OnLineLoginSuccess(LineUserData userData)
    {
    }

    private void OnLineLoginFail()
    {
    }
    #endregion
    #region QQ登陆
    public void OnQQLogin()
    {
        Global.loginType = LoginType.QQ;

        // In the editor QQ falls back to a guest login, and GuestLogin then overwrites
        // Global.loginType with Guest.
        if (Utils.IsUnityEditor())
        {
            GuestLogin();
        }
        else
        {
            //显示loading界面 
            loadingPanel.gameObject.SetActive(true);
            loginButtons.gameObject.SetActive(false);

            //默认设置为QQ登陆。状态发生改变时。再修改其他状态的文字描述
            status = LoginStatus.QQ;

            TencentDelegate.Login(TencentLoginType.QQ, OnQQLoginSuccess, OnQQLoginFail);
        }
    }

    private void OnQQLoginSuccess(TencentUserData userData)
    {
        WWWForm form = new WWWForm();
        form.AddField("loginType", LoginType.QQ);
        TencentDelegate.AddFields(userData, form);

        StartCoroutine(StartLogin(form));
    }

    /// <summary>
    /// A cancel and a failure show different messages, but both keep the player on the login
    /// screen.
    /// </summary>
    private void OnQQLoginFail(bool isCancel)
    {
        if (isCancel)
        {
            Debug.LogError("Login failed:  QQ Login Failed(User Canceled).");
            OnLoginFail(false, Language.GetText("Tencent.QQLoginCanceled"));
        }
        else
        {
            Debug.LogError("Login failed: QQ Login Failed.");
            OnLoginFail(false, Language.GetText("Tencent.QQLoginFailed"));
        }
    }
    #endregion
    #region WX登陆
    public void OnWXLogin()
    {
        Global.loginType = LoginType.WX;

        // In the editor WX falls back to a guest login, and Global.loginType ends up as Guest.
        if (Utils.IsUnityEditor())
        {
            GuestLogin();
        }
        else
        {
            //显示loading界面 
            loadingPanel.gameObject.SetActive(true);
            loginButtons.gameObject.SetActive(false);

            //默认设置为WX登陆。状态发生改变时。再修改其他状态的文字描述
            status = LoginController.LoginStatus.WX;

            TencentDelegate.Login(TencentLoginType.WX, OnWXLoginSuccess, OnWXLoginFail);
        }
    }

    private void OnWXLoginSuccess(TencentUserData userData)
    {
        WWWForm form = new WWWForm();
        form.AddField("loginType", LoginType.WX);
        TencentDelegate.AddFields(userData, form);

        StartCoroutine(StartLogin(form));
    }

    /// <summary>
    /// As with QQ, the message depends on whether the user cancelled.
    /// </summary>
    private void OnWXLoginFail(bool isCancel)
    {
        if (isCancel)
        {
            Debug.LogError("Login failed:  WX Login Failed(User Canceled).");
            OnLoginFail(false, Language.GetText("Tencent.WXLoginCanceled"));
        }
        else
        {
            Debug.LogError("Login failed: WX Login Failed.");
            OnLoginFail(false, Language.GetText("Tencent.WXLoginFailed"));
        }
    }
    #endregion
    //-------------- 登录过程 --------------
    /// <summary>
    /// 开始登录
    /// </summary>
    private IEnumerator StartLogin(WWWForm form)
    {
        // Steps run in a fixed order: Main scene load, server login, asset manifest, bundle
        // loading, then saving the login type.
        status = LoginStatus.Login;

        Debug.Log("StartLogin");

        // Setting this to 0 switches on the progress tracking in Update.
        totalProgress = 0;

        //开始异步加载场景
        async = SceneManager.LoadSceneAsync(Levels.Main);
        // InitializeGame and LoadAudio start only after the Main scene has finished loading.
        while (!async.isDone)
        {
            yield return 0;
        }

        //开始初始化游戏资源
        progress[ProgressKeys.InitializeGame] = 0.25f;
        // InitializeGame and LoadAudio run alongside the rest of this method. InitializeGame waits
        // for the Login and AssetBundle progress this method sets later.
        StartCoroutine(InitializeGame());

        //开始加载音效
        StartCoroutine(LoadAudio());

        //上传设备token
        form.AddField("deviceToken", PlayerPrefs.GetString("deviceToken", string.Empty));
        // The device fields are appended to whatever form the chosen login path built.
        form.AddField("deviceId", NativeInterface.deviceId);
        form.AddField("deviceName", NativeInterface.deviceName);
        form.AddField("deviceModel", SystemInfo.deviceModel);
        form.AddField("openudid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("assetBundlesFolder", AssetBundleManager.GetPlatformFolder());
        form.AddField("macAddr", NativeInterface.macAddress);
        string toastMsg = null;
        // Counts failed submissions, and the second failure ends the login.
        int retryTimes = 0;

        ReportLogin("StartLogin");

        //开始远程登录
        while (true)
        {
            // Each attempt resubmits the same form.
            HTTPOperation httpOperation = HTTP.Submit("game/login/", form);
            yield return StartCoroutine(httpOperation);

            JsonData json = httpOperation.GetJsonData();
            // Success requires ret to be exactly 0. A missing ret reads as int.MinValue and counts
            // as a failure.
            if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0)
            {
                //解析返回码
                JsonData retData = JsonUtils.GetJson(json, "ret");
                // The failure cause is chosen in this order: transport error, then ret code, then
                // raw response text, then unknown.
                if (!string.IsNullOrEmpty(httpOperation.error))
                {
                    ReportLogin("LoginFailed", httpOperation.error);
                    Debug.LogError("Login request failed: " + httpOperation.GetErrorLog());
                }
                else if (retData != null)
                {
                    int ret = JsonUtils.ToInt(retData);
                    ReportLogin("LoginFailed", "ret:" + ret);
                    if (ret == -1)
                    {
                        Debug.LogError("Login request failed: ret = -1");
                    }
                    else if (ret == -10001)
                    {
                        // Only -10001 sets a toast. The message carries over to the retry, so it
                        // is still shown if the second attempt fails differently.
                        toastMsg = Language.GetText("Common.overRegister");
                        Debug.LogError("Login request failed: ret = -10001");
                    }
                    else
                    {
                        Debug.LogError("Login request failed: ret=" + ret);
                    }
                }
                else if (!string.IsNullOrEmpty(httpOperation.text))
                {
                    Debug.LogError("Login request failed: " + httpOperation.text);
                    ReportLogin("LoginFailed", httpOperation.text);
                }
                else
                {
                    Debug.LogError("Login request failed:  unknown error.");
                    ReportLogin("LoginFailed", "unknown error");
                }

                //如果失败两次，则彻底登录失败
                if (++retryTimes == 2)
                {
                    // Two failures end in OnLoginFail with a logout, which disables this
                    // controller through OnLogout.
                    OnLoginFail(true, toastMsg);
                    yield break;
                }
            }
            else
            {
                EventCenter.Invoke("LoginSuccess", json);
                break;
            }
        }

        //远程登录上传
        GuideServer.ReprotForLogin(1);

        //登录进度0.25
        progress[ProgressKeys.Login] = 1;
        // From this status on, Update may write the percentage text.
        status = LoginStatus.LoadResource;

        yield return 0;
        //重新加载清单文件并检测是否加载成功
        yield return StartCoroutine(AssetBundleManager.Initialize(Global.userData.assetBundlesConfig));
        // A manifest that fails to load aborts the login before any bundle is requested.
        if (!AssetBundleManager.isInitialized)
        {
            Debug.LogError("Login failed: Load manifest failed.");
            ReportLogin("LoginFailed", "manifest");
            OnLoginFail(true, null);
            yield break;
        }

        //为了加载更快，从文件里加载的数量增加3个
        AssetBundleManager.SetMaxLoadFromFileCount(3);

        //当岛屿资源加载完成时上传
        GuideServer.ReprotForLogin(2);

        //------------ 默认加载 ----------
        //当前岛屿
        int islandId = Global.islandData.islandId;
        // The current island's three bundles are always queued, each with the weight
        // AssetBundleManager reports for it.
        IslandAsset asset = AssetBundleManager.islandAssets[islandId];
        bundleProgressWeights.Add(asset.islandAssetBundle, AssetBundleManager.GetWeight(asset.islandAssetBundle));
        bundleProgressWeights.Add(asset.uiIslandAssetBundle, AssetBundleManager.GetWeight(asset.uiIslandAssetBundle));
        bundleProgressWeights.Add(asset.wheelAssetBundle, AssetBundleManager.GetWeight(asset.wheelAssetBundle));
        bundleOperations.Add(asset.islandAssetBundle, AssetBundleManager.LoadAssetBundle(asset.islandAssetBundle));
        bundleOperations.Add(asset.uiIslandAssetBundle, AssetBundleManager.LoadAssetBundle(asset.uiIslandAssetBundle));
        bundleOperations.Add(asset.wheelAssetBundle, AssetBundleManager.LoadAssetBundle(asset.wheelAssetBundle));
        Island.CacheAssetBundle(islandId);

        //大地图相关资源
        int nextIslandId = Mathf.Max(Mathf.Min(islandId + 1, Global.userData.maxIslandId), 3);
        // nextIslandId is at least 3. For example, island 1 with max 5 gives max(min(2, 5), 3) =
        // 3, while island 4 with max 5 gives 5. LoadMap uses the same formula to read these
        // bundles.
        for (int i = 1; i <= nextIslandId; i++)
        {
            string assetBundleName = AssetBundleManager.islandAssets[i].mapAssetBundle;
            // Checked because Dictionary.Add throws on a duplicate key, which happens if a map
            // bundle is already queued.
            if (!bundleOperations.ContainsKey(assetBundleName))
            {
                bundleProgressWeights.Add(assetBundleName, AssetBundleManager.GetWeight(assetBundleName));
                bundleOperations.Add(assetBundleName, AssetBundleManager.LoadAssetBundle(assetBundleName));
            }
        }

        //预加载使用打包动画的帧动画(仅ios)
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 1; i <= Global.userData.maxIslandId; i++)
            {
                string assetBundleName = AssetBundleManager.islandAssets[i].islandAssetBundle;
                // Only iOS adds these extra bundles, so Update's weighted average includes them
                // there.
                if (!bundleOperations.ContainsKey(assetBundleName))
                {
                    //使用打包动画的帧动画
                    if (Island.IsPackedAssetBundle(assetBundleName))
                    {
                        bundleProgressWeights.Add(assetBundleName, AssetBundleManager.GetWeight(assetBundleName));
                        bundleOperations.Add(assetBundleName, AssetBundleManager.LoadAssetBundle(assetBundleName));
                        AssetBundleManager.UnloadAssetBundle(assetBundleName, true);
                    }
                }
            }
        }

        // Reset before the scan, so only bundles queued in this run decide it.
        needShowProgress = false;

        //显示进度条。
        foreach (var keyValue in bundleOperations)
        {
            if (!AssetBundleManager.IsCached(keyValue.Key))
            {
                needShowProgress = true;
                break;
            }
        }

        // Waits for exactly 1, which Update writes once every weighted bundle reports full
        // progress.
        while (progress[ProgressKeys.AssetBundle] != 1)
        {
            yield return 0;
        }

        //加载资源上传
        GuideServer.ReprotForLogin(3);

        status = LoginStatus.InitializeGame;
        // Restores the load-from-file limit raised to 3 above.
        AssetBundleManager.SetMaxLoadFromFileCount(1);

        // Saved only after full success and read back by Start on the next launch. An editor QQ or
        // WX login saves Guest here.
        PlayerPrefs.SetInt("AutoLoginType", Global.loginType);
    }

    private void OnLogout(object args)
    {
        // Disabling stops Update and the event listeners, and OnLevelWasLoaded then destroys the
        // object when scene 0 loads.
        enabled = false;
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    private IEnumerator InitializeGame()
    {
        // GameAssets is loaded only while Global.assets is null. The temporary instance is
        // destroyed once its component is stored.
        if (Global.assets == null)
        {
            ResourceRequest resourceRequest =
              Resources.LoadAsync<GameObject>("Prefabs/Common/GameAssets");
            yield return resourceRequest;

            GameObject prefab = resourceRequest.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            GameAssets assets = go.GetComponent<GameAssets>();
            Global.assets = assets;
            Destroy(go);
        }

        //----------- 优先预加载的对象 -------------
        yield return StartCoroutine(VirtualList.Initialize());

        //主界面
        yield return StartCoroutine(UIMain.Initialize());
        yield return StartCoroutine(UIMenu.Initialize());
        yield return StartCoroutine(LeaderboardPanel.Initialize());
        yield return StartCoroutine(BadGuysPanel.Initialize());
        yield return StartCoroutine(SettingsPanel.Initialize());
        yield return StartCoroutine(UIProfile.Initialize());

        //常用界面
        yield return StartCoroutine(ConfirmPanel.Initialize());     //加载确认弹窗
        yield return StartCoroutine(UIFreeSpins.Initialize());           //免费转盘
        yield return StartCoroutine(UIMap.Initialize());            //地图 
        yield return StartCoroutine(UIIslandUpgrade.Initialize());  //岛屿升级界面  
        yield return StartCoroutine(UIMessage.Initialize());        //消息弹窗
        yield return StartCoroutine(UIShop.Initialize());           //商城
        yield return StartCoroutine(UIVerification.Initialize());   //人机验证界面
        yield return StartCoroutine(UIDailyBonus.Initialize());     //每日奖励界面
        yield return StartCoroutine(UIFriends.Initialize());        //UI好友界面
        yield return StartCoroutine(UIQuickPayment.Initialize());   //快捷支付
        yield return StartCoroutine(UIBadman.Initialize());         //团队任务界面
        //外观效果
        yield return CoroutineProxy.StartWithoutStop(Effects.Initialize());

        // This coroutine advances InitializeGame through 0.25 (set in StartLogin), 0.5, 0.75 and
        // 1.
        progress[ProgressKeys.InitializeGame] = 0.5f;
        // The work below waits until the server login has succeeded.
        while (progress[ProgressKeys.Login] < 1)
        {
            yield return 0;
        }
        
        yield return StartCoroutine(NewbieGuide.Initialize(false));
        yield return StartCoroutine(UIOnline.Initialize());
        //幸运之星
        StartCoroutine(Pet.Initialize());
        progress[ProgressKeys.InitializeGame] = 0.75f;

        // Island, map and wheel creation need the bundles loaded, so they wait for AssetBundle
        // progress to reach 1.
        while (progress[ProgressKeys.AssetBundle] != 1)
        {
            yield return 0;
        }

        Global.selfIsland.data = Global.islandData;
        yield return StartCoroutine(Global.selfIsland.CreatIsland());       //加载自己的岛屿
        yield return StartCoroutine(LoadMap());                             //加载地图。
        yield return StartCoroutine(UIIslandUpgrade.InitImg(null));         //取岛屿图片。第一个加载

        yield return StartCoroutine(Wheel.Initialize());                    //加载转盘资源

        progress[ProgressKeys.InitializeGame] = 1;

        Debug.Log("Scene is loaded.");
    }

    private IEnumerator LoadAudio()
    {
        yield return CoroutineProxy.StartWithoutStop(AudioPlayer.LoadAll());
        // LoadAudio counts as 1 only after every clip has loaded, and never in between.
        progress[ProgressKeys.LoadAudio] = 1;
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    private IEnumerator LoadAsset()
    {
        if (Global.assets == null)
        {
            ResourceRequest resourceRequest =
              Resources.LoadAsync<GameObject>("Prefabs/Common/GameAssets");
            yield return resourceRequest;

            GameObject prefab = resourceRequest.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            GameAssets assets = go.GetComponent<GameAssets>();
            Global.assets = assets;
            Destroy(go);
        }
    }

    private IEnumerator LoadMap()
    {
        // Maps are keyed by island id from 1 to nextIslandId, using the same formula as
        // StartLogin, so those bundles are expected to be loaded already.
        Dictionary<int, Sprite> maps = new Dictionary<int, Sprite>();

        int nextIslandId = Mathf.Max(Mathf.Min(Global.islandData.islandId + 1, Global.userData.maxIslandId), 3);
        for (int i = 1; i <= nextIslandId; i++)
        {
            string assetBundleName = AssetBundleManager.islandAssets[i].mapAssetBundle;
            AssetBundle assetBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName);
            if (assetBundle == null)
            {
                // A missing bundle aborts with a logout before Global.maps is assigned.
                ReportLogin("LoginFailed", assetBundleName);
                Debug.LogError("Login failed: Load AssetBundle failed. Name:" + assetBundleName);
                OnLoginFail(true, null);
                yield break;
            }

            AssetBundleRequest abr = assetBundle.LoadAssetAsync<Sprite>("Map");
            yield return abr;

            Sprite map = abr.asset as Sprite;
            maps.Add(i, map);

            // The bundle is unloaded with false after its sprite has been taken.
            AssetBundleManager.UnloadAssetBundle(assetBundleName, false);
        }

        Global.maps = maps;
    }

    private void UpdateProgress()
    {
        // LoadingProgress is raised only when the weighted total actually changes.
        float curTotalProgress = GetProgress();
        if (curTotalProgress != totalProgress)
        {
            totalProgress = curTotalProgress;
            EventCenter.Invoke("LoadingProgress", totalProgress);
        }
    }

    private float GetProgress()
    {
        // Example: InitializeGame 0.5, Login 1, AssetBundle 0.625 and audio 1 give 0.2 + 0.25 +
        // 0.1875 + 0.05 = 0.6875.
        return progress[ProgressKeys.InitializeGame] * 0.4f
             + progress[ProgressKeys.Login] * 0.25f
             + progress[ProgressKeys.AssetBundle] * 0.30f
             + progress[ProgressKeys.LoadAudio] * 0.05f;
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    private void OnGameStart(object args)
    {
        Global.camera.cameraEnabled = true;
        CoroutineProxy.Start(FadeOutLoading());
    }

    private IEnumerator FadeOutLoading()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;

        // Tweens the canvas alpha from 1 to 0 over one second.
        Tweener tweener = HOTween.To(canvasGroup, 1, new TweenParms().Prop("alpha", 0));
        while (!tweener.isComplete)
        {
            yield return 0;
        }

        // The object is destroyed first; three seconds later, unused assets are unloaded.
        Destroy(gameObject);
        yield return new WaitForSeconds(3);
        Resources.UnloadUnusedAssets();
    }

    private void OnLoginFail(bool needLogout, string message)
    {
        // An empty or null message falls back to the generic login-failure text.
        TopTip.Show(string.IsNullOrEmpty(message) ? Language.GetText("Common.loginFail") : message);

        // A logout here reaches OnLogout, which disables this controller; otherwise the login
        // buttons come back.
        if (needLogout)
        {
            EventCenter.Invoke("Logout", null);
        }
        else
        {
            loginButtons.gameObject.SetActive(true);
            loadingPanel.gameObject.SetActive(false);
        }

        // Returning to None clears the text and pauses the game through the status setter.
        status = LoginStatus.None;
    }
}
