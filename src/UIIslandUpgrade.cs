/*
 * Runs the building-upgrade popup for the player's own island, which has five building slots with
 * five levels each that can be built, upgraded or repaired for money. Most state is static so
 * other code can call Show, _Hide, CalculateBuildNum and InitImg. Initialize must run before
 * anything touches root, and OnLogout clears the static state. A purchase passes CheckUpdateItem,
 * then upgradeItem changes Global.islandData and money at once and posts to the server. Failure
 * callbacks roll those changes back, and once no request is pending UpdateMoneyAfterRequest
 * applies the newest server snapshot recorded by MarkTime. Setting refreshData makes LateUpdate
 * redraw every cell through UpdateIslandViewData.
 */
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIIslandUpgrade : MonoBehaviour
{
    public PositiveInspiration positiveInspiration;

    /// <summary>
    /// Height cap used by InitImg when scaling building sprites.
    /// </summary>
    public static int maxItemImgHeight = 105;
    /// <summary>
    /// Count of slots whose next action is affordable. It starts at -1 so the first
    /// CalculateBuildNum always differs and raises "UpdateNoticeNum".
    /// </summary>
    public static int canBuildNum = -1;

    static GameObject root;
    static Popup       popup;

    /// <summary>
    /// One row transform per building, resolved lazily by InitImg and read by UpdateIslandViewData.
    /// </summary>
    static Transform[] _items;

    /// <summary>
    /// Set by events and purchases; LateUpdate consumes it only while the popup is active.
    /// </summary>
    static bool refreshData;
    static bool imgInitated;
    static bool show;
    /// <summary>
    /// tweening is true while DialogToggle runs and isMoving while the head tween runs; both block
    /// new show or hide calls.
    /// </summary>
    static bool tweening;
    /// <summary>
    /// Head visibility last applied by Update, compared against isNeedShowHead each frame.
    /// </summary>
    static bool currentHeadShow;

    static RectTransform head;
    static bool isMoving;

    /// <summary>
    /// Per-slot flag for a pending server request. It blocks another purchase on that slot and
    /// delays UpdateMoneyAfterRequest until all five are false.
    /// </summary>
    bool[] isRequestings = new bool[5];

    static Material _buildSketch;

    /// <summary>
    /// money, jsonIsland and lastTime hold the newest server snapshot; lastTime is its "_t" value
    /// and is 0 when no snapshot is held.
    /// </summary>
    long money;
    LitJson.JsonData jsonIsland;
    double lastTime;
    Coroutine c;
    /// <summary>
    /// Starting at -100 makes the first failure pass the 10-second check in isShowNoInternet at
    /// once.
    /// </summary>
    float lastNoInternetTime = -100;

    public static bool isShow
    {
        get { return show; }
    }

    public static Material buildSketch
    {
        get
        {
            // Read from root's ObjectCache only once, because that component is destroyed right
            // after; OnLogout clears the cached material along with root.
            if (_buildSketch == null)
            {
                _buildSketch = root.GetComponent<ObjectCache>().get("BuildingSketch") as Material;
                // ObjectCache组件仅缓存建造草图的材质，该组件缓存完成之后就可以销毁了，节约内存
                Destroy(root.GetComponent<ObjectCache>());
            }

            return _buildSketch;
        }
    }

    void Awake()
    {
        Vector2 resolution = new Vector2(Screen.width, Screen.height);

        RectTransform content = base.transform.FindChild("Container/Content").GetComponent<RectTransform>();
        Vector2 pos = content.anchoredPosition;
        // Content is moved down by 48 on screens up to 1204 pixels tall and left at 0 on taller
        // ones.
        if (resolution.y <= 1204)
        {
            pos.y = -48;
        }
        else
        {
            pos.y = 0;
        }
        content.anchoredPosition = pos;

         
        EventCenter.AddListener("NewIsland", OnNewIsland);
        EventCenter.AddListener("RequestRepair", OnRequestRepair);
        EventCenter.AddListener("SelfBeAttacked", RefreshBuildData);
        EventCenter.AddListener("OnlineLoss", RefreshBuildData);
        EventCenter.AddListener("MoneyChanged", CalculateBuildNum);

        popup = content.GetComponent<Popup>();
        // Lets the popup's own auto-hide close through _Hide, so flags and back handling stay
        // consistent.
        popup.autoHide += hide;

        head = base.transform.FindChild("Container/Button") as RectTransform;

        NewbieGuide.SetMaskTarget("BuildButton", head, Vector2.one * 1.5f);
        NewbieGuide.SetClickTarget("BuildButton", head, 1.2f);

        RectTransform target = content.Find("Images/3/1") as RectTransform;
        // The mask is scaled by the image's height-to-width ratio; for example, a 100x50 image
        // gives (0.5, 1) * 1.4 = (0.7, 1.4).
        NewbieGuide.SetMaskTarget("BuyBuilding", target, new Vector2(target.sizeDelta.y / target.sizeDelta.x, 1) * 1.4f, Vector3.down * 8);
        NewbieGuide.SetClickTarget("BuyBuilding", target, 1.2f, Vector3.down * 8);
    }

    void RefreshBuildData(object o)
    {
        refreshData = true;
    }

    /// <summary>
    /// 计算可建造的建筑数目
    /// </summary>
    public static void CalculateBuildNum(object o = null)
    {
        // Counts slots with an affordable next action. Below level 5, an undamaged or destroyed
        // slot costs prices[i, current] for the next level, and a damaged one costs ceil(prices[i,
        // current - 1] * repairRate) to repair. At level 5 only a damaged slot counts, at the
        // repair price. For example, level 2 damaged with prices[i, 1] = 1000 and rate 0.3 costs
        // 300 and counts when money is at least 300.
        int num = 0;
        int current;
        int status;
        long price = 0;
        for(int i = 0; i < 5; i++)
        {
            current = islandData.buildings[i];
            status = islandData.buildingsStatus[i];
            if (current < 5)
            {
                if (status == BuildingStatus.Undamaged || status == BuildingStatus.Destroy)
                {
                    status = BuildingStatus.Undamaged;
                }
                price = status == BuildingStatus.Undamaged ? islandData.prices[i, current] : Mathf.CeilToInt(islandData.prices[i, current - 1] * Global.userData.repairRate);

                if (price <= Global.userData.money)
                {
                    num++;
                }
            }
            if (current == 5 && status == BuildingStatus.Damage)
            {
                price = Mathf.CeilToInt(islandData.prices[i, current - 1] * Global.userData.repairRate);
                if (price <= Global.userData.money)
                {
                    num++;
                }
            }
        }
        if(num != canBuildNum)
        {
            // The icon animation changes only when the count crosses zero: 0 to 2 enables it, 2 to
            // 1 leaves it as it is.
            if((num == 0 && canBuildNum != 0) || (num > 0 && canBuildNum <= 0))
            {
                Animator ani = root.transform.FindChild("Container/Button/Container/Icon").GetComponent<Animator>();
                if (ani != null)
                {
                    ani.enabled = num > 0;
                }
            }
            canBuildNum = num;
            EventCenter.Invoke("UpdateNoticeNum");
        }
    }
    // 收到维修的消息
    void OnRequestRepair(object args)
    {
        // sector is 0-based. The name matches a click on that slot's current-level image; for
        // example, sector 2 at level 3 gives "3_3", which CheckUpdateItem treats as a repair
        // because the target equals the current level on a damaged slot.
        int sector = (int)args;
        int target = islandData.buildings[sector];

        upgradeItem((sector + 1) + "_" + target);
    }

    /// <summary>
    /// Only the global flag changes here; Update notices the difference through isNeedShowHead and
    /// animates the button.
    /// </summary>
    public static void ToggleHead(bool value)
    {
        // 为了保证流程完整性，故建筑按钮显示状态不再通过直接设置active来显示、隐藏
        if (Global.buildButtonVisible == value)
        {
            return;
        }

        Global.buildButtonVisible = value;
    }

    static bool isNeedShowHead
    {
        get
        {
            // The head is wanted only while the flag is set and the camera exists and is on the
            // player's own island.
            return Global.buildButtonVisible && Global.camera != null && Global.camera.status == CameraStatus.Island;
        }
    }

    public static IEnumerator Initialize()
    {
        // Static state is reset first so nothing from a previous root survives.
        OnLogout();
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Build");
        yield return request;

        root = Instantiate(request.asset as GameObject) as GameObject;
        root.name = "UI_Build";
        // Index 0 puts the UI first among its siblings.
        root.transform.SetSiblingIndex(0);
        Resources.UnloadUnusedAssets();
    }

    static void OnLogout()
    {
        root = null;
        _buildSketch = null;
        popup = null;
        _items = null;
        refreshData = false;
        imgInitated = false;
        show = false;
        tweening = false;
        currentHeadShow = false;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the full-island check blocks only a completed island
    /// whose id is below maxIslandId. refreshData is set so LateUpdate fills the popup once it is
    /// active. The head shrinks while the dialog opens, and isMoving clears when that tween
    /// completes.
    /// </summary>
    public static void Show(object o = null)
    {
        // 岛屿已满级、建筑按钮不可操作
        if (show || islandData.isCompleted && islandData.islandId < Global.userData.maxIslandId || isMoving || !NewbieGuide.buildButtonEnabled)
        {
            return;
        }

        Global.isPopup = true;
        refreshData = true;
        show = true;
        isMoving = true;
        CoroutineProxy.Start(DialogToggle(true));
        HeadAni(false, () =>
        {
            isMoving = false;
        });
    }

    /// <summary>
    /// Mirror of Show: the dialog closes and the head grows back to full scale.
    /// </summary>
    public static void _Hide()
    {
        if (!show || isMoving)
        {
            return;
        }

        Global.isPopup = false;
        refreshData = false;
        show = false;
        isMoving = true;
        CoroutineProxy.Start(DialogToggle(false));
        HeadAni(true, () =>
        {
            isMoving = false;
        });
    }

    public void hide() // autoHide
    {
        _Hide();
    }

    /// <summary>
    /// Tweens the head's scale to one or zero; with no head, isMoving is cleared directly because
    /// no completion callback would run.
    /// </summary>
    static void HeadAni(bool show, UnityEngine.Events.UnityAction cb = null)
    {
        if(head != null)
        {
            HOTween.To(head, Config.MainUITweenDuration, new TweenParms().Prop("localScale", show ? Vector3.one : Vector3.zero)
                .OnComplete((p_callbackData) => {
                    if (cb != null)
                    {
                        cb();
                    }
                }));
        }
        else
        {
            isMoving = false;
        }
    }

    public void Toggle()
    {
        // The popup toggles only while the camera is on the player's own island.
        if (Global.camera.status != CameraStatus.Island)
        {
            return;
        }
        if (show)
        {
            hide();
        }
        else
        {
            Show();
        }
    }

    static IEnumerator DialogToggle(bool value)
    {
        // Waits for any previous dialog tween, then stops the head tween and clears isMoving
        // before starting its own.
        while (tweening)
        {
            yield return 0;
        }
        isMoving = false;
        HOTween.Kill(head);
        tweening = true;
        NewbieGuide.InvokeEvent(GuideEvent.BuildActive, value);
        if (value)
        {
            CoroutineProxy.Start(Global.camera.TwistAndPitchBack());
            // The popup's shown height is max((rootHeight - 960) / 2 + 860, 860); for example,
            // 1136 gives 948, and any root height of 960 or less gives 860.
            popup.showAnchoredPosition.y = Mathf.Max(((root.transform.root as RectTransform).sizeDelta.y - 960) / 2 + 860, 860);
            BackInfo info = new BackInfo(root.name);
            // Registers with the back-handling window list so closing from there goes through
            // _Hide; hiding later sends "CloseWindow" with the same root name.
            info.close = _Hide;
            EventCenter.Invoke("WindowChange", info);

            yield return CoroutineProxy.Start(popup.Show());
        }
        else
        {
            BackInfo info = new BackInfo(root.name);
            EventCenter.Invoke("CloseWindow", info);

            yield return CoroutineProxy.Start(popup.Hide());
        }
        NewbieGuide.InvokeEvent(GuideEvent.BuildActiveComplete, value);

        tweening = false;
    }

    // 鼠标hover按钮事件
    public void PointerEnter()
    { // 关闭动画
        // Only pauses the icon when something is buildable; otherwise CalculateBuildNum has
        // already disabled it.
        if(canBuildNum > 0)
        {
            Animator ani = transform.FindChild("Container/Button/Container/Icon").GetComponent<Animator>();
            if (ani != null)
            {
                ani.enabled = false;
            }
        }
    }

    // 鼠标离开按钮事件
    public void PointerExit()
    { // 打开动画
        if (canBuildNum > 0)
        {
            Animator ani = transform.FindChild("Container/Button/Container/Icon").GetComponent<Animator>();
            if (ani != null)
            {
                ani.enabled = true;
            }
        }
    }

    public void ShowDialog()
    { // 新手引导呼出建筑升级界面事件
        if (!show)
        {
            Toggle();
        }
    }

    public void clickDelegate(Hashtable ht)
    {
        // The name is built as "parentName_targetName", which matches the image hierarchy's
        // building and level; for example, parent "3" and target "4" give "3_4".
        if (ht.ContainsKey("type") && ht.ContainsKey("targetName") && (string)ht["type"] == "upgradeEvt")
        {
            upgradeItem(((GameObject)ht["target"]).transform.parent.name + "_" + ((GameObject)ht["target"]).transform.name);
        }
    }

    bool isShowNoInternet
    {
        get
        {
            // Limits the bad-network message to once per 10 seconds.
            return Time.time - lastNoInternetTime > 10;
        }
    }
    /// <summary>
    /// Applies the purchase locally before the server answers. The form sends the 1-based slot as
    /// "id" and the target level as "index". The slot is marked pending, the popup is hidden and
    /// repair prompts are switched off until UpdateMoneyAfterRequest turns them back on. Money is
    /// deducted after the request is submitted, and each failure callback adds the same price back.
    /// </summary>
    public void upgradeItem(string name)
    { // 建造
        int index = 0;    //点击的图片响应操作所对应的建筑索引
        int targetLevel = 0;      // 新图片的等级
        int status = 0; // 0 升级或建造 1 修复
        int price = 0; // 花费

        if(!CheckUpdateItem(name, out index, out targetLevel, out status, out price))
        {
            return;
        }

        WWWForm postData = new WWWForm();
        postData.AddField("id", index + 1);
        postData.AddField("index", targetLevel);

        isRequestings[index] = true;

        // 发出消息
        AudioPlayer.Play("ShopBuild.mp3");
        AudioPlayer.Play(new AudioParms(string.Format("UpgradeBuildDone{0}.mp3", targetLevel)).Delay(1.6f));
        hide();
        EventCenter.Invoke("RepairActive", false);
        // Repair path: the slot turns Undamaged at once and the build effect runs without a star.
        if (status == BuildingStatus.Damage)
        {
            islandData.buildingsStatus[index] = BuildingStatus.Undamaged;
            EventCenter.Invoke("Build", Utils.Hash("index", index,
                "isShowStar", false));
            // Captured before the request so the mask raised here is also lowered in the callback.
            bool isCompleted = islandData.isCompleted;
            if(isCompleted)
            {
                EventCenter.Invoke("MaskActive", true);
            }
            HTTP.Submit("userplanet/repair/", postData, (LitJson.JsonData json) =>
            {
                int ret = JsonUtils.GetInt(json, "ret", int.MinValue);


                if (ret == 0)
                {
                    MarkTime(json);
                }
                else
                {
                    // On failure the price is refunded; for a -5 result the server's money value
                    // replaces the local one when present. The slot is then set back to Damage and
                    // its building recreated.
                    Global.userData.money += price;
                    if (ret == -5)
                    {
                        TopTip.Show(Language.GetText("UI.upgrade.moneynotenough"));
                        Global.userData.money = JsonUtils.GetLong(json, "money", Global.userData.money);
                    }
                    else if (isShowNoInternet)
                    {
                        lastNoInternetTime = Time.time;
                        NetUtils.BadNetwork();
                    }

                    islandData.buildingsStatus[index] = BuildingStatus.Damage;
                    StartCoroutine(Global.selfIsland.CreatBuilding(index, true));
                    refreshData = true;
                }
                isRequestings[index] = false;
                UpdateMoneyAfterRequest();
                if (isCompleted)
                {
                    EventCenter.Invoke("MaskActive", false);
                }
            });
        }
        else
        {
            // Upgrade path: the new level is applied locally and the build effect shows a star for
            // that level.
            islandData.buildings[index] = targetLevel;
            islandData.buildingsStatus[index] = BuildingStatus.Undamaged;
            EventCenter.Invoke("Build", Utils.Hash("index", index,
                "isShowStar", true,
                "targetLevel", targetLevel));

            bool isCompleted = islandData.isCompleted;
            if(isCompleted)
            {
                EventCenter.Invoke("MaskActive", true);
            }

            HTTP.Submit("userplanet/buy/", postData, ((LitJson.JsonData json) =>
            {
                int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
                if (ret == 0)
                {
                    MarkTime(json);

                    // 五等级，尝试进入云朵动画
                    if (targetLevel == 5 && !Global.islandData.isCompleted)
                    {
                        positiveInspiration.Inspiration(index);
                    }

                    LitJson.JsonData friendRankInfo = JsonUtils.GetJson(json, "friendRankInfo");
                    if(friendRankInfo != null && friendRankInfo.Count > 0)
                    {
                        EventCenter.Invoke("ExceedFriends", friendRankInfo);
                    }
                }
                else
                {
                    // On failure the price is refunded and, for a -6 result, the server's money
                    // value is taken. The level drops back by one and the building is recreated.
                    Global.userData.money += price;
                    if (ret == -6)
                    {
                        TopTip.Show(Language.GetText("UI.upgrade.moneynotenough"));
                        Global.userData.money = JsonUtils.GetLong(json, "money", Global.userData.money);
                    }
                    else if(isShowNoInternet)
                    {
                        lastNoInternetTime = Time.time;
                        NetUtils.BadNetwork();
                    }

                    islandData.buildings[index] = targetLevel - 1;
                    StartCoroutine(Global.selfIsland.CreatBuilding(index, true));
                    refreshData = true;
                }
                isRequestings[index] = false;
                UpdateMoneyAfterRequest();
                if (isCompleted)
                {
                    EventCenter.Invoke("MaskActive", false);
                }
            }));
        }
        Global.userData.money -= price;
        AudioPlayer.Play("UpgradeBuy.mp3");
    }

    // return true: 可以购买，index：建筑位置 level: 目标等级 type: 0 建造升级 1 修复 price 花费
    bool CheckUpdateItem(string name, out int index,out int targetLevel, out int status, out int price)
    {
        // Validates a "slot_level" name such as "2_3" (slot index 1, level 3) and returns the
        // slot, target level, effective status and price.
        index = 0;    //点击的图片响应操作所对应的建筑索引
        targetLevel = 0;      // 新图片的等级
        status = 0; // 0 升级或建造 1 修复
        price = 0; // 花费

        string[] args = name.Split('_');
        if(args.Length < 2)
        {
            return false;
        }
        index = Convert.ToInt16(args[0]) - 1;
        targetLevel = Convert.ToInt16(args[1]);

        if(index < 0 || index >= 5 || targetLevel <= 0 || targetLevel > 5)
        {
            return false;
        }

        if(isRequestings[index])
        {
            return false;
        }

        status = islandData.buildingsStatus[index];
        int current = islandData.buildings[index];

        // A destroyed slot is treated as undamaged, so it is rebuilt through the normal next-level
        // rule.
        if(status == BuildingStatus.Destroy)
        {
            status = BuildingStatus.Undamaged;
        }

        // Accepted moves are an upgrade to current + 1 on an undamaged slot, or a repair at the
        // current level on a damaged one. For example, at level 2 undamaged only 3 passes; at
        // level 2 damaged only 2 passes.
        if (targetLevel < current || (status == BuildingStatus.Undamaged && targetLevel == current))
        {
            return false;
        }

        if (targetLevel > current + 1 || (status == BuildingStatus.Damage && targetLevel == current + 1))
        {
            return false;
        }
        // 点击建筑图片事件

        AudioPlayer.Play("UIClick.mp3");
        // Repair costs the current level's price times repairRate, rounded up; for example, 1000
        // at 0.3 costs 300.
        price = islandData.prices[index, targetLevel - 1];
        if (status == BuildingStatus.Damage) // 修复
        {
            price =Mathf.CeilToInt( price * Global.userData.repairRate);
        }

        if (price > Global.userData.money)
        { //足够判断
            // When money is short, guide 0 opens the quick-pay shop for the exact price and guide
            // above 2 shows UIToPlay; guide 1 or 2 shows nothing.
            if (Global.userData.guide == 0)
            {
                ShortCutManager.quickPayMoeny = price;
                ShortCutManager.Show(ShopType.Money);
            }
            else if (Global.userData.guide > 2)
            {
                UIToPlay.Show();
            }
            return false;
        }
        return true;
    }

    void UpdateMoneyAfterRequest()
    {
        // The snapshot is applied only after every pending request has returned, so one response
        // cannot overwrite another's local change.
        foreach (bool v in isRequestings)
        {
            if (v)
            {
                return;
            }
        }

        // With a snapshot held, money and buildings come from the server. The star count is
        // applied through UpdateStar after the star effects finish, and any earlier UpdateStar is
        // stopped first.
        if (lastTime > 0)
        {
            Global.userData.money = money;
            islandData.ParseBuildings(jsonIsland);

            if (c != null)
            {
                StopCoroutine(c);
            }
            c = StartCoroutine(UpdateStar((int)jsonIsland["star"]));
        }
        // Clearing lastTime lets the next batch of responses start a fresh snapshot.
        lastTime = 0;
        islandData.TryFindNewIsland();
        refreshData = true;
        EventCenter.Invoke("RepairActive", true);
    }

    IEnumerator UpdateStar(int star)
    {
        while (BuildStar.effectCount > 0)
        {
            yield return 0;
        }
        Global.userData.stars = star;

        c = null;
    }

    void MarkTime(LitJson.JsonData ret)
    {
        // Only recorded while guide is 0. Only a newer "_t" replaces the snapshot, so a late
        // response with _t 90 is ignored after one with 100.
        if (Global.userData.guide == 0)
        {
            double time = JsonUtils.GetDouble(ret, "_t", 0);
            if (time > lastTime)
            {
                lastTime = time;
                money = JsonUtils.GetLong(ret, "money", 0);

                if (ret.Keys.Contains("planet"))
                {
                    jsonIsland = ret["planet"];
                }
            }
        }
    }

    static void OnNewIsland(object o = null)
    {
        // Runs through CoroutineProxy because this is static and has no component of its own to
        // run coroutines on.
        CoroutineProxy.Start(InitImg(o));
    }

    // 加载更新精灵图，提供给其他类调用——动态加载图片
    public static IEnumerator InitImg(object o = null)
    {
        if (_items == null)
        {
            // Loads sprite "l_j_0" for each building l and level j from the current island's UI
            // bundle. It yields once per building, spreading the work over five frames.
            _items = new Transform[5];
        }
        AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleManager.islandAssets[islandData.islandId].uiIslandAssetBundle);
        int l = 1;
        int j = 1;
        float minWidth = 86;
        float maxItemWidth = minWidth;

        Transform imgContainer = root.transform.FindChild("Container/Content/Images");

        for (; l <= 5; l++)
        {
            if (_items[l - 1] == null)
            {
                _items[l - 1] = root.transform.FindChild("Container/Content/List-container/" + l);
            }
            j = 1;
            for (; j <= 5; j++)
            { // 5级
                Sprite sp = bundle.LoadAsset<Sprite>(l.ToString() + "_" + j.ToString() + "_0");
                // Width cap grows by 7 per building: building 1 allows 86, building 5 allows 114.
                maxItemWidth = minWidth + (l - 1) * 7;

                Transform imgTrans = imgContainer.FindChild(l + "/" + j + "/i");
                // 初始化按钮上的精灵图
                imgTrans.GetComponent<Image>().sprite = sp;
                // 根据大小更新按钮尺寸
                if (sp.rect.width > maxItemWidth || sp.rect.height > maxItemImgHeight)
                {
                    // Oversized sprites scale by the smaller ratio to keep their shape; for
                    // example, 172x70 on building 1 scales by min(0.5, 1.5) = 0.5 to 86x35.
                    float minScale = Mathf.Min(maxItemWidth / sp.rect.width, maxItemImgHeight / sp.rect.height);
                    imgTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width * minScale, sp.rect.height * minScale);
                }
                else
                {
                    imgTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width, sp.rect.height);
                }
            }
            yield return 0;
        }

        // The first load only marks images ready; later loads for new islands also request a
        // redraw.
        if (!imgInitated)
        {
            imgInitated = true;
        }
        else
        {
            refreshData = true;
        }
    }

    void Update()
    {
        // Head visibility is left alone while the dialog is tweening or open, since Show and _Hide
        // animate the head themselves.
        if(tweening || show)
        {
            return;
        }

        if(currentHeadShow != isNeedShowHead)
        {
            isMoving = false;
            HOTween.Kill(head);
            // The head is activated before it grows; when it shrinks, OnHeadTweenComplete
            // deactivates it afterwards.
            head.gameObject.SetActive(true);
            HeadAni(isNeedShowHead, OnHeadTweenComplete);
            currentHeadShow = isNeedShowHead;

        }
    }

    void LateUpdate()
    {
        if (refreshData && popup.gameObject.activeSelf)
        {
            refreshData = false;
            UpdateIslandViewData();
        }
    }

    void OnHeadTweenComplete()
    {
        head.gameObject.SetActive(currentHeadShow);
    }

    // 数据更新整合
    void UpdateIslandViewData()
    {
        // Sets each of the 25 cells to one of four states. A cell is finished below the current
        // level, or at it when undamaged. It is a repair cell at the current level when damaged,
        // and the next purchase one above an undamaged level. Any other cell is locked. For
        // example, level 3 undamaged gives finished 1 to 3, buyable 4 and locked 5, while level 3
        // damaged gives finished 1 and 2, repair 3 and locked 4 and 5.
        int i = 0;
        int j = 0;
        Transform comp;
        Transform row;

        Hashtable hashdata = new Hashtable();

        int status;
        int current;
        string priceText = Language.GetText("UI.upgrade.price");
        string priceDisableText = Language.GetText("UI.upgrade.priceDisable");
        string priceMoneyNotEnoughText = Language.GetText("UI.upgrade.priceMoneyNotEnough");
        long money = Global.userData.money;
        long p;

        bool _show = popup.gameObject.activeSelf;
        // The popup is forced active for the update, and its earlier state is restored at the end.
        popup.gameObject.SetActive(true);

        Transform transImg = root.transform.FindChild("Container/Content/Images");
        Transform transPrice = root.transform.FindChild("Container/Content/Prices");

        Transform transPriceRow = null;
        Transform transImgRow = null;

        int finishedNum = 0;


        long minPrice = 0;
        long maxPrice = 0;

        for (; i < 5; i++)
        {
            row = _items[i];
            current = islandData.buildings[i];
            status = islandData.buildingsStatus[i];
            if (status == BuildingStatus.Destroy)
            {
                status = BuildingStatus.Undamaged;
            }
            j = 1;
            for (; j <= 5; j++)
            {
                comp = row.FindChild(j.ToString());

                transImgRow = transImg.FindChild((i + 1) + "/" + j);
                transPriceRow = transPrice.FindChild((i + 1) + "/" + j);
                bool enableClick = false;

                if (current > j || (current == j && status == BuildingStatus.Undamaged))
                {
                    hashdata["price_display"] = false;
                    hashdata["finished_display"] = true;
                    hashdata["fix_display"] = false;
                    hashdata["active"] = true;
                    hashdata["current_display"] = false;
                    if (j == 5)
                    {
                        // Counts buildings finished at level 5.
                        finishedNum++;
                    }
                    enableClick = false;
                }
                else if (current == j && status == BuildingStatus.Damage)
                { // 当前建筑状态为修复
                    p = Mathf.CeilToInt(islandData.prices[i, j - 1] * Global.userData.repairRate);
                    // The price text switches to the not-enough-money format when the price
                    // exceeds current money.
                    hashdata["price"] = string.Format(p <= money ? priceText : priceMoneyNotEnoughText, Utils.FormatNum(p));
                    hashdata["price_display"] = true;
                    hashdata["finished_display"] = false;
                    hashdata["fix_display"] = true;
                    hashdata["buy"] = p <= money;
                    hashdata["active"] = true;
                    hashdata["current_display"] = true;
                    if (minPrice == 0 || minPrice > p)
                    {
                        minPrice = p;
                    }
                    if (p > maxPrice)
                    {
                        maxPrice = p;
                    }
                    enableClick = true;
                }
                else if (j == current + 1 && status == BuildingStatus.Undamaged)
                {
                    p = islandData.prices[i, j - 1];
                    hashdata["price"] = string.Format(p <= money ? priceText : priceMoneyNotEnoughText, Utils.FormatNum(p));
                    hashdata["price_display"] = true;
                    hashdata["finished_display"] = false;
                    hashdata["fix_display"] = false;
                    hashdata["buy"] = p <= money;
                    hashdata["active"] = true;
                    hashdata["current_display"] = true;
                    if (minPrice == 0 || minPrice > p)
                    {
                        minPrice = p;
                    }
                    if (p > maxPrice)
                    {
                        maxPrice = p;
                    }
                    enableClick = true;
                }
                else
                {
                    hashdata["price"] = string.Format(priceDisableText, Utils.FormatNum(islandData.prices[i, j - 1]));
                    hashdata["price_display"] = true;
                    hashdata["finished_display"] = false;
                    hashdata["fix_display"] = false;
                    hashdata["buy"] = false;
                    hashdata["active"] = false;
                    hashdata["current_display"] = false;
                    enableClick = false;
                }

                Transform target = transform.FindChild("Container/Content/Images/" + (i + 1) + "/" + j);
                if (target != null)
                {
                    Button button = target.GetComponent<Button>();
                    if (button != null)
                    {
                        // Only repair and next-level cells keep their button enabled.
                        button.enabled = enableClick;
                    }
                }

                comp.BroadcastMessage("updateData", hashdata);
                transImgRow.gameObject.BroadcastMessage("updateData", hashdata);
                transPriceRow.gameObject.BroadcastMessage("updateData", hashdata);
            }
        }

        popup.gameObject.SetActive(_show);
    }

    static IslandData islandData
    {
        get
        {
            // Every read goes through Global.islandData, so a switch to a new island takes effect
            // without copying.
            return Global.islandData;
        }
    }
}
