/*
 * Answers the game's HTTP requests locally while the newbie guide runs, using scripted per-step
 * JSON data. It keeps the player's guide-time state in one JsonData object that is saved to
 * PlayerPrefs. Initialize must run first: it loads the step data, restores or creates the local
 * state, and copies money, stars, energy and buildings into Global. Callers check IsGuideRequest
 * and then call Respond, which builds a response from the current step (datas[guide - 1]), invokes
 * the callback and, if the step is complete, calls NextStep. NextStep reports progress to the
 * server. On the final step, Report retries until the server accepts, then GuideFinish clears the
 * guide and the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// 新手引导Http服务器
public static class GuideServer {

    // 每步数据
    private static JsonData[] datas;
    /// <summary>
    /// Relative request paths that are answered locally; IsGuideRequest compares stripped URLs
    /// against this list.
    /// </summary>
    private static string[] urls;
    private static Dictionary<string, int> vd, ve;

    // 本地模拟server缓存版本号
    private static readonly int version = 2;

    #region 初始化
    // 检测用户是否初始化
    public static void Initialize(JsonData json) {
        // A guide value of 0 means no guide is active. Nothing is loaded, so urls stays null and
        // IsGuideRequest returns false.
        if (guide == 0) {
            return;
        }

        urls = new string[] {
            "zhuanpan/play/",
            "userplanet/buy/",
            "userweapon/attack/",
            "userweapon/steal/",
            "userplanet/get/",
            "guideNew/conn/",
            "guideLocal/freeEnergy/"
        };

        // Step data is indexed by guide - 1, so step 1 is datas[0].
        datas = JsonUtils.ToArray(json);

        // Reset before reading so that a failed parse leaves null and falls through to fresh state
        // below.
        localData = null;
        if (PlayerPrefs.HasKey(prefsKey)) {
            try {
                localData = JsonMapper.ToObject(PlayerPrefs.GetString(prefsKey));
            } catch (Exception e) {
                Debug.Log(e.StackTrace);
            }
        }

        // 玩家数据
        if (localData == null || !localData.Keys.Contains("guide")) {
            // Fresh state when nothing is saved or the saved object has no "guide" key. Starting
            // energy is the first step's tili plus one; for example, tili 5 gives 6.
            localData = new JsonData();
            localData["money"] = 0;
            localData["tili"] = JsonUtils.GetInt(JsonUtils.GetJson(datas[0], "d"), "tili", 0) + 1;
            localData["star"] = 0;
            localData["shild"] = 0;
            localData["guide"] = 1;

            JsonData buildingList = new JsonData();
            buildingList.SetJsonType(JsonType.Array);
            // One entry per building slot in Global.islandData, each with level 0 and status 0.
            for (int i = 0, max = Global.islandData.buildings.Length; i < max; i++) {
                JsonData building = new JsonData();
                building["lv"] = 0;
                building["st"] = 0;
                buildingList.Add(building);
            }
            localData["building"] = buildingList;
        }

        // Saved values override Global, so a resumed guide continues from its stored step and
        // resources.
        guide = JsonUtils.GetInt(localData, "guide", 0);
        Global.userData.money = JsonUtils.GetLong(localData, "money", 0);
        Global.userData.stars = JsonUtils.GetInt(localData, "star", 0);
        Global.wheelData.energy = JsonUtils.GetInt(localData, "tili", 0);
        islandData.ParseBuildings(localData);
        islandData.islandId = 1;
    }
    #endregion

    #region 拦截请求
    /// <summary>
    /// The callback runs before NextStep, so the handler sees the step that produced the response.
    /// </summary>
    public static void Respond(string url, WWWForm form, HTTPCallback callback) {
        if (guide == 0) {
            return;
        }

        url = FormatURL(url);
        string act = GetModAct(url);
        JsonData json = null;
        // Requires guide to be between 1 and the number of step entries.
        JsonData step = datas[guide - 1];
        bool isFinish = false;

        switch (url) {
            // 抽转盘
            case "zhuanpan/play/":
                json = new JsonData();
                json["ret"] = 0;
                json["data"] = step["d"];

                // Finds the wheel item whose id matches the step's rewardId. Money items finish
                // the step; steal and fire leave it open for a later attack or steal request; any
                // other type finishes it. If no item matches, the step stays open.
                int rewardId = JsonUtils.GetInt(step["d"], "rewardId", 0);
                for (int i = 0, max = Global.wheelData.items.Length; i < max; i++) {
                    var item = Global.wheelData.items[i];
                    if (item.id == rewardId) {
                        switch (item.type) {
                            case "money":
                                // The new total is current money plus the item value (for example,
                                // 100 + 50 = 150), written to both the response and the local
                                // state.
                                json["data"]["money"] = localData["money"] = Global.userData.money + item.value;
                                isFinish = true;
                                break;
                            case "steal":
                            case "fire":
                                isFinish = false;
                            break;
                            default:
                                isFinish = true;
                                break;
                        }
                        break;
                    }
                }

                // An optional tili in the step replaces energy in both the response and the local
                // state.
                if (step["d"].Keys.Contains("tili")) {
                    json["data"]["tili"] = localData["tili"] = (int) step["d"]["tili"];
                }

                if (step["d"].Keys.Contains("shield")) {
                    localData["shield"] = (int) step["d"]["shield"];
                }

                break;

            // 造建筑
            case "userplanet/buy/":
                json = new JsonData();
                JsonData planet = new JsonData();
                JsonData building = new JsonData();
                building.SetJsonType(JsonType.Array);

                // A missing field comes back as an empty string, which Convert.ToInt32 rejects
                // with a FormatException.
                int buildingId = Convert.ToInt32(GetFormField(form, "id"));
                int buildingLevel = Convert.ToInt32(GetFormField(form, "index"));
                for (int i = 0; i < islandData.buildings.Length; i++) {
                    JsonData b = new JsonData();
                    // The id is 1-based: id 3 sets slot index 2 to the requested level, and every
                    // other slot keeps its current level.
                    b["lv"] = buildingId == i + 1 ? buildingLevel : islandData.buildings[i];
                    b["st"] = islandData.buildingsStatus[i];

                    building.Add(b);
                }

                planet["cur_planet"] = islandData.islandId;
                // Each build adds one star to the current count.
                planet["star"] = localData["star"] = Global.userData.stars + 1;
                planet["building"] = localData["building"] = building;

                json["planet"] = planet;
                json["money"] = localData["money"] = Global.userData.money;
                json["ret"] = 0;

                // A step typed "build" ends here. Otherwise the state is saved so that a resumed
                // guide sees the updated buildings.
                if (JsonUtils.GetString(step, "t", string.Empty) == "build") {
                    isFinish = true;
                } else {
                     // 重新计算本地buildings，以便引导中断后继续也能重新计算对应的值
                    SaveToLocal();
                }
                break;

            // 我要复仇
            case "userweapon/attack/":
                // act is the mod_act key, for example "userweapon_attack", selecting the step's
                // scripted block. Its reward is added to money.
                json = step[act];
                json["money"] = localData["money"] = Global.userData.money + JsonUtils.ToLong(json["reward"]);
                isFinish = true;
                break;

            // 偷别人家
            case "userweapon/steal/":

                // The chosen card index (0 to 2) is swapped with slot 1, so the player always
                // receives the money scripted at position 1. For example, picking 0 swaps entries
                // 0 and 1, picking 2 swaps entries 1 and 2, and picking 1 leaves the order
                // unchanged.
                json = step[act];
                int index = Convert.ToInt32(GetFormField(form, "id"));
                JsonData stealInfo = json["data"]["stealInfo"];

                if (index != 1) {
                    JsonData c1 = stealInfo[0];
                    JsonData c2 = stealInfo[1];
                    JsonData c3 = stealInfo[2];

                    if (index == 0) {
                        stealInfo[0] = c2;
                        stealInfo[1] = c1;
                        stealInfo[2] = c3;
                    } else if (index == 2) {
                        stealInfo[0] = c1;
                        stealInfo[1] = c3;
                        stealInfo[2] = c2;
                    }
                }

                json["money"] = localData["money"] = Global.userData.money + JsonUtils.ToLong(stealInfo[index]["money"]);
                json["data"]["money"] = json["money"];
                isFinish = true;
                break;

            // 我的星球
            case "userplanet/get/":
                // Returns the step's scripted planet for this request.
                json = step[act];

                // 多人反击纯属强化gui体验，没意义
                if (multiRevenge) {
                    int puid = Convert.ToInt32(GetFormField(form, "puid"));
                    if (revengeIslands.ContainsKey(puid)) {
                        json = revengeIslands[puid];
                    } else {
                        json = new JsonData();
                        planet = new JsonData();
                        building = new JsonData();
                        building.SetJsonType(JsonType.Array);

                        int cur_planet = UnityEngine.Random.Range(1, 3);
                        int sum = (cur_planet - 1) * 25;
                        for (int i = 0; i < islandData.buildings.Length; i++) {
                            int bLevel = UnityEngine.Random.Range(1, 5);
                            sum += bLevel;
                            JsonData b = new JsonData();
                            b["lv"] = bLevel;
                            b["st"] = 0;

                            building.Add(b);
                        }

                        planet["cur_planet"] = cur_planet;
                        planet["star"] = Global.userData.stars + 1;
                        planet["building"] = building;

                        json["planet"] = planet;
                        json["ret"] = 0;

                        revengeIslands[puid] = json;
                    }
                }
                // Viewing a planet never completes a step.
                isFinish = false;
                break;

            // 连接
            case "guideNew/conn/":
                json = new JsonData();
                json["ret"] = 0;
                // Connecting adds fbReward to current money, and energy is taken from the step.
                json["money"] = localData["money"] = Global.userData.fbReward + Global.userData.money;
                json["tili"] = localData["tili"] = step["d"]["tili"];
                isFinish = true;
                break;

            // 免费体力
            case "guideLocal/freeEnergy/":
                json = new JsonData();
                json["ret"] = 0;
                json["data"] = step["d"];
                // Energy comes from the step, and the whole step block is returned as data.
                localData["tili"] = step["d"]["tili"];
                isFinish = true;
                break;

            // 非本地引导需请求
            default:
                isFinish = false;
                // For an unknown path, json stays null and the callback receives null.
                Debug.LogError("Invalid guide reqeust: " + url);
                break;
        }

        callback.Invoke(json);

        if (isFinish) {
            NextStep();
        }
    }

    // 是否引导中本地模拟请求
    // guideNew/process/这类直接向服务器请求
    public static bool IsGuideRequest(string url) {
        // A null urls means Initialize returned early or was never called.
        if (guide == 0 || urls == null) {
            return false;
        }

        url = FormatURL(url);
        // These three paths are handled locally only when the current step has a block under their
        // mod_act key; otherwise they go to the real server.
        if (url == "userweapon/attack/" || url == "userweapon/steal/" || url == "userplanet/get/") {
            string act = GetModAct(url);
            JsonData step = datas[guide - 1];
            return step.Keys.Contains(act);
        }

        return Array.IndexOf(urls, url) >= 0;
    }

    // 是否被引导中预设的人攻击
    public static bool IsAttacker(string nick) {
        if (guide == 0 || datas == null) {
            return false;
        }

        // Compares the nick with the name in the d block of step entry 8.
        return JsonUtils.GetString(JsonUtils.GetJson(datas[8], "d"), "name", string.Empty) == nick;
    }
    #endregion

    #region 引导过程控制
    // 下一步
    public static void NextStep() {
        if (datas == null) {
            return;
        }

        // 如果是引导完成，需要服务器发送用户数据
        CoroutineProxy.Start(Report(guide, 0, isFinalStep));
        if (!isFinalStep) {
            // The guide setter also writes the new value into localData, so SaveToLocal persists
            // the new step.
            guide++;
            SaveToLocal();
        }
    }

    // 登陆结束向服务器发送进度子步
    public static void ReprotForLogin(int subStep) {
        // Sub-step reports are sent only during the Welcome step.
        if (datas == null || guide != GuideStep.Welcome) {
            return;
        }

        CoroutineProxy.Start(Report(guide, subStep, isFinalStep));
    }

    // 上传引导进度，引导完成还需发送主星数据到服务器
    private static IEnumerator Report(int step, int subStep, bool isFinalStep) {
        WWWForm form = new WWWForm();

        form.AddField("step", guide);
        form.AddField("subStep", subStep);
        form.AddField("finish", 1);
        if (isFinalStep) {
            form.AddField("name", Global.userData.mNick);
            form.AddField("cur_pic", Global.userData.head);
            form.AddField("money", JsonUtils.GetString(localData, "money", string.Empty));
            form.AddField("tili", JsonUtils.GetString(localData, "tili", string.Empty));

            // Each built slot becomes "0_slot_level", joined by commas; for example, levels [2, 0,
            // 1] give "0_1_2,0_3_1".
            string buildData = string.Empty;
            for (int k = 0, max = islandData.buildings.Length; k < max; k++) {
                if (islandData.buildings[k] > 0) {
                    if (!string.IsNullOrEmpty(buildData)) {
                        buildData += ",";
                    }

                    buildData += "0_" + (k + 1) + "_" + islandData.buildings[k];
                }
            }

            form.AddField("build", buildData);

            // 重试期间屏蔽玩家操作
            EventCenter.Invoke("MaskActive", true);
            // The delay grows by a factor of 1.25 per failure (1, 1.25, 1.5625, ...) and is capped
            // at 30 seconds.
            float retryDelay = 1;       // 会不断增大，但不会超过30秒
            int retryTimes = 0;

            // Loops until the server returns ret 0, with no limit on attempts. A missing ret reads
            // as int.MinValue and counts as a failure.
            while (true) {
                HTTPOperation ho = HTTP.Submit("guideNew/process/", form);
                yield return CoroutineProxy.Start(ho);

                JsonData json = ho.GetJsonData();
                if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0) {   // 成功
                    GuideFinish();
                    break;
                }

                // 重试5次以上时网络异常提示
                retryTimes++;
                // From the sixth failure on, BadNetwork is called on every retry.
                if (retryTimes > 5) {
                    NetUtils.BadNetwork();
                }

                // 重试3次开始显示转圈
                if (retryTimes == 3) {
                    // The spinner is shown once, at the third failure; it is hidden afterwards
                    // only if it was shown.
                    EventCenter.Invoke("LoadingActive", true);
                }

                yield return new WaitForSeconds(retryDelay);
                retryDelay = Mathf.Min(retryDelay * 1.25f, 30);
            }

            if (retryTimes >= 3) {
                EventCenter.Invoke("LoadingActive", false);
            }

            EventCenter.Invoke("MaskActive", false);
        } else {
            // Progress for a non-final step is sent once, and the response is not checked.
            HTTPOperation ho = HTTP.Submit("guideNew/process/", form);
            yield return CoroutineProxy.Start(ho);
        }
    }

    private static void GuideFinish() {
        // guide is set to 0 first, so the setter does not write into localData before localData is
        // dropped.
        guide = 0;
        localData = null;
        PlayerPrefs.DeleteKey(prefsKey);
        EventCenter.Invoke("NewbieGuideFinish", null);
    }
    #endregion

    #region 引导数据
    // 去掉请求的基础地址
    private static string FormatURL(string url) {
        // Strips the base URL so that paths compare as relative strings.
        return url.Replace(Global.CgiBaseUrl, string.Empty);
    }

    // 解析action
    private static string GetModAct(string url) {
        // For example, "zhuanpan/play/" gives "zhuanpan_play"; a path with fewer than two parts is
        // returned unchanged.
        string[] us = url.Split('/');
        if (us.Length >= 2) {
            return us[0] + "_" + us[1];
        }
        return url;
    }

    // 从Form中读取字段
    private static string GetFormField(WWWForm form, string fieldName) {
        string v = string.Empty;
        // Splits the raw form body on '&' and '='. Values are not URL-decoded, the first matching
        // key wins, and a missing key or a key without '=' yields an empty string.
        string queryString = System.Text.Encoding.Default.GetString(form.data);
        string[] kvs = queryString.Split('&');
        foreach (string kv in kvs) {
            string[] keyValue = kv.Split('=');
            if (keyValue[0] == fieldName) {
                if (keyValue.Length > 1) {
                    v = keyValue[1];
                }
                break;
            }
        }

        return v;
    }
    #endregion


    #region 模拟server
    // 优先拿靠左的建筑防御
    public static void SelfBeAttacked() {
        // Runs only at the BeAttacked step.
        if (guide != GuideStep.BeAttacked) {
            return;
        }

        JsonData d = datas[guide - 1]["d"];
        int protect = 1;
        // Defends with the first of the first five slots that has a level above 0, as a 1-based
        // id; for example, levels [0, 0, 3, ...] give 3. If none is built, it uses 1.
        for (int i = 0; i < 5; i++) {
            if (Global.islandData.buildings[i] > 0) {
                protect = i + 1;
                break;
            }
        }

        JsonData json = new JsonData();
        json["result"] = "defense";
        json["id"] = protect;
        json["name"] = d["name"];

        // Uses up one shield, floored at 0.
        localData["shield"] = Mathf.Max(JsonUtils.GetInt(localData, "shield", 0) - 1, 0);
        WebScoketClient.OnSelfBeAttacked(json);

        NextStep();
    }

    // 缓存数据
    private static void SaveToLocal() {
        PlayerPrefs.SetString(prefsKey, localData.ToJson());
        PlayerPrefs.Save();
    }
    #endregion

    #region 属性
    /// <summary>
    /// Stored in Global.userData.guide. The setter mirrors positive values into localData so that
    /// they are saved with it.
    /// </summary>
    private static int guide {
        get {
            return Global.userData.guide;
        }

        set {
            Global.userData.guide = value;
            Debug.Log("Set Guide:" + value);
            if (guide > 0 && localData != null) {
                localData["guide"] = guide;
            }
        }
    }

    private static IslandData islandData {
        get {
            return Global.islandData;
        }
    }

    private static JsonData localData = null;
    private static Dictionary<int, JsonData> revengeIslands = new Dictionary<int, JsonData>();
    private static readonly bool multiRevenge = false;

    private static string prefsKey {
        get {
            // The key combines version and uid. When uid is not positive, a random number from 1
            // to 9998 is used instead.
            return "NewbieGuide.data" + version + "_" + (Global.userData.uid > 0 ? Global.userData.uid : UnityEngine.Random.Range(1, 9999));
        }
    }

    /// <summary>
    /// True when guide equals GuideStep.FreeEnergy.
    /// </summary>
    public static bool isFinalStep {
        get {
            return guide == GuideStep.FreeEnergy;
        }
    }
    #endregion
}
