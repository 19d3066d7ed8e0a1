/// <summary>
/// Holds the logged-in player's session values. Initialize fills the platform, version and channel
/// fields. Parse fills everything from the login JSON and writes parts into Global data and
/// PlayerPrefs; ParseFromNewIsland and ParseFromUpdateGame refresh subsets later. The setters of
/// money, stars, wantedCount and nick act only on a changed value, raising EventCenter events,
/// storing PlayerPrefs or playing an effect. The parse methods write the money and wanted-count
/// backing fields directly, which skips all of that.
/// </summary>
public class UserData{
    public string mtkey = string.Empty;//用来请求服务的授权串
    public string skey = string.Empty;//暂时用不到
    public string deviceToken = string.Empty;//用来消息推送的设备号
    public string version = string.Empty;
    public string device = string.Empty;
    public string channel = string.Empty;
    public int uid;
    public int maxIslandId;
    public string socketUrl = string.Empty ;
    public string headUrl = string.Empty;
    public string feedTag;
    public string platform;
    public string subVersion;
    public string versionText;
    public int versionCode;
    public long fbReward = 1000000L;
    public string assetBundlesConfig;
    public string goldConfig;
    public string petConfig;
    public string skillConfig;
    public string feedConfig;
    public int head;
    public int flag;
    public int connectFbReward;
    public int guide;
    public long wantedMoney = 300000L;
    public int starPreIsland;
    public float repairRate = 1f;
    public bool showGiftCode = true;
    public int buyNum;
    public bool payer;
    public string payType = "official";
    public bool isSimAvailiable;
    public  string subscriberId = string.Empty;//测试环境所需

    /// <summary>
    /// Starts at -1, so any first value other than -1 counts as a change and raises MoneyChanged.
    /// </summary>
    private long _money = -1L;
    /// <summary>
    /// Follows every value set through the money setter; direct writes to _money leave it behind.
    /// </summary>
    public long __money;
    public long money
    {
        get { return _money; }
        set
        {
            if (_money == value) return;
            _money = value;
            __money = _money;
            EventCenter.Invoke("MoneyChanged", _money);
        }
    }

	public void ResumeMoney()
	{
		// Pushes __money back through the setter, so MoneyChanged fires only if _money differs.
		// Example: the setter stores 500, ParseFromUpdateGame writes 800 to _money, then
		// ResumeMoney restores 500 and raises the event.
		money = __money;
	}

    private int _stars = -1;
    public int __stars;
    public int stars
    {
        get { return _stars; }
        set
        {
            if (_stars == value) return;
            _stars = value;
            // Guest and non-guest players keep stars under separate PlayerPrefs keys.
            string key = !Global.isGuest ? "Facebook.star" : "Guest.star";
            UnityEngine.PlayerPrefs.SetInt(key, _stars);
            EventCenter.Invoke("StarChanged", _stars);
        }
    }

    private int mWantedCount;

    public int wantedCount
    {
        get
        {
            return mWantedCount;
        }
        set
        {
            if (mWantedCount != value)
            {
                if (value > mWantedCount)
                {
                    // The effect plays only for increases, not for decreases.
                    WantedEffect.PlayAddEffect();
                }
                mWantedCount = value;
                EventCenter.Invoke("OnWantedCountChange", null);
            }
        }
    }

    /// <summary>
    /// Works like the wantedCount setter, except the caller can suppress the increase effect.
    /// </summary>
    public void SetWantedCount(int value, bool effect)
    {
        if (mWantedCount != value)
        {
            if (value > mWantedCount && effect)
            {
                WantedEffect.PlayAddEffect();
            }
            mWantedCount = value;
            EventCenter.Invoke("OnWantedCountChange", null);
        }
    }

    public string mNick = string.Empty;
    public string nick
    {
        get
        {
            // The getter returns the Utils.ConvertText form, while the setter compares and stores
            // the raw value.
            return Utils.ConvertText(mNick);
        }
        set
        {
            if (mNick == value) return;
            mNick = value;
            string key = !Global.isGuest ? "Facebook.nick" : "Guest.nick";
            UnityEngine.PlayerPrefs.SetString(key, mNick);
        }
    }

    public void Initialize()
    {
        // Runs only while platform is empty, so later calls leave the fields as they are.
        if (string.IsNullOrEmpty(platform))
        {
            platform = Utils.GetPlatform(UnityEngine.Application.platform);
            // The iPhone player and the macOS editor use Config.iOSVersion. Other platforms take
            // whichever version string has the larger Utils.GetVersionCode; codes of 12 for the
            // debug version and 11 for the application choose the debug version.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
            {
                version = Config.iOSVersion;
            }
            else
            {
                //修改此处注意UM打包规则，正常模式对应Config.AndroidDebugVersion生成的包
                version = Utils.GetVersionCode(Config.AndroidDebugVersion) > Utils.GetVersionCode(UnityEngine.Application.version) ? Config.AndroidDebugVersion : UnityEngine.Application.version;
            }
            subVersion = "0";
            versionText = Utils.AddVersionFlag(version);
            versionCode = Utils.GetVersionCode(version);
            device = platform.ToLower();
            // Channel defaults to the lowercased platform name; one Global.platform value
            // overrides it below.
            channel = platform.ToLower();
            if (Global.platform == Platform.OneStore)
            {
                channel = "onestore";
            }
        }
    }
    //解析Login数据
    public void Parse(LitJson.JsonData json)
    {
        starPreIsland = JsonUtils.GetInt(json, "starPreIsland", 30);
        // Payment settings are read only on Android and only when payHabbit is a JSON object;
        // otherwise buyNum, payType and payer keep their earlier values.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && json.Keys.Contains("payHabbit") && json["payHabbit"].GetJsonType() == LitJson.JsonType.Object)
        {
            var pay = json["payHabbit"];
            buyNum = JsonUtils.GetInt(pay, "tili", 1);
            payType = JsonUtils.GetString(pay, "type", "official");
            if (payType == "android" || payType == "ios") payType = "official";
            // isSimAvailiable must be set before Parse; when it is false, the type is forced to
            // official.
            if (!isSimAvailiable) payType = "official";
            payer = JsonUtils.GetInt(pay, "payer", 0) != 0;
        }
        Debug.Log("buyType: " + payType);

        mtkey = JsonUtils.GetString(json, "mtkey");
        skey = JsonUtils.GetString(json, "skey");
        deviceToken = JsonUtils.GetString(json, "deviceToken");
        uid = JsonUtils.GetInt(json, "uid", 0);
        // Goes through the nick setter, so the name is also stored in PlayerPrefs.
        nick = JsonUtils.GetString(json, "name");
        head = JsonUtils.GetInt(json, "cur_pic");
        headUrl = JsonUtils.GetString(json, "fbpic");
        // Takes the first entry of the BRODACAST_URL array, or an empty string when the key is
        // missing or the array is empty.
        socketUrl = json.Keys.Contains("BRODACAST_URL") && json["BRODACAST_URL"].Count > 0 ? (string)json["BRODACAST_URL"][0]  : string.Empty;
        feedTag = JsonUtils.GetString(json, "feedTag");
        guide = JsonUtils.GetInt(json, "guide", 0);
        // guide is passed by reference, so the stored value is whatever HardCode.Guide leaves in
        // it.
        HardCode.Guide(ref guide);
        // Written to the backing field, so no MoneyChanged event fires and __money is not updated.
        _money = JsonUtils.GetLong(json, "money");
        flag = JsonUtils.GetInt(json, "cur_flag", 0);
        // Goes through the stars setter, which stores the value and raises StarChanged if it
        // changed.
        stars = JsonUtils.GetInt(JsonUtils.GetJson(json, "planet"), "star");
        maxIslandId = JsonUtils.GetInt(json, "planetCount");
        repairRate = JsonUtils.GetFloat(JsonUtils.GetJson(json, "planetConfig"), "repairRate");
        assetBundlesConfig = JsonUtils.GetString(json, "AssetBundles");
        goldConfig = JsonUtils.GetString(json, "goldConfig");
        petConfig = JsonUtils.GetString(json, "petConfig");
        skillConfig = JsonUtils.GetString(json, "skillConfig");
        feedConfig = JsonUtils.GetString(json, "propsConfig");
        connectFbReward = JsonUtils.GetInt(json, "connectFbReward");
        // The int.MinValue default makes a missing isCode read as true; only an explicit 0 gives
        // false.
        showGiftCode = JsonUtils.GetInt(json, "isCode", int.MinValue) != 0;
        // Written to the backing field, so there is no change event and no effect.
        mWantedCount = JsonUtils.GetInt(json, "tongjiling");

        Global.islandData.Parse(json);
        Global.wheelData.Parse(JsonUtils.GetJson(json, "zhuanpan"));
        Global.tj.Parse(JsonUtils.GetJson(json, "tj"));

        Global.AssetBaseUrl = JsonUtils.GetString(json, "APP_ROOT");
        // Global.CgiBaseUrl must already be set, since it prefixes the feed path.
        Global.FeedUrl = Global.CgiBaseUrl + JsonUtils.GetString(json, "FEED_URL", "fanspage.html");
        Global.CdnUrl = JsonUtils.GetString(json, "CDN_ROOT");
        // Passing the current fbReward as the default keeps it when the key is missing.
        fbReward = JsonUtils.GetLong(json, "fbReward", fbReward);

        if (json.Keys.Contains("guideInfo"))
        {
            GuideServer.Initialize(json["guideInfo"]);
        }
		
        if (!Global.isGuest)
        {
            UnityEngine.PlayerPrefs.SetString("Facebook.nick", nick);
        }
        if (!string.IsNullOrEmpty(deviceToken))
            UnityEngine.PlayerPrefs.SetString("deviceToken", deviceToken);
        UnityEngine.PlayerPrefs.SetString("User.uid", uid.ToString());
        // Saved after Global.islandData.Parse, so the stored id is the one just parsed.
        UnityEngine.PlayerPrefs.SetInt("IslandId", Global.islandData.islandId);
        // Flushes the PlayerPrefs writes above to storage.
        UnityEngine.PlayerPrefs.Save();
    }

    public void ParseFromNewIsland(LitJson.JsonData json)
    {
        // Current values serve as defaults, so keys missing from this JSON leave stars and
        // repairRate unchanged.
        stars = JsonUtils.GetInt(JsonUtils.GetJson(json, "planet"), "star", stars);
        repairRate = JsonUtils.GetFloat(JsonUtils.GetJson(json, "planetConfig"), "repairRate", repairRate);
        Global.islandData.Parse(json);
        Global.wheelData.Parse(JsonUtils.GetJson(json, "zhuanpan"), true);
    }

    public void ParseFromUpdateGame(LitJson.JsonData json)
    {
        // Sets money without the event and without updating __money, as Parse does.
        _money = JsonUtils.GetLong(json, "money");
        Global.wheelData.Parse(JsonUtils.GetJson(json, "zhuanpan"));
        Global.islandData.ParseBuildings(JsonUtils.GetJson(json, "planet"));
    }
}
