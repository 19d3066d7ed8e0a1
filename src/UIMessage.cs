/*
 * Builds and shows the message-center popup. A server message list is fetched and turned into one
 * Hashtable per entry, and a VirtualList renders those entries using pooled rows that
 * UIMessageItem fills. Initialize must finish before anything else, because it creates the panel
 * and sets the static root, popup, loading, list, pool and sprite cache; Awake then stores the
 * single UIMessage instance that the static methods dereference. Opening the panel sets
 * reloadData, Update turns that into one fetch, and the opener waits for the loading indicator to
 * clear before giving the list its item count. Rows can claim rewards or spend a wanted item
 * through UIWantedBuy or UIWantedUse, and closing the panel recomputes a red-point flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Events;
using Holoville.HOTween.Core.Easing;

public class UIMessage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static entry point below reaches instance state (datas, virtualList,
    /// hide) through it, so it must exist before Show, LoginMsg or OnWantedBuy run.
    /// </summary>
    private static UIMessage uiMessage = null;

    public GameObject Wanted;
    public Text wantedCount;

    public VirtualList virtualList;

    /// <summary>
    /// True when a newly bought wanted item should be spent at once. UIWantedBuy reads it after a
    /// purchase to choose between using the item and just closing with the counter animation.
    /// </summary>
    public static bool isUseImmediately;

    private UIWantedBuy wantedBuy;

    /// <summary>
    /// One Hashtable per message, rebuilt by _dataHandler. setData sets it to null when the server
    /// returns no entries, and the list then gets zero items.
    /// </summary>
    private List<Hashtable> datas;
    private static GameObject root;
    private static Popup popup;
    /// <summary>
    /// One-shot request consumed by Update: ShowMessagePanel sets it, Update clears it and calls
    /// setData, and hide clears it so a fetch that has not started yet is dropped.
    /// </summary>
    private static bool reloadData = false;
    private static Transform _listContainer;
    private static ObjectPool _pool;
    private static GameObject loading;
    private static GameObject list;
    /// <summary>
    /// Looked up under root on first use and cached; OnLogout clears the cache because Initialize
    /// replaces root.
    /// </summary>
    private static Transform listContainer
    {
        get
        {
            if (_listContainer == null)
            {
                _listContainer = root.transform.FindChild("Container/Body/Content/List");
            }
            return _listContainer;
        }
    }

    /// <summary>
    /// Red-point flag that other UI reads through needShowPoint. JudgeRedPoint sets it when the
    /// panel closes, and the OnlineLoss event forces it on.
    /// </summary>
    private static bool _needShowPoint = false;

    public static bool needShowPoint
    {
        get { return _needShowPoint; }
    }

    /// <summary>
    /// Resets the static UI references before Initialize builds a new panel, so no later lookup
    /// reaches objects from the previous instance.
    /// </summary>
    private static void OnLogout()
    {
        root = null;
        _listContainer = null;
        reloadData = false;
        _pool = null;
    }

    /// <summary>
    /// Fetches the auto-type messages and opens the panel only if at least one arrives, then waits
    /// until the popup is closed. Unlike Show, it fills datas itself instead of going through
    /// reloadData and Update.
    /// </summary>
    public static  IEnumerator LoginMsg()
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "auto");

        loading.SetActive(true);
        list.SetActive(false);
        var operation = HTTP.Submit("msgcenter/get?type=auto", form);
        yield return CoroutineProxy.Start(operation);
        var json = operation.GetJsonData();

        loading.SetActive(false);
        list.SetActive(true);
        if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
        {
            var data = JsonUtils.GetJson(json, "data");
            if (data != null && data.IsArray && data.Count > 0)
            {
                _dataHandler(data);

                // Holds the popup back, checking once per frame, while the camera is not in Play
                // or another popup is showing.
                while (Global.camera.status != CameraStatus.Play || Global.isPopup)
                {
                    yield return 0;
                }

                uiMessage.virtualList.ClearList();

                BackInfo info = new BackInfo(uiMessage.name);
                info.close = uiMessage.hide;
                EventCenter.Invoke("WindowChange", info);

                yield return CoroutineProxy.Start(popup.Show(true));

                // The item count is set only after the popup has finished showing; this is what
                // makes the VirtualList request rows through OnRequestItem.
                uiMessage.virtualList.itemCount = uiMessage.datas == null ? 0 : uiMessage.datas.Count;

                while (popup.gameObject.activeSelf)
                {
                    yield return 0;
                }
            }
        }
    }

    /// <summary>
    /// The argument is ignored. The coroutine runs through CoroutineProxy rather than on this
    /// object.
    /// </summary>
    public static void Show(object o = null)
    {
        CoroutineProxy.Start(uiMessage.ShowMessagePanel());
    }

    /// <summary>
    /// Opens the panel and loads its contents. Setting reloadData lets the next Update start
    /// setData, and the do-while yields at least one frame before checking loading, so the list
    /// count is assigned only once the fetch has turned loading off.
    /// </summary>
    private IEnumerator ShowMessagePanel()
    {
        reloadData = true;
        EventCenter.Invoke("UpdateNoticeNum", null);
        virtualList.ClearList();

        BackInfo info = new BackInfo(uiMessage.name);
        info.close = hide;
        EventCenter.Invoke("WindowChange", info);

        yield return CoroutineProxy.Start(popup.Show(true));

        do
        {
            yield return 0;
        } while (loading.activeInHierarchy);

        virtualList.itemCount = datas == null ? 0 : datas.Count;
    }

    /// <summary>
    /// Recomputes the red-point flag from the current datas before UpdateNoticeNum tells listeners
    /// to refresh.
    /// </summary>
    public void hide()
    {
        reloadData = false;
        StartCoroutine(popup.Hide(true));

        BackInfo info = new BackInfo(uiMessage.name);
        EventCenter.Invoke("CloseWindow", info);
        JudgeRedPoint();
        EventCenter.Invoke("UpdateNoticeNum", null);
    }

    /// <summary>
    /// Turns the red point on when any row has type 101 or 102, the two types that get a claim
    /// button in UIMessageItem. For example, rows of types 2, 5 and 102 set it true at the third
    /// row, while a null list or one with only other types clears it.
    /// </summary>
    private void JudgeRedPoint()
    {
        if (datas != null)
        {
            foreach (var data in datas)
            {
                if (!data.ContainsKey("type")) continue;
                switch ((int)data["type"])
                {
                    case 101:
                    case 102:
                        _needShowPoint = true;
                        return;
                }
            }
        }

        _needShowPoint = false;
    }

    /// <summary>
    /// Loads the panel prefab and resolves the popup, loading indicator, list and sprite cache from
    /// it. It then loads the row prefab and wraps it in the ObjectPool that OnRequestItem draws
    /// from.
    /// </summary>
    public static IEnumerator Initialize()
    {
        OnLogout();

        var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Message");
        yield return request;
        root = Instantiate(request.asset as GameObject);
        root.name = "UI_Message";
        popup = root.transform.FindChild("Container").GetComponent<Popup>();

        objectCache = root.GetComponent<ObjectCache>();
        loading = popup.transform.FindChild("Body/Loading").gameObject;
        list = popup.transform.FindChild("Body/Content/List").gameObject;
        var itemRequest = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Message_Item");
        yield return itemRequest;
        _pool = new ObjectPool(itemRequest.asset as GameObject, 20, true, 5);
    }
    public static ObjectCache objectCache;

    /// <summary>
    /// Registers the singleton and the event listeners, and hooks up row callbacks: every
    /// UIMessageItem's static hideMessage closes this panel after a reward claim, and the
    /// VirtualList asks OnRequestItem for rows. Invoking OnWantedCountChange right after
    /// subscribing fills the counter text at start.
    /// </summary>
    private void Awake()
    {
        uiMessage = this;

        _needShowPoint = false;
        
        EventCenter.AddListener("OnlineLoss", OnLoss);
        EventCenter.AddListener("OnWantedCountChange", OnWantedCountChange);
        EventCenter.Invoke("OnWantedCountChange", null);

        Wanted.SetActive(Config.friendEnabled);

        UIMessageItem.hideMessage = hide;
        virtualList.requestItem = OnRequestItem;
    }

    /// <summary>
    /// Takes a row from the pool, fills it from datas at the given index and names it by its
    /// 1-based position, so index 0 becomes "1".
    /// </summary>
    private Transform OnRequestItem(int index)
    {
        var obj = _pool.Retrive().transform;
        obj.GetComponent<UIMessageItem>().SetData(datas[index]);
        obj.name = (index + 1).ToString();

        return obj;
    }

    private void OnWantedCountChange(object obj)
    {
        wantedCount.text = Global.userData.wantedCount.ToString();
    }

    /// <summary>
    /// Called by UIWantedBuy after a purchase that is not spent immediately; it plays the plus-one
    /// animation on this panel.
    /// </summary>
    public static void OnWantedBuy()
    {
        uiMessage.addWantedCountAni();
    }

    /// <summary>
    /// Runs two chained tweens. After 0.3 s AddAni scales to 1 over 1 s with a bounce; then, after
    /// another 0.3 s, it shrinks to 0 over 0.5 s and is deactivated, so the effect lasts about 2.1
    /// s.
    /// </summary>
    private void addWantedCountAni()
    {
        var addAni = transform.FindChild("Container/Body/WantedCount/AddAni").gameObject;
        addAni.SetActive(true);
        var addOne = addAni.GetComponent<RectTransform>();
        HOTween.To(
            addOne,
            1f,
            new TweenParms().
                Prop("localScale", new Vector3(1f, 1f, 1f)).
                Delay(0.3f).
                Ease(EaseType.EaseOutBounce).
                OnComplete(() =>
                {
                    HOTween.To(
                        addOne,
                        0.5f,
                        new TweenParms().
                            Prop("localScale", new Vector3(0f, 0f, 0f)).
                            Delay(0.3f).
                            Ease(EaseType.Linear).
                            OnComplete(()=>{
                        addAni.SetActive(false);
                    })
                    );
                }));
    }

    public void ClickWantedCountBtn()
    {
        StartCoroutine(OnWantedButtonDelegete());

    }

    /// <summary>
    /// Guests get the account-connect prompt instead. Otherwise the shared UIWantedBuy is loaded if
    /// none exists and stored in UIWantedBuy.mInstance so later callers reuse it. It is shown with
    /// isUseImmediately false, so a purchase here only adds to the counter.
    /// </summary>
    IEnumerator OnWantedButtonDelegete()
    {
        if (Global.isGuest)
        {
            StartCoroutine(UIWantedConnectFB.Show());
            yield break;
        }
        wantedBuy = UIWantedBuy.mInstance;

        if (wantedBuy == null)
        {
            yield return 0;
            var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_Buy");
            yield return request;
            var prefab = request.asset as GameObject;
            var go = Instantiate(prefab);
            wantedBuy = go.GetComponent<UIWantedBuy>();
            UIWantedBuy.mInstance = wantedBuy;
        }

        isUseImmediately = false;
        wantedBuy.ShowInternal();
    }

    /// <summary>
    /// Handles the OnlineLoss event: marks the red point and asks listeners to refresh the notice
    /// count.
    /// </summary>
    void OnLoss(object obj)
    {
        _needShowPoint = true;
        EventCenter.Invoke("UpdateNoticeNum", null);
    }

    /// <summary>
    /// Runs the fetch at most once per request, and only while the panel object is active.
    /// </summary>
    private void Update()
    {
        if (gameObject.activeSelf)
        {
            if (reloadData)
            {
                reloadData = false;
                setData();
            }
        }
    }

    /// <summary>
    /// Fetches the full message list, keeping the loading indicator on until the callback;
    /// ShowMessagePanel polls that indicator. A successful reply with a non-empty data array goes
    /// to _dataHandler, an empty one clears datas and shows the Empty placeholder, and a non-zero
    /// ret shows the bad-network notice.
    /// </summary>
    private void setData()
    {
        loading.SetActive(true);
        list.SetActive(false);
        HTTP.Submit("msgcenter/get", null, ret =>
        {
            loading.SetActive(false);
            list.SetActive(true);

            if (JsonUtils.GetInt(ret, "ret", int.MinValue) == 0)
            {
                if (ret.Keys.Contains("data") && ret["data"].IsArray && ret["data"].Count > 0)
                {
                    _dataHandler(ret["data"]);
                }
                else
                {
                    datas = null;
                    listContainer.gameObject.SetActive(false);
                    listContainer.parent.FindChild("Empty").gameObject.SetActive(true);
                }
            }
            else
            {
                NetUtils.BadNetwork();
            }
        });

    }

    private void _CamerToPlayBack()
    {
    }

    /// <summary>
    /// Converts each server entry into the Hashtable that UIMessageItem.SetData reads, calling
    /// _pool.Recycle() and replacing datas first. Keys tili, reward and id are filled only for
    /// types 101 and 102; for other types, SetData's Convert.ToInt32 turns the missing key's null
    /// into 0.
    /// </summary>
    private static void _dataHandler(JsonData jsonData)
    {
        int type = 0;

        uiMessage.datas = new List<Hashtable>();

        _pool.Recycle();
        for (var i = 0; i < jsonData.Count; i++)
        {
            var ht = new Hashtable();
            type = JsonUtils.GetInt(jsonData[i], "type", 0);

            ht["type"] = type;
            ht["name"] = Utils.ConvertText(JsonUtils.GetString(jsonData[i], "name", string.Empty));
            ht["time"] = _getTimeStr(JsonUtils.GetInt(jsonData[i], "time", 0));
            ht["msg"] = _getMsg(type, jsonData[i]);
            ht["wanted"] = JsonUtils.GetInt(jsonData[i], "tj", 0);
            ht["tjType"] = JsonUtils.GetString(jsonData[i], "tjType", string.Empty);
            ht["uid"] = JsonUtils.GetString(jsonData[i], "uid", string.Empty);
            // A non-zero cur_pic selects a built-in head, so 5 gives "head/5" and a missing value
            // defaults to "head/1"; zero falls back to the fbpic value.
            int cur_pic = JsonUtils.GetInt(jsonData[i], "cur_pic", 1);
            if (cur_pic != 0)
            {
                ht["head"] = "head/" + cur_pic;
            }
            else
            {
                ht["head"] = JsonUtils.GetString(jsonData[i], "fbpic", string.Empty);
            }
           
            var sprtie = _getSprite(type);
            if (sprtie != null)
            {
               
                ht["icon"] = sprtie;
            }
            else if (ht.ContainsKey("icon"))
            {
                ht.Remove("icon");
            }
            // Per-type overrides applied after the common fields: types 102 and 6 replace name and
            // head with fixed values, and type 6 shows the server's msg text instead of the one
            // _getMsg built.
            if (type==101)
            {
                ht["tili"] = JsonUtils.GetInt(jsonData[i], "tili", 0);
            } 
            else if (type == 102)
            {
                ht["reward"] = JsonUtils.GetInt(jsonData[i], "reward", 0);
                ht["tili"] = JsonUtils.GetInt(jsonData[i], "tili", 0);
                ht["id"] = JsonUtils.GetInt(jsonData[i], "id", 0);
                ht["name"] = Language.GetText("UI.FreeSpins.Boom");
                ht["head"] = "head/27";
            }
            else if (type ==6  )
            {
                ht["name"] = Language.GetText("UI.FreeSpins.Boom");
                ht["head"] = "head/27";
                ht["msg"] = JsonUtils.GetString(jsonData[i], "msg", string.Empty); ;
            }

            uiMessage.datas.Add(ht);
        }
        listContainer.gameObject.SetActive(jsonData.Count > 0);
        listContainer.parent.FindChild("Empty").gameObject.SetActive(jsonData.Count == 0);
    }

    /// <summary>
    /// Maps a message type to a sprite name in objectCache. Types 1, 8 and 9 share "wanted", 201
    /// gives "pet", and 6 or any unlisted type such as 101 uses "system".
    /// </summary>
    private static Sprite _getSprite(int type)
    {
        var subfix = "system";

        switch (type)
        {
            case 1:
            case 8:
            case 9:
                subfix = "wanted";
                break;
            case 2:
                subfix = "defensed";
                break;
            case 3:
                subfix = "damaged";
                break;
            case 4:
                subfix = "destroyed";
                break;
            case 5:
                subfix = "steal";
                break;
            case 6:
                subfix = "system";
                break;
            case 7:
                subfix = "selfWanted";
                break;
            case 201:
                subfix = "pet";
                break;
            default:
                subfix = "system";
                break;
        }

        return objectCache.getSprite(subfix);
    }

    /// <summary>
    /// Builds the localized message line. Types 2 to 4 name the attacker when tName is present;
    /// otherwise types 3 and 4 name the building at buildingId minus one, so buildingId 2 picks the
    /// second entry of Common.yourBuildingName. For type 102 a positive reward wins over tili, and
    /// when both are 0 the message stays empty.
    /// </summary>
    private static string _getMsg(int type, JsonData data)
    {
        var msg = string.Empty;
        string name = JsonUtils.GetString(data, "tName", string.Empty);
        long reward = 0;
        int tili = 0;

        if (type == 102)
        {
            reward = JsonUtils.GetInt(data, "reward", 0);
            tili = JsonUtils.GetInt(data, "tili", 0);
        }

        var hasTName = name != string.Empty;
        switch (type)
        {
            case 1:
                msg = Language.GetText("UI.msg.wantedCompleted");
                break;
            case 2:
                if (hasTName)
                {
                    msg = string.Format(Language.GetText("UI.msg.wantedBeAttacked"), name);
                }
                else
                {
                    msg = Language.GetText("UI.msg.tryAttack");
                }
                break;
            case 3:
                if (hasTName)
                {
                    msg = string.Format(Language.GetText("UI.msg.wantedBeAttacked"), name);
                }
                else
                {
                    msg = string.Format(Language.GetText("UI.msg.damage"), Language.GetArray("Common.yourBuildingName")[JsonUtils.GetInt(data, "buildingId", 0) - 1]);
                }
                break;
            case 4:
                if (hasTName)
                {
                    msg = string.Format(Language.GetText("UI.msg.wantedBeAttacked"), name);
                }
                else
                {
                    msg = string.Format(Language.GetText("UI.msg.destroy"), Language.GetArray("Common.yourBuildingName")[JsonUtils.GetInt(data, "buildingId", 0) - 1]);
                }
                break;
            case 5:
                msg = string.Format(Language.GetText("UI.msg.steal"), Utils.FormatNum(JsonUtils.GetLong(data, "money", 0)));
                break;
            case 7:
                msg = Language.GetText("UI.msg.wantedWarning");
                break;
            case 8:
                msg = string.Format(Language.GetText("UI.msg.wantedNotice"), name);
                break;
            case 9:
                msg = string.Format(Language.GetText("UI.msg.friendIssueWanted"), name);
                break;
            case 101:
                msg = Language.GetText("UI.msg.inviteSuc");
                break;
            case 102:
                if (reward > 0)
                {
                    msg = string.Format(Language.GetText("UI.actionBonus.golds"), reward);
                }
                else if (tili > 0)
                {
                    msg = string.Format(Language.GetText("UI.actionBonus.spins"), tili);
                }
                break;
            case 201:
                msg = Language.GetText("UI.msg.petProtect");
                break;
            default:
                msg = Language.GetText("UI.msg.unknown");
                break;
        }
        return msg;
    }


    /// <summary>
    /// Formats an age in seconds using truncating integer division. Anything under 60 reads as 1
    /// minute, 150 as 2 minutes, 7300 as 2 hours and 90000 as 1 day.
    /// </summary>
    private static string _getTimeStr(int time)
    {
        if (time < 60)
        {
            return string.Format(Language.GetText("UI.msg.minute"), 1);
        }

        int num;
        if (time < 3600)
        {
            num = Mathf.FloorToInt(time / 60);
            return string.Format(Language.GetText("UI.msg.minute"), num);
        }

        if (time < 3600 * 24)
        {
            num = Mathf.FloorToInt(time / 3600);
            return string.Format(Language.GetText("UI.msg.hour"), num);
        }

        num = Mathf.FloorToInt( time / 86400);
        return string.Format(Language.GetText("UI.msg.day"), num);
    }
}


/// <summary>
/// One pooled message row. It keeps the fields SetData copies from its Hashtable so its buttons can
/// act on them later.
/// </summary>
public class UIMessageItem : MonoBehaviour
{
    public static UnityAction hideMessage;

    public GameObject NormalBg;
    public GameObject Rbg;
    public GameObject RbgBtn;

    public Image WantedImage;
    public GameObject WantedBg;
    public Color WantedPressColor;

    public Image Icon;
    public ImgUtils Head;
    public Text Name;
    public Text Msg;
    public Text Time;

    private string subType = string.Empty;
    private string uid = string.Empty;
    private string wantedName = string.Empty;

    private int wanted;
    private int tili;
    private int reward;
    private int id;
    private int type;
    /// <summary>
    /// Restores the default look before each SetData, because pooled rows keep whatever state their
    /// previous message left.
    /// </summary>
    private void init()
    {
        NormalBg.SetActive(true);
        WantedBg.SetActive(false);
        Rbg.SetActive(true);
        RbgBtn.SetActive(false);
    }

    /// <summary>
    /// Listens only while enabled, so rows sitting inactive in the pool ignore MessageBackToNormal.
    /// </summary>
    void OnEnable()
    {
        EventCenter.AddListener("MessageBackToNormal", MessageBackToNormal);
    }

    void OnDisable()
    {
        EventCenter.RemoveListener("MessageBackToNormal", MessageBackToNormal);
    }
    public void SetData(Hashtable ht)
    {
        init();
        Icon.sprite = ht["icon"] as Sprite;
        Icon.SetNativeSize();

        Head.updateData(ht);

        Name.text = ht["name"].ToString();
        Msg.text = ht["msg"].ToString();
        Time.text = ht["time"].ToString();

        subType = ht["tjType"].ToString();
        wanted = Convert.ToInt32(ht["wanted"]);
        uid = ht["uid"].ToString();
        wantedName = ht["name"].ToString();

        type = Convert.ToInt32(ht["type"]);
        tili = Convert.ToInt32(ht["tili"]);
        reward = Convert.ToInt32(ht["reward"]);
        id = Convert.ToInt32(ht["id"]);

        SetShow();
    }

    /// <summary>
    /// A row with wanted equal to 1 shows only the wanted background. Otherwise, types 101 and 102
    /// swap the right-hand area for the claim button, and every other row keeps the init look.
    /// </summary>
    private void SetShow()
    {
        if (wanted == 1)
        {
            WantedBg.SetActive(true);
            NormalBg.SetActive(false);
            Rbg.SetActive(false);
            RbgBtn.SetActive(false);
        }
        else if( type == 101 || type == 102){
            Rbg.SetActive(false);
            RbgBtn.SetActive(true);
        }

    }

    /// <summary>
    /// Reports the click first, then sends guests to the connect prompt. Other users close the
    /// message panel; with no wanted items they go to the buy popup with immediate use, and with at
    /// least one they go to the use popup.
    /// </summary>
    public void OnWantedClick()
    {
        ReportClick();
        Debug.Log("onwanted click");
        if (Global.isGuest)
        {
            StartCoroutine(UIWantedConnectFB.Show());
            return;
        }
        ReportOpen();
        this.GetComponentInParent<UIMessage>().hide();
        if (Global.userData.wantedCount <= 0)
        {
            UIMessage.isUseImmediately = true;
            StartCoroutine(UIWantedBuy.Show(uid, wantedName));
        }
        else if (Global.userData.wantedCount > 0)
        {

            StartCoroutine(UIWantedUse.Show(uid, wantedName));
        }
    }

    private void ReportClick()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("type", "tongjiling");
        formData.AddField("subType", "tongji_" + subType);
        HTTP.Submit("report/unity/", formData, null);
    }

    private void ReportOpen()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("type", "tongji");
        HTTP.Submit("report/unity/", formData, null);
    }

    /// <summary>
    /// Sent by UIWantedBuy.UseWanted with the target uid after a wanted item is spent. A row whose
    /// uid matches drops the wanted look and shows the wanted icon.
    /// </summary>
    void MessageBackToNormal(object obj)
    {
        string secondUid = (string)obj;

        Debug.Log("wanteduid" + uid);
        Debug.Log("targetUid" + secondUid);
        if (uid == secondUid)
        {
            NormalBg.SetActive(true);
            WantedBg.SetActive(false);
            Rbg.SetActive(true);
            RbgBtn.SetActive(false);
            Icon.sprite = UIMessage.objectCache.getSprite("wanted");
        }
    }

    public void OnPointerDown()
    {
        WantedImage.color = WantedPressColor;
    }

    public void OnPointerUp()
    {
        WantedImage.color = Color.white;
    }

    public void OnGetClick()
    {
        CoroutineProxy.Start(Reward());
    }

    /// <summary>
    /// Claims the row's reward with the loading overlay shown around the request. Type 101 posts
    /// the row's uid to the invite endpoint; type 102 posts the message id and also needs a data
    /// key in the reply. Success closes the message panel through hideMessage and passes the reply
    /// to UserProperty.Update; other types do nothing.
    /// </summary>
    IEnumerator Reward()
    {
        if (type == 101)
        {
            WWWForm formData = new WWWForm();
            formData.AddField("fuid", uid);
            EventCenter.Invoke("LoadingActive", true);
            var operation = HTTP.Submit("userinvite/eachReward", formData);
            yield return StartCoroutine(operation);
            LitJson.JsonData retData = operation.GetJsonData();
            EventCenter.Invoke("LoadingActive", false);
            if (JsonUtils.GetInt(retData, "ret", int.MinValue) == 0)
            {
                hideMessage();
                UserProperty.Update(retData);
            }
            else
            {
                NetUtils.BadNetwork();
            }
        }
        else if (type == 102)
        {
            Debug.Log(id);
            var form = new WWWForm();
            form.AddField("id", id);
            EventCenter.Invoke("LoadingActive", true);
            var operation = HTTP.Submit("msgcenter/reward", form);
            yield return StartCoroutine(operation);
            var ret = operation.GetJsonData();
            EventCenter.Invoke("LoadingActive", false);
            if (JsonUtils.GetInt(ret, "ret", int.MinValue) == 0 && ret.Keys.Contains("data"))
            {
                hideMessage();
                ret = ret["data"];
                UserProperty.Update(ret);
            }
            else
            {
                NetUtils.BadNetwork();
            }
        }

    }

}


/// <summary>
/// Forwards a click to the nearest ClickEventHandler up the hierarchy, passing the grandparent's
/// name and object in a Hashtable.
/// </summary>
public class UIMessageItemClick : MonoBehaviour
{
    public void clickDelegate()
    {
        Hashtable ht = new Hashtable();
        ht["name"] = transform.parent.parent.name;
        ht["target"] = transform.parent.parent.gameObject;
        SendMessageUpwards("ClickEventHandler", ht);
    }
}
