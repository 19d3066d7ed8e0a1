/*
 * Runs the map screen. It loads level-up config from the CDN and the user's gold data from the
 * server, then accrues current gold every frame from a per-day total. It shows or hides the map
 * with a camera move, purse tweens and guide prompts, and it submits level-ups and claims. Static
 * Initialize must run before InitData, because it sets the static uiMap that every static method
 * checks. Show and ShowOrHide only change isShow; Update notices that isShow differs from
 * currentShow and runs ShowMap or HideMap. Property setters raise the gold events.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using List = System.Collections.Generic.List<object>;

/// <summary>
/// 地图UI类
/// 1. 加载配置
/// 2. 获取用户等级，控制描点、封路显示
/// 3. 提交升级
/// </summary>
public class UIMap : MonoBehaviour
{

    #region EVENT
    public event System.Action<int> CurGoldChange;
    public event System.Action<int> MaxGoldChange;
    public event System.Action<int> TotalChange;
    #endregion

    /// <summary>
    /// The number of islands whose next level the user can afford now, recounted by
    /// UpdateBuilePoint.
    /// </summary>
    public static int mapBuildNum = 0;
    private static UIMap uiMap;
    private static GameObject _root;
    /// <summary>
    /// isShow is the requested visibility and currentShow is the visibility Update last applied.
    /// </summary>
    public static bool isShow = false;
    private static bool currentShow = false;
	public MapPanel mapPanel;
	public RectTransform ui;
    public GameObject loading;
    public KuanggongLevel kgl;
    public GameObject upGrade;
    public GameObject buy;
    public GameObject claim;
    private MapGuide guide;

    public static bool isGuiding
    {
        get
        {
            // True while first is not 1 and the player's island has reached the map's open value.
            return uiMap != null && !uiMap.hasFirst && uiMap.canDig;
        }
    }
    public bool hasFirst
    {
        get
        {
            return first == 1;
        }
    }

    //达到上限的钱袋
    public GameObject coinClaim;
    ParticleSystem coinClaimParticle;
    //出金币和钻石
    public GameObject jinBi_JianShe;
    ParticleSystem jinBi_JianSheParticle;
    //钱袋使用，描点
    public GameObject purse_Mod;

    public MapIslandData[] datas;
    public MapLevelUpData configData;

    private Vector3 purseEndPosition = new Vector3(0, -0.9f, 1.81f);
    private Vector3 purseStartPosition = new Vector3(0, -1.6f, 0.8f);
    /// <summary>
    /// Vector3.one*10000 marks "not captured yet"; ShowMap replaces it with the effect's real local
    /// position once.
    /// </summary>
    private Vector3 jianShePosition = Vector3.one * 10000;


    #region 变量
    /// <summary>
    /// Stays -1 until user data arrives. The server sends 0 while the guide is still pending, and
    /// Claim sets it to 1 after the first successful claim.
    /// </summary>
    private int first = -1;
    private float _curGold = -1;
    public float curGold
    {
        get
        {
            return _curGold;
        }
        set
        {
            // Skips no-op writes and writes where both old and new values are at or above the cap.
            // Without this, Update would raise events and repeat the full-gold handling every
            // frame once gold is full.
            if (value == _curGold || (_curGold >= maxGold && value >= maxGold))
            {
                return;
            }
            // Crossing above 100 from below turns the claim sprite on, matching the canClaim
            // threshold.
            if (value > 100 && _curGold < 100 && !isClaiming)
            {
                claim.GetComponent<MapClaim>().SetClaimSpriteEnable(true);
            }
            _curGold = Mathf.Clamp(value, 0, maxGold);
            if (CurGoldChange != null)
            {
                CurGoldChange((int)_curGold);
            }
            // On reaching the cap it stops the digging effect, notifies the panel and raises
            // UpdateMapCollect with true.
            if (curGold >= maxGold)
            {
                StopParticle();
                mapPanel.FullGold();
                EventCenter.Invoke("UpdateMapCollect", true);
            }
        }
    }
    private int _maxGold = -1;
    public int maxGold {
        get
        {
            return _maxGold;
        }
        set
        {
            _maxGold = value;
            if (MaxGoldChange != null)
            {
                MaxGoldChange(_maxGold);
            }
        }
    }
    private int _total = -1;
    public int total
    {
        get
        {
            return _total;
        }
        set
        {
            _total = value;

            if (TotalChange != null)
            {
                TotalChange(_total);
            }
        }
    }
    
    /// <summary>
    /// Start time for DecideNewIsland's 10-second wait.
    /// </summary>
    private float time = 0;
    /// <summary>
    /// isUping and isClaiming guard LevelUp and Claim against overlapping requests; HideMap resets
    /// both.
    /// </summary>
    private bool isUping = false;
    private bool isClaiming = false;

    public bool canDig
    {
        get
        {
            return configData != null && Global.islandData.islandId >= configData.open;
        }
    }

    public bool canClaim
    {
        get
        {
            return curGold >= 100;
        }
    }

    #endregion

    void Start()
    {
        CoroutineProxy.Start(InitEffect());
        EventCenter.AddListener("MoneyChanged", UpdateBuildNum); 
        EventCenter.AddListener("NewIsland", OnNewIsland); 
    }

    IEnumerator InitEffect()
    {
        // Replaces each prefab reference with a hidden instance, one per frame.
        coinClaim = Instantiate(coinClaim);
        coinClaimParticle = coinClaim.GetComponent<ParticleSystem>();
        coinClaimParticle.playbackSpeed = 2;
        coinClaim.SetActive(false);
        yield return 0;

        jinBi_JianShe = Instantiate(jinBi_JianShe);
        jinBi_JianSheParticle = jinBi_JianShe.GetComponent<ParticleSystem>();
        jinBi_JianShe.SetActive(false);
        yield return 0;

        purse_Mod = Instantiate(purse_Mod);
        purse_Mod.transform.localPosition = purseStartPosition;
        // The purse scale grows with canvas width from 640: width 640 gives 55, width 720 gives
        // 61.875. The end height shifts by (640−width)×0.0006, so width 540 raises it by 0.06.
        purse_Mod.transform.localScale = 55 * Vector3.one * ((transform as RectTransform).sizeDelta.x / 640);
        purseEndPosition += Vector3.up * (640 - GetComponent<RectTransform>().sizeDelta.x) * 0.0006f;
        purse_Mod.SetActive(false);
    }

    void OnNewIsland(object obj)
    {
        // Clearing datas makes DecideNewIsland wait for the fresh RegistData.
        datas = null;

        // refresh map info
        LoadAllDatas();

        StartCoroutine(DecideNewIsland());
    }

    /// <summary>
    /// 确定新矿区
    /// </summary>
    /// <returns></returns>
    IEnumerator DecideNewIsland()
    {
        time = Time.time;
        // Gives up after 10 seconds without both data sets.
        while (configData == null || datas == null)
        {
            yield return 0;
            if (Time.time - time > 10f)
            {
                yield break;
            }
        }
        // The guide starts only when the current island exactly equals the map's open value.
        if (Global.islandData.islandId == configData.open)
        {
            StartCoroutine(MapGuide());
        }
    }

    IEnumerator MapGuide()
    {
        _root.GetComponent<Canvas>().worldCamera = Camera.main;
        // Waits for the camera to be in Play, no wheel spin, the pet guide done and no popup, then
        // for the rate panel to close.
        while (Global.camera.status != CameraStatus.Play || WheelButton.IsWheeling() || !NewbieGuide.isPetGuided || Global.isPopup)
        {
            yield return 0;
        }
        while (UIRatePanel.isActive)
        {
            yield return 0;
        }
        if (guide == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Map/MapGuide");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            guide = go.GetComponent<MapGuide>();
        }
        Global.isPopup = true;
        guide.Show(UIMenu.btnMenu, 1.5f, false, null);
        // The listener reacts when the menu opens.
        EventCenter.AddListener("IsUIMenuShow", GuideOpenMenu);
    }
    void GuideOpenMenu(object obj)
    {
        bool show = (bool)obj;
        if (show)
        {
            guide.Hide();
            // Unsubscribing makes this step run only once; the guide then points at the map entry
            // after half a second.
            EventCenter.RemoveListener("IsUIMenuShow", GuideOpenMenu);
            StartCoroutine(GuideOpenMap());
        }
        else
        {
            return;
        }
        Global.isPopup = true;
    }

    IEnumerator GuideOpenMap()
    {
        yield return new WaitForSeconds(0.5f);
        guide.Show(Global.canvas.content.matchHeight.Find("UI_Menu/Container/BodyContainer/Body/List/Map"), 1f, true);
    }

    public static void ShowOrHide(bool value)
    {
        if (uiMap == null)
        {
            return;
        }
        // While the purse is still visible but the map is not shown, which is the 0.5 s before
        // HidePurse fires, requests are ignored.
        if (uiMap.purse_Mod.activeInHierarchy && !isShow)
        {
            return;
        }
        if (value == isShow)
        {
            return;
        }
        isShow = value;
    }

    public static void Show()
    {
        if (uiMap == null)
        {
            return;
        }
        if (uiMap.purse_Mod.activeInHierarchy && !isShow)
        {
            return;
        }
        isShow = !isShow;
        // If the toggle only returns to the state Update already applied, no window event is sent.
        // On opening, Show is registered as the close action, so closing toggles it back.
        if (isShow == currentShow)
        {
            return;
        }
        BackInfo backinfo = new BackInfo("map");
        if (isShow)
        {
            backinfo.close = Show;
            EventCenter.Invoke("WindowChange", backinfo);
        }
        else
        {
            EventCenter.Invoke("CloseWindow", backinfo);
        }
    }

    #region 加载界面
	// UI资源加载
	public static IEnumerator Initialize()
    {
        // Loads the canvas prefab, creates the root and resets both visibility flags.
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Map/MapCanvas");
        yield return request;
        _root = GameObject.Instantiate(request.asset as GameObject) as GameObject;
        _root.name = "UI_Map";
        uiMap = _root.GetComponent<UIMap>();
        isShow = false;
        currentShow = false;
    }

	// 加载数据
	public static void InitData()
    {
        // Requires Initialize to have set uiMap first.
        if (uiMap == null)
        {
            return;
        }
        uiMap.LoadAllDatas();
        CoroutineProxy.Start(uiMap.mapPanel.Init());
        CoroutineProxy.Start(WaitForLoadAll());
    }
    private void LoadAllDatas()
    {
        StartCoroutine(LoadConfig());
        StartCoroutine(LoadUserDatas());
    }

    // 加载配置文件
    IEnumerator LoadConfig()
    {
        // The URL is the CDN base plus the gold config file name from user data. On a request or
        // parse failure it logs and leaves configData null, which waiters such as ShowMap treat as
        // not loaded.
        WWW www = new WWW(Global.CdnUrl + "config/" + Global.userData.goldConfig);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            yield break;
        }
        Debug.Log(www.text);
        JsonData json;
        try
        {
            json = JsonMapper.ToObject(www.text);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.StackTrace);
            yield break;
        }
        configData = new MapLevelUpData();
        configData.Parse(json);
    }

    // 加载用户数据
    IEnumerator LoadUserDatas()
    {
        HTTPOperation op = HTTP.Submit("usergold/get/");
        yield return StartCoroutine(op);
        JsonData json = op.GetJsonData();
        // Accepts ret 0, which holds data, or -2, which RegistData turns into zeroed data. Any
        // other code leaves datas null.
        if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0 && 
            JsonUtils.GetInt(json, "ret", int.MinValue) != -2)
        {
            yield break;
        }
        RegistData(json);
    }

    private void LoadFriendPlanet()
    {
        // Guests get no friend comparison.
        if (Global.isGuest)
        {
            return;
        }
        HTTP.Submit("userfriend/compare", null, (json) =>
        {
            if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
            {
                MapScroll.SetFriendData(json["data"]);
            }
        });
    }

    static IEnumerator WaitForLoadAll()
    {
        while (uiMap == null)
        {
            yield return 0;
        }
        while (uiMap.configData == null)
        {
            yield return 0;
        }
        while (uiMap.datas == null)
        {
            yield return 0;
        }
        // Runs only after uiMap, configData and datas all exist.
        uiMap.UpdateBuildNum(Global.userData.money);
    }
 
    /// <summary>
    /// 计算地图可升级数量，显示关卡UI提示
    /// </summary>
    void UpdateBuildNum(object obj)
    {
        StartCoroutine(UpdateBuilePoint());
    }

    IEnumerator UpdateBuilePoint()
    {
        // Waits until the end of the frame before counting.
        yield return new WaitForEndOfFrame();
        mapBuildNum = 0;
        // Before the map opens, the count stays 0 but the notice event still fires.
        if (configData == null || datas == null || Global.islandData.islandId < configData.open)
        {
            EventCenter.Invoke("UpdateNoticeNum", null);
            yield break;
        }
        int money = (int) Global.userData.money;
        for (int i = 0; i < datas.Length; i++)
        {
            // upDatas is indexed by [id−1, current level], which is the cost of the next level;
            // islands at level 5 are skipped. For example, island 2 at level 1 counts if
            // upDatas[1,1] ≤ money.
            if (datas[i].level < 5 && configData.upDatas[datas[i].id - 1, datas[i].level] <= money)
            {
                mapBuildNum++;
            }
        }
        EventCenter.Invoke("UpdateNoticeNum", null);
    }

    #endregion

    #region 循环记录
    
    void Update()
    {
        if (isShow != currentShow)
        {
            currentShow = isShow;
            if (currentShow)
            {
                StartCoroutine(ShowMap());
            }
            else
            {
                HideMap();
            }
        }
        if (total > 0)
        {
            // total is per-day production, so gold rises by total/86400 each second: total 86400
            // gives 1 gold per second.
            curGold += total / 24f / 60f / 60f * Time.deltaTime;
        }
    }

    IEnumerator ShowMap()
    {
        if (guide != null)
        {
            guide.Hide();
        }
        // Reports the map view, masks input during the camera move, then re-parents the effects
        // and purse under the main camera.
        Global.isPopup = true;
        if (configData == null || datas == null)
        {
            LoadAllDatas();
        }
        var form = new WWWForm();
        form.AddField("type", "usergold");
        form.AddField("subType", "map");
        HTTP.Submit("report/unity/", form);
        _root.GetComponent<Canvas>().worldCamera = Camera.main;
        EventCenter.Invoke("MaskActive", true);
        yield return CoroutineProxy.Start(Global.camera.Play(CameraStatus.Play, 0));
        EventCenter.Invoke("MaskActive", false);
        UIMapStar.InitStartDirection();
        coinClaim.transform.SetParent(Camera.main.transform, false);
        jinBi_JianShe.transform.SetParent(Camera.main.transform, false);
        purse_Mod.transform.SetParent(Camera.main.transform);
        if (jianShePosition == Vector3.one * 10000)
        {
            jianShePosition = jinBi_JianShe.transform.localPosition;
        }

        StartCoroutine(mapPanel.Show());
        LoadFriendPlanet();
		ui.gameObject.SetActive(true);
        Popup popUp = ui.GetComponent<Popup>();
        StartCoroutine(popUp.Show(false));
        float timer = 0;
        // Counts deltaTime per frame while data is missing. After 10 seconds it toggles the map
        // closed through Show and reports a bad network.
        while (configData == null || datas == null)
        {
            loading.SetActive(true);
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (timer > 10f)
            {
                Show();
                loading.SetActive(false);
                NetUtils.BadNetwork();
                yield break;
            }
        }
        // The guide prefab is loaded only while the first-time guide is pending.
        if (first == 0 && guide == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Map/MapGuide");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            guide = go.GetComponent<MapGuide>();
        }
        loading.SetActive(false);
        StopParticle(); 
        purse_Mod.SetActive(true);
        purse_Mod.transform.localPosition = purseStartPosition;
        // The purse rises from its start to its end position over 0.5 s.
        HOTween.To(purse_Mod.transform, 0.5f, new TweenParms().Prop("localPosition", purseEndPosition).Ease(EaseType.EaseOutSine));
        // During the first-time guide, gold is filled to the cap. If island 1 is still level 0 the
        // guide scrolls to it; otherwise the claim step is shown.
        if (first == 0)
        {
            curGold = maxGold;
            if (datas[0].level == 0)
            {
                GetComponentInChildren<MapScroll>().GuideMove();
            }
            else
            {
                StartCoroutine(GuideClaim());
            }
        }
    }

    public void GuideOpenBuy()
    {
        if (guide != null)
        {
            guide.Show(upGrade.transform, 1, false);
        }
    }

    public void GuideBuy()
    {
        // Only during the first-time guide.
        if (first != 0)
        {
            return;
        }
        if (guide != null)
        {
            guide.Show(buy.transform, 1, false);
        }
    }

    public IEnumerator GuideClaim()
    {
		EventCenter.Invoke ("UIMainToggle", Utils.Hash (new object[] {"show", true}));
        // Shows the main UI, allows horizontal scrolling and reveals Unlock before pointing at the
        // claim button.
        GetComponentInChildren<ScrollRect>().horizontal = true;
		transform.Find("UI/Unlock").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        if (guide != null)
        {
            guide.Show(claim.transform, 1.5f, false, claim.transform.parent.parent.GetChild(0));
        }
    }

    #endregion

    #region 隐藏界面
    private void HideMap()
    {
        if (guide != null)
        {
            guide.Hide();
        }
        StopParticle();
        // StopAllCoroutines also cancels a pending Claim or LevelUp on this component, so their
        // button state and guard flags are restored by hand. The hide coroutines start only after
        // the stop.
        StopAllCoroutines();
        if (isClaiming)
        {
            claim.GetComponent<MapClaim>().SetClaimSpriteEnable(true);
            claim.GetComponent<Button>().interactable = true;
        }
        isClaiming = false;
        isUping = false;
        jinBi_JianShe.SetActive(false);
        mapPanel.gameObject.SetActive(true);
        StartCoroutine(mapPanel.Hide());
        Popup popUp = ui.GetComponent<Popup>();
        popUp.gameObject.SetActive(true);
        StartCoroutine(popUp.Hide());
        HOTween.To(purse_Mod.transform, 0.5f, new TweenParms().Prop("localPosition", purseStartPosition).Ease(EaseType.EaseOutSine));
        // The delay matches the 0.5 s purse tween; Invoke is not affected by StopAllCoroutines.
        Invoke("HidePurse", 0.5f);
        Lock lockBtn = GetComponentInChildren<Lock>();
        if (lockBtn != null)
        {
            lockBtn.ForbiddenBtn();
        }
    }
    private void HidePurse()
    {
        purse_Mod.SetActive(false);
    }
    #endregion

    #region 数据处理
    public void CleanData()
    {
        // Writes the fields directly, so no change events fire, and returns them to the -1
        // "unloaded" values.
        datas = null;
        _curGold = -1;
        _maxGold = -1;
        _total = -1;
    }
    private void RegistData(JsonData json)
    {
        // There is one entry per island before the current one.
        datas = new MapIslandData[Global.islandData.islandId - 1];
        if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
        {
            // Assigned through the field, so curGold skips clamping and the change event.
            _curGold = JsonUtils.GetInt(json, "curGold", 0); 
            maxGold = JsonUtils.GetInt(json, "maxGold", 0);
            EventCenter.Invoke("UpdateMapCollect", _curGold >= maxGold);
            total = JsonUtils.GetInt(json, "total", 0); 
            first = JsonUtils.GetInt(json, "first", 0);

            json = json["island"];

            for (int i = 0; i < datas.Length; i++)
            {
                MapIslandData m = new MapIslandData();
                // Island entries are keyed by their 1-based id as a string; missing ids get
                // default data.
                if (json.Count != 0 && json.Keys.Contains((i + 1).ToString()))
                {
                    m.Parse(i + 1, json[(i + 1).ToString()]);
                }
                else
                {
                    m.Parse(i + 1);
                }
                datas[i] = m;
            }
            StartCoroutine(UpdateBuilePoint());
        }
        else
        {
            // For ret -2, gold is zeroed and every island gets default data.
            _curGold = 0;
            maxGold = 0;
            total = 0;
            for (int i = 0; i < datas.Length; i++)
            {
                MapIslandData m = new MapIslandData();
                m.Parse(i + 1);
                datas[i] = m;
            }
        }
    }
    #endregion

    #region 更新服务器数据
    /// <summary>
    /// 功能：提交升级
    /// </summary>
    /// <param name="islandID">升级区域ID</param>
    public IEnumerator LevelUp(int islandID)
    {
        if (isUping)
        {
            yield break;
        }
        isUping = true;
        loading.SetActive(true);
        WWWForm form = new WWWForm();
        form.AddField("id", islandID);
        // Submits the next level, one above the stored one.
        int level = datas[islandID - 1].level + 1;
        form.AddField("level", level);
        HTTPOperation op = HTTP.Submit("usergold/levelUp/", form);
        
        yield return StartCoroutine(op);
        isUping = false;
        loading.SetActive(false);
        JsonData json = op.GetJsonData();

        int ret = JsonUtils.GetInt(json, "ret", int.MinValue);

        // A failure is reported only while the map is shown.
        if (ret != 0)
        {
            if (isShow)
            {
                NetUtils.BadNetwork();
            }
            yield break;
        }
        
        UpdateLocation(islandID, level, json);
        // After the data update, the digging effect starts and the guide moves on to claiming if
        // it is active.
        PlayParticle();
        if (first == 0)
        {
            StartCoroutine(GuideClaim());
        }
    }
    private void UpdateLocation(int islandID, int level, JsonData json)
    {
        Global.userData.money = JsonUtils.GetInt(json, "money", 0);
        Global.userData.__stars = JsonUtils.GetInt(json, "star", 0);
        datas[islandID - 1].level = level;
        kgl.SetLevel(level);
        int addProduct;
        // For island 1 reaching level 1, production is computed locally as upDatas[0,0]/rate[0];
        // otherwise the server's addProduct is used.
        if (islandID == 1 && level == 1)
        {
            addProduct = (int)(this.configData.upDatas[0, 0] / configData.rate[0]);
        }
        else
        {
            addProduct = JsonUtils.GetInt(json, "addProduct", 0);
        }
        datas[islandID - 1].gold += addProduct;
        // Raising total raises TotalChange and speeds the accrual in Update.
        total += addProduct;
        if (json.Keys.Contains("friendRankInfo") && json["friendRankInfo"].Count > 0)
        {
            EventCenter.Invoke("ExceedFriends", json["friendRankInfo"]);
        }
    }
    #endregion

    #region 收取资金
    public IEnumerator Claim()
    {
        if (isClaiming)
        {
            yield break;
        }
        isClaiming = true;
        MapClaim mc = claim.GetComponent<MapClaim>();
        mc.SetClaimSpriteEnable(false);
        Button btnClaim = claim.GetComponent<Button>();
        // The button stays disabled until the response arrives; the request sends the truncated
        // current gold and the guide state.
        btnClaim.interactable = false;
        WWWForm form = new WWWForm();
        form.AddField("gold", (int) curGold);
        form.AddField("first", first);
        HTTPOperation op = HTTP.Submit("usergold/getGold/", form);

        yield return StartCoroutine(op);
        isClaiming = false;
        btnClaim.interactable = true;
        JsonData json = op.GetJsonData();
        if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0)
        {
            if (isShow)
            {
                NetUtils.BadNetwork();
            }
            // On failure the claim sprite is shown again.
            mc.SetClaimSpriteEnable(true);
            yield break;
        }
        mc.SetClaimSpriteEnable(false);
        // The first successful claim ends the guide and destroys its component.
        if (first == 0)
        {
            first = 1;
            if (guide != null)
            {
                guide.Hide();
                Destroy(guide);
                Resources.UnloadUnusedAssets();
            }
        }

        Global.userData.money = JsonUtils.GetInt(json, "money", 0);

        // The schedule's OnClaim tweens uiMap.curGold and the bar down to zero over two seconds.
        ui.GetComponent<MapMisc>().panelUnlock.schedule.OnClaim();
        coinClaim.SetActive(true);
        coinClaimParticle.Play(true);
        AudioPlayer.Play("MapGoldCollect.mp3");
        mapPanel.Claim();
        EventCenter.Invoke("UpdateMapCollect", false);
    }
    #endregion

    /// <summary>
    /// Handle of the looping dig sound, used to stop it.
    /// </summary>
    int digID;
    public void StopParticle()
    {
        // On iPhone the effect is moved 1000 units down and deactivated; elsewhere only emission
        // is turned off.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            jinBi_JianShe.transform.localPosition = jianShePosition + Vector3.down * 1000;
            jinBi_JianShe.SetActive(false);
        }
        else
        {
            ParticleSystem.EmissionModule emission = jinBi_JianSheParticle.emission;
            emission.enabled = false;
        }
        AudioPlayer.Stop(digID);
    }
    public void PlayParticle(bool isForcePlay = false)
    {
        if (!isForcePlay)
        {
            // Unless forced, nothing plays when gold is full or the map is hidden.
            if (curGold >= maxGold || !isShow)
            {
                return;
            }
        }
        jinBi_JianShe.SetActive(true);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            jinBi_JianShe.transform.localPosition = jianShePosition;
        }
        else
        {
            ParticleSystem.EmissionModule emission = jinBi_JianSheParticle.emission;
            emission.enabled = true;
        }

        AudioParms parms = new AudioParms("Digging.mp3");
        parms.loop = true;
        // Any previous loop is stopped first, so only one dig sound plays.
        AudioPlayer.Stop(digID);
        digID = AudioPlayer.Play(parms);
    }
    #region 通用方法

    public float GetRate(int ID)
    {
        // ID is 1-based and bounded by datas; anything else logs an error and returns 0.
        if (ID <= 0 || ID > datas.Length)
        {
            Debug.LogError("UIMap.GetRate ID is out of range");
            return 0;
        }
        return configData.rate[ID - 1];
    }
    #endregion
}
