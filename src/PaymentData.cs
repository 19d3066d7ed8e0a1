/*
 * Keeps the shop catalogue for each payment channel, fetched from the server and served through
 * static lookups on one lazily created instance. Init takes either the Tencent route or the
 * general route, which asks paycenter/get/ for the channel list and then loads each channel's
 * items through Load. Each callback fills datas with a Hashtable of category name to item list for
 * that channel. Official prices can later be overwritten by a ProductInfoBack event, and
 * isOfficialBack marks the official list as ready. Callers should check IsDataBack before
 * GetItemList and similar reads, because a channel's entry stays null until its list arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Tcp4Free;
using UnityEngine;

public class PaymentData
{
    /// <summary>
    /// Key in datas for the platform store's own list, as opposed to the other channel types named
    /// by the server.
    /// </summary>
    public const string official = "official";

    /// <summary>
    /// Channel type to a Hashtable of category name to List&lt;ShopListItem&gt;. An entry is added
    /// as null when its request starts and is filled when the response is parsed, which is what
    /// IsDataBack tests.
    /// </summary>
    private Dictionary<string, Hashtable> datas;

    /// <summary>
    /// Per-channel currency and smsId, filled only for non-official channels on Aladin Android.
    /// </summary>
    private Dictionary<string, Hashtable> bluePayInfo;

    /// <summary>
    /// Every parsed item by pid across all channels. Only the first item seen for a pid is kept,
    /// and ChangeValue edits prices through this map.
    /// </summary>
    private Dictionary<string, ShopListItem> items;

    /// <summary>
    /// Currency from the OneStore list response. It is read only when the platform is OneStore.
    /// </summary>
    private string currency;

    /// <summary>
    /// Seconds RetryDelay waits before the next attempt. It grows by one after each such wait and
    /// is never reset, so later retries wait longer: 1, 2, 3 seconds and so on.
    /// </summary>
    private int delay = 1;

    public static string _saveSubType;
    public static string _saveSourceKey = null;

    private static PaymentData _paymentData;
    /// <summary>
    /// Builds the instance on first use. After OnLogout clears _paymentData, the next access builds
    /// a fresh instance with empty maps and registers its listeners again.
    /// </summary>
    private static PaymentData paymentData
    {
        get
        {
            if (_paymentData == null)
            {
                _paymentData = new PaymentData();
            }
            return _paymentData;
        }
    }

    public static string[] types
    {
        get
        {
            // Returns null rather than an empty array when no channel has been registered yet.
            if (paymentData.datas == null || paymentData.datas.Count <= 0)
            {
                return null;
            }

            var arr = new string[paymentData.datas.Count];
            int i = 0;
            foreach (var key in paymentData.datas.Keys)
            {
                arr[i++] = key;
            }
            return arr;
        }
    }

    /// <summary>
    /// Set once official prices are final: by a successful Tencent load, after ChangeValue applies
    /// store prices, or straight after the official list loads in the editor.
    /// </summary>
    private bool isOfficialBack;

    public static void Init()
    {
        if (Global.platform == Platform.Tencent)
        {
            CoroutineProxy.Start(paymentData.LoadTencentList());
        }
        else
        {
            paymentData.LoadList();
        }
    }

    private static Dictionary<string, int> xb;

    private PaymentData()
    {
        // Product info from the native store arrives asynchronously as this event and is handled
        // by ChangeValue.
        EventCenter.AddListener("ProductInfoBack", OnOfficialInfoBack);
        EventCenter.AddListener("Logout", OnLogout);
        bluePayInfo = new Dictionary<string, Hashtable>();
        items = new Dictionary<string, ShopListItem>();
        datas = new Dictionary<string, Hashtable>();
    }

    ~PaymentData()
    {
        EventCenter.RemoveListener("ProductInfoBack", OnOfficialInfoBack);
    }

    private void OnLogout(object obj)
    {
        // Only the static reference is dropped; the next paymentData access creates a new
        // instance.
        _paymentData = null;
    }

    private IEnumerator LoadTencentList()
    {
        // The first call registers a null placeholder so IsDataBack(official) stays false until
        // the list arrives. A later call is a retry and waits 3 seconds first.
        if (!datas.ContainsKey(official))
        {
            datas.Add(official, null);
        }
        else
        {
            yield return new WaitForSeconds(3);
        }

        WWWForm form = new WWWForm();
        form.AddField("uid", Global.userData.uid);
        // The Tencent pay tokens are sent only outside the editor.
        if (!Utils.IsUnityEditor())
        {
            form.AddField("pf", Global.tencentUserData.pf);
            form.AddField("pfKey", Global.tencentUserData.pfKey);
            form.AddField("payToken", Global.tencentUserData.payToken);
        }

        HTTP.Submit("tencentPay/list/", form, (json) =>
        {
            var ret = JsonUtils.GetInt(json, "ret", int.MinValue);
            if (ret != 0)
            {
                // A failed request retries through a new coroutine, with the 3 second wait, unless
                // the game is still at Startup, in which case loading stops here.
                if (Global.gameStatus != GameStatus.Startup)
                {
                    CoroutineProxy.Start(LoadTencentList());
                }
                return;
            }

            // The list is parsed before CreateDiamondItems runs, because that method adds to the
            // Hashtable stored here.
            datas[official] = Resolution(JsonUtils.GetJson(json, "list"));
            Global.tencentUserData.diamond = JsonUtils.GetInt(json, "balance");
            CreateDiamondItems();
            isOfficialBack = true;
        });
    }

    private void CreateDiamondItems()
    {
        var list = new List<ShopListItem>();
        // Six fixed diamond packs built locally rather than from the server. For i = 2, prices[2]
        // is 5, which gives pid "diamond2", price "30", image "303" and buyNum 300.
        int[] prices = new int[] { 1, 2, 5, 10, 20, 30 };
        for (int i = 0; i < prices.Length; i++)
        {
            ShopListItem item = new ShopListItem();
            item.pid = string.Format("diamond{0}", i);
            item.buyType = ShopType.Diamond;
            item.price = (prices[i] * 6).ToString();
            item.image = (i + 301).ToString();
            item.buyNum = prices[i] * 60;
            list.Add(item);
            items.Add(item.pid, item);
        }
        // The packs become the "diamond" category of the official list.
        datas[official].Add("diamond", list);
    }

    private void OnOfficialInfoBack(object obj)
    {
        LitJson.JsonData json = (LitJson.JsonData)obj;
        CoroutineProxy.Start(ChangeValue(json));
    }

    private void LoadOfficial()
    {
        switch (Global.platform)
        {
            case Platform.Aladin:
                Load("androidPay/list/");
                AndroidNative.PaymentInit();
                AndroidNative.SetupPayment();
                break;

            case Platform.Ixnelix:
                Load("androidPay/list/");
                break;

            case Platform.Tencent:
                break;
            case Platform.OneStore:
                Load("oneStore/list/");
                break;
        }
    }

    private IEnumerator ChangeValue(LitJson.JsonData data)
    {
        // Product info can arrive before the official list is parsed, so this waits one frame at a
        // time until datas[official] is filled.
        while (!datas.ContainsKey(official) || datas[official] == null)
        {
            yield return 0;
        }

        foreach (var json in JsonUtils.ToArray(data))
        {
            string pid = JsonUtils.GetString(json, "sku", string.Empty);
            // Only SKUs that match a known pid are updated. A missing "price" keeps the server
            // price.
            if (string.IsNullOrEmpty(pid) || !items.ContainsKey(pid))
            {
                continue;
            }

            ShopListItem item = null;
            if (items.TryGetValue(pid, out item))
            {
                item.price = JsonUtils.GetString(json, "price", item.price);
            }
            else
            {
                Debug.LogError("Unknow product:" + pid);
            }
        }
        // Marks official prices as final even when no SKU matched.
        isOfficialBack = true;
    }

    private void LoadList()
    {
        WWWForm form = new WWWForm();
        form.AddField("subscriberId", Global.userData.subscriberId);
        HTTP.Submit("paycenter/get/", form, (json) =>
        {
            var ret = JsonUtils.GetInt(json, "ret", int.MinValue);
            if (ret != 0)
            {
                // A failed channel request is retried at once, with no delay or limit.
                LoadList();
                return;

            }

            json = json["list"];
            var arr = new LitJson.JsonData[json.Count];
            foreach (var arrJson in JsonUtils.ToArray(json))
            {
                string payType = JsonUtils.GetString(arrJson, "type", string.Empty);
                if (string.IsNullOrEmpty(payType))
                {
                    continue;
                }

                // Both store types map onto the single official key. LoadOfficial sends its
                // request before the null placeholder is added, and the response later overwrites
                // the entry through the indexer.
                if (payType.Equals("android") || payType.Equals("ios"))
                {
                    LoadOfficial();
                    datas.Add(official, null);
                }
                else
                {
                    // 如果没有插入sim卡，过滤掉移动框
                    if (!Global.userData.isSimAvailiable && payType.Contains("sms"))
                    {
                        continue;
                    }

                    // Each other channel gets its own null placeholder and its own bluePay/list/
                    // request, keyed by the type name.
                    datas.Add(payType, null);
                    WWWForm f = new WWWForm();
                    f.AddField("type", payType);
                    Load("bluePay/list/", payType);
                    AndroidNative.BluePayInit();
                }
            }
        });
    }

    /// <summary>
    /// A null key loads the official list; any other key loads that channel's list and is sent as
    /// the "type" field.
    /// </summary>
    private void Load(string url, string key = null)
    {
        WWWForm form = new WWWForm();
        if (key != null)
        {
            form.AddField("type", key);
        }
        HTTP.Submit(url, form, (json) =>
        {
            var ret = JsonUtils.GetInt(json, "ret", int.MinValue);
            if (ret != 0)
            {
                // Failures retry with a growing delay while playing and at once while loading. In
                // any other game status the request is dropped.
                if (Global.gameStatus == GameStatus.Playing)
                {
                    CoroutineProxy.Start(RetryDelay(url, key));
                }
                else if (Global.gameStatus == GameStatus.Loading)
                {
                    Load(url, key);
                }

                return;
            }

            if (key == null)
            {
                // The parsed list is stored under the official key.
                datas[official] = Resolution(json["list"]);

                // The pid string is only non-empty if the parsed list holds at least one item.
                string pidParam = GetOfficialParam();
                if (!string.IsNullOrEmpty(pidParam))
                {
                    if (Global.platform == Platform.Aladin)
                    {
                        if (Utils.IsAndroid())
                        {
                            // The comma-joined pids are split back into an array for the native
                            // store query, whose answer comes back as a ProductInfoBack event.
                            AndroidNative.QueryProductInfo(pidParam.Split(','));
                        }
                        else if (Utils.IsIPhone())
                        {
                            IOSNative.QueryProductInfo(pidParam.Split(','));
                        }
                    }
                    else if (Global.platform == Platform.Ixnelix)
                    {
                        IxneLixDelegate.queryedPayment = true;
                    }
                }
                else
                {
                    Debug.LogError("Official Param is empty.");
                }

                if (Global.platform == Platform.OneStore)
                {
                    // OneStore sends its currency as a field of the list object. Resolution skips
                    // it because it is not an array.
                    currency = JsonUtils.GetString(JsonUtils.GetJson(json, "list"), "currency");
                }
                if (Utils.IsUnityEditor())
                {
                    // In the editor the official list counts as ready straight away, without
                    // waiting for a ProductInfoBack event.
                    isOfficialBack = true;
                }
            }
            else
            {
                // On any other platform, or off Android, the channel entry stays null, so
                // IsDataBack(key) stays false.
                if (Global.platform == Platform.Aladin && Utils.IsAndroid())
                {
                    bluePayInfo.Add(key, GetBluePayInfo(json["list"]));
                    datas[key] = Resolution(json["list"]);
                }
            }
        });
    }

    private IEnumerator RetryDelay(string url, string key)
    {
        // While the shop or quick-payment UI is open, the retry waits only one frame; otherwise it
        // waits delay seconds and bumps delay.
        if (UIShop.isActive || UIQuickPayment.isActive)
        {
            yield return 0;
        }
        else
        {
            yield return new WaitForSeconds(delay++);
        }

        Load(url, key);
    }

    private Hashtable Resolution(LitJson.JsonData data)
    {
        var sheet = new Hashtable();
        // An empty object gives an empty table, so IsDataBack still reports the channel as ready.
        if (data.Count <= 0)
        {
            return sheet;
        }

        foreach (string key in data.Keys)
        {
            // Only non-empty arrays become categories; scalar fields and empty arrays are dropped.
            if (!data[key].IsArray || data[key].Count <= 0)
            {
                continue;
            }

            sheet.Add(key, BuildListItem(data[key]));
        }
        return sheet;
    }

    private List<ShopListItem> BuildListItem(LitJson.JsonData data)
    {
        var list = new List<ShopListItem>();
        ShopListItem item = null;
        for (int i = 0; i < data.Count; i++)
        {
            var json = data[i];

            item = new ShopListItem();
            item.pid = JsonUtils.GetString(json, "pid", string.Empty);
            item.buyType = (ShopType)JsonUtils.GetInt(json, "buyType", 0);
            item.price = JsonUtils.GetString(json, "price", string.Empty);
            item.image = JsonUtils.GetString(json, "image", string.Empty);
            // The discount multipliers default to 1, meaning no bonus.
            item.dis = JsonUtils.GetFloat(json, "dis", 1f);
            item.quickDis = JsonUtils.GetFloat(json, "quickDis", 1f);

            // buyType 1 and 2 read buyNum, 3 and 5 read the first entry of buyItem as subItem and
            // itemNum, and 4 reads buyMoney and buyTili. Other values set no amount.
            switch (JsonUtils.GetInt(json, "buyType", 0))
            {
                case 1:
                    item.buyNum = JsonUtils.GetLong(json, "buyNum");
                    break;
                case 2:
                    item.buyNum = JsonUtils.GetLong(json, "buyNum");
                    break;
                case 3:
                    var obj = JsonUtils.GetJson(json, "buyItem");
                    if (obj != null)
                    {
                        foreach (string subItem in obj.Keys)
                        {
                            item.subItem = subItem;
                            item.itemNum = JsonUtils.GetInt(obj, subItem);
                            break;
                        }
                    }
                    break;
                case 4:
                    item.buyMoney = JsonUtils.GetLong(json, "buyMoney");
                    item.buyTili = JsonUtils.GetInt(json, "buyTili");
                    break;

                case 5:
                    obj = JsonUtils.GetJson(json, "buyItem");
                    if (obj != null)
                    {
                        foreach (string subItem in obj.Keys)
                        {
                            item.subItem = subItem;
                            item.itemNum = JsonUtils.GetInt(obj, subItem);
                            break;
                        }
                    }
                    break;

                default: break;
            }

            // The first item with a given pid wins the lookup entry; later duplicates are still
            // added to their category list.
            if (!items.ContainsKey(item.pid))
            {
                items.Add(item.pid, item);
            }
            list.Add(item);
        }

        return list;
    }

    /// <summary>
    /// Reads currency and smsId from the list object itself, with "" as the currency fallback.
    /// </summary>
    private Hashtable GetBluePayInfo(LitJson.JsonData data)
    {
        var hash = new Hashtable();
        hash.Add("currency", JsonUtils.GetString(data, "currency", string.Empty));
        hash.Add("smsId", JsonUtils.GetInt(data, "smsId"));
        return hash;
    }

    /// <summary>
    /// 获得Pid串
    /// </summary>
    private string GetOfficialParam()
    {
        // Joins every pid of every official category with commas, for example "a,b,c". Hashtable
        // order sets the category order, and the result is empty when there are no items.
        string param = string.Empty;
        var hash = datas[official];
        foreach (List<ShopListItem> list in hash.Values)
        {
            foreach (ShopListItem item in list)
            {
                if (string.IsNullOrEmpty(param))
                {
                    param = item.pid;
                }
                else
                {
                    param = string.Format("{0},{1}", param, item.pid);
                }
            }
        }
        return param;
    }

    public static List<ShopListItem> GetItemList(string type, string payType = null)
    {
        if (string.IsNullOrEmpty(payType))
        {
            payType = PaymentData.official;
        }

        // The pay type must already be registered and loaded, since the outer lookup fails on a
        // missing key or null entry. A missing category gives an empty list.
        List<ShopListItem> list = paymentData.datas[payType][type] as List<ShopListItem>;

        if (list == null)
        {
            list = new List<ShopListItem>();
        }
        return list;
    }

    /// <summary>
    /// 获得特价项
    /// </summary>
    public static ShopListItem GetItemByTpye(string payType, string buyType = "item")
    {
        ShopListItem sli = null;
        // An unknown pay type is logged and yields null.
        if (!paymentData.datas.ContainsKey(payType))
        {
            Debug.Log(string.Format("PayType:{0} is not found", payType));
            return sli;
        }

        // A missing category yields null. The first Wanted item in it is returned.
        List<ShopListItem> t = paymentData.datas[payType][buyType] as List<ShopListItem>;
        if (t == null)
        {
            return sli;
        }
        foreach (ShopListItem item in t)
        {
            if (item.buyType == ShopType.Wanted)
            {
                return item;
            }
        }
        return sli;
    }

    /// <summary>
    /// 用PID返回一个商品信息
    /// </summary>
    public static ShopListItem GetItemByPid(string pid)
    {
        ShopListItem item = null;
        // Returns null for an unknown pid.
        paymentData.items.TryGetValue(pid, out item);
        return item;
    }

    /// <summary>
    /// 返回一个商品信息
    /// </summary>
    public static ShopListItem GetItem(string pid, string payType, ShopType buyType)
    {
        Hashtable hash;
        if (!paymentData.datas.TryGetValue(payType, out hash))
        {
            return null;
        }

        // Scans every category of the channel and needs both the pid and the buyType to match.
        foreach (List<ShopListItem> list in hash.Values)
        {
            foreach (ShopListItem item in list)
            {
                if (!item.pid.Equals(pid))
                {
                    continue;
                }

                if (item.buyType != buyType)
                {
                    continue;
                }
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 获得能买3通的最便宜的支付
    /// </summary>
    public static ShopListItem GetItemByMoney4QuickPay(long money, string payType = null)
    {
        // need is the shortfall between the target and the player's current money.
        long need = money - Global.userData.money;
        ShopListItem needItem = null;
        List<ShopListItem> itemList = PaymentData.GetItemList("money", payType);
        long itemNum;
        foreach (ShopListItem item in itemList)
        {
            // The amount an item gives is buyNum times quickDis if that is above 1, else dis if
            // above 1, else 1, rounded. For example, buyNum 1000 with quickDis 1.2 gives 1200.
            itemNum = Mathf.RoundToInt(item.buyNum * (item.quickDis > 1 ? item.quickDis : item.dis > 1 ? item.dis : 1));
            if (itemNum == need)
            {
                return item;
            }

            needItem = Despose4GetItem(need, needItem, item, itemNum);
        }

        // Money packs listed under "other" compete with the "money" category; items of any other
        // type there are skipped.
        itemList = PaymentData.GetItemList("other", payType);
        foreach (ShopListItem item in itemList)
        {
            if (item.buyType != ShopType.Money)
            {
                continue;
            }
            itemNum = Mathf.RoundToInt(item.buyNum * (item.quickDis > 1 ? item.quickDis : item.dis > 1 ? item.dis : 1));
            if (itemNum == need)
            {
                return item;
            }
            needItem = Despose4GetItem(need, needItem, item, itemNum);
        }
        // Null only when neither category holds a candidate.
        return needItem;
    }

    /// <summary>
    /// Folds one candidate into the running best. Over a whole scan this settles on the smallest
    /// amount above need if there is one, otherwise the largest amount below it.
    /// </summary>
    static ShopListItem Despose4GetItem(long need, ShopListItem needItem, ShopListItem item, long itemNum)
    {
        if (needItem == null)
        {
            needItem = item;
        }

        // The current best's own multiplier is applied to its buyNum.
        long needNum = Mathf.RoundToInt(needItem.buyNum * (needItem.quickDis > 1 ? needItem.quickDis : needItem.dis > 1 ? needItem.dis : 1));
        // While the best is short of need, any larger amount replaces it. For need 500, a best of
        // 300 gives way to an item worth 800.
        if (needNum < need && needNum < itemNum)
        {
            needItem = item;
        }

        // When the best overshoots, a smaller amount that still covers need replaces it. For need
        // 500, a best of 800 gives way to 600, but not to 400.
        if (needNum > need && needNum > itemNum && itemNum > need)
        {
            needItem = item;
        }
        return needItem;
    }

    /// <summary>
    /// 获得百分比体力的最便宜的支付
    /// </summary>
    public static ShopListItem NeedItemByTili(bool isOfficial)
    {
        string type = null;
        if (isOfficial)
        {
            type = PaymentData.official;
        }
        else
        {
            // Non-official lookups use the first channel whose key contains "sms", falling back to
            // the official list if there is none.
            foreach (string key in paymentData.datas.Keys)
            {
                if (key.Contains("sms"))
                {
                    type = key;
                    break;
                }
            }
        }

        if (type == null)
        {
            type = PaymentData.official;
        }

        Hashtable t = paymentData.datas[type];
        ShopListItem lessItem = null;
        ShopListItem overItem = null;
        List<ShopListItem> itemList = GetItemList("tili", type);
        foreach (ShopListItem item in itemList)
        {
            // Matches compare raw buyNum with the player's buyNum; no discount multiplier is
            // applied here.
            if (item.buyNum == Global.userData.buyNum)
            {
                return item;
            }

            if (item.buyNum < Global.userData.buyNum)
            {
                if (lessItem == null || item.buyNum > lessItem.buyNum)
                {
                    lessItem = item;
                }
            }

            if (item.buyNum > Global.userData.buyNum)
            {
                if (overItem == null || item.buyNum < overItem.buyNum)
                {
                    overItem = item;
                }
            }
        }

        // item is energy type
        itemList = GetItemList("other", type);
        // Energy packs in "other" compete with the "tili" category using the same closest-below
        // and closest-above tracking.
        foreach (ShopListItem item in itemList)
        {
            if (item.buyType != ShopType.Energy)
            {
                continue;
            }

            if (item.buyNum == Global.userData.buyNum)
            {
                return item;
            }

            if (item.buyNum < Global.userData.buyNum)
            {
                if (lessItem == null || item.buyNum > lessItem.buyNum)
                {
                    lessItem = item;
                }
            }

            if (item.buyNum > Global.userData.buyNum)
            {
                if (overItem == null || item.buyNum < overItem.buyNum)
                {
                    overItem = item;
                }
            }
        }

        if (lessItem == null && overItem == null)
        {
            return null;
        }

        if (lessItem == null)
        {
            return overItem;
        }

        if (overItem == null)
        {
            return lessItem;
        }

        // The nearer of the two wins, and a tie goes to the larger one. For a target of 50, a 40
        // below and a 55 above give distances 10 and 5, so 55 is returned.
        return Mathf.Abs(Global.userData.buyNum - lessItem.buyNum) < Mathf.Abs(Global.userData.buyNum - overItem.buyNum) ? lessItem : overItem;
    }

    public static ShopListItem NeedFeedItem(string name)
    {
        // Returns the first Feed item in the "item" category of the player's current pay type.
        var itemList = GetItemList("item", Global.userData.payType);
        foreach (ShopListItem item in itemList)
        {
            if (item.buyType == ShopType.Feed)
            {
                return item;
            }
        }
        return null;
    }

    public static string GetCurrency(string payType)
    {
        // OneStore has one currency for all channels, taken from its list response.
        if (Global.platform == Platform.OneStore)
        {
            return paymentData.currency;
        }

        Hashtable hash;
        paymentData.bluePayInfo.TryGetValue(payType, out hash);
        if (hash == null)
        {
            // null for channels without bluePay info, which includes the official list on other
            // platforms.
            return null;
        }
        return (string)hash["currency"];
    }

    public static int GetsmsID(string payType)
    {
        Hashtable hash;
        paymentData.bluePayInfo.TryGetValue(payType, out hash);
        if (hash == null)
        {
            // 0 when the channel has no bluePay info.
            return 0;
        }
        return (int)hash["smsId"];
    }

    /// <summary>
    /// buyType is a channel key, passed to GetCurrency to pick the currency.
    /// </summary>
    public static string FormatPrice(string price, string buyType)
    {
        if (Global.platform == Platform.OneStore)
        {
            return string.Format("{0} {1}", price, paymentData.currency);
        }

        string formatedPrice = string.Empty;
        string currency = GetCurrency(buyType);

        switch (currency)
        {
            case "THB":
                // THB prices are divided by 100 with integer division before formatting, so
                // "15050" shows as the formatted 150 followed by THB. These currency cases need
                // price to be an integer string.
                formatedPrice = string.Format("{0}{1}", Utils.FormatNum(System.Convert.ToInt32(price) / 100), currency);
                break;
            case "VND":
                // VND prices are shown in thousands after the currency code: "20000" becomes "VND
                // 20K".
                formatedPrice = string.Format("{1} {0}K", Utils.FormatNum(System.Convert.ToInt32(price) / 1000), currency);
                break;
            case "IDR":
                formatedPrice = string.Format("{0} {1}", Utils.FormatNum(System.Convert.ToInt32(price)), currency);
                break;
            default:
                // Outside Tencent, a price made only of digits, commas and dots gets a "$" prefix;
                // any other text is shown as is.
                if (Global.platform != Platform.Tencent && System.Text.RegularExpressions.Regex.IsMatch(price, "^[\\d,\\.]+$"))
                {
                    formatedPrice = string.Format("${0}", price);
                }
                else
                {
                    formatedPrice = price;
                }
                break;
        }

        return formatedPrice;
    }

    public static bool IsDataBack(string payType = PaymentData.official)
    {
        // Any registered channel counts as ready once its entry is non-null; the official channel
        // also needs isOfficialBack.
        return paymentData.datas.ContainsKey(payType) && paymentData.datas[payType] != null && (!payType.Equals(official) ? true : paymentData.isOfficialBack);
    }

    public static string GetItemDesc(ShopListItem item)
    {
        return GetItemDesc(item.buyType, item.buyNum);
    }

    public static string GetItemDesc(ShopType type, long num = 0)
    {
        switch (type)
        {
            case ShopType.Money:
                return Utils.FormatNum(num);
            case ShopType.Energy:
                return string.Format(Language.GetText("UI.shop.spin"), num);
            case ShopType.Wanted:
                return Language.GetText("UI.shop.name.item3");
            case ShopType.Feed:
                return Language.GetText("UI.shop.name.item5");
            case ShopType.Reroll:
                // Reroll, like any type not listed, has no description and yields null.
                break;
            case ShopType.Diamond:
                return string.Format("{0}颗钻石", num);
        }
        return null;
    }

    public static float GetMaxShopDiscount()
    {
        float dis = 1;
        float max = 0f;
        foreach (ShopListItem item in paymentData.items.Values)
        {
            // Uses the same multiplier rule as the quick-pay search. The result is 0 when no items
            // are loaded and otherwise at least 1.
            dis = item.quickDis > 1 ? item.quickDis : item.dis > 1 ? item.dis : 1;
            if (dis > max)
            {
                max = dis;
            }
        }
        return max;
    }
}
