/*
 * Runs the spin wheel: it loads the current island's decoration and texture from an asset bundle,
 * reacts to game events sent through EventCenter, and plays one spin round at a time. A round
 * begins in PlayWheel, which starts _HttpRequest and broadcasts "Play" to child objects in the
 * same frame. The request stores the reward index and reward-specific data in fields (attackData,
 * islandDatas, tmpEnergy), and _PrizeAni passes them to WheelEffect once RotateFinished runs.
 * wheelButton.status moves between 0 (idle), 2 (request answered) and 3 (prize playing) as the
 * round goes on. The cash king panel is refreshed by broadcasting "updateData" with a Hashtable,
 * either directly or inside a slide-out and slide-in tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Wheel : MonoBehaviour
{
    /// <summary>
    /// Set only by Initialize and cleared on logout; Initialize loads nothing while it is non-null.
    /// </summary>
    private static Wheel mInstance;
    /// <summary>
    /// 1-based slot index from the server, so items are read at rewardIndex - 1; -1 marks a failed
    /// request, and RotateFinished treats any value of 0 or less as no prize.
    /// </summary>
    private int rewardIndex = -1;
    public WheelRotate wheelRotate;
    public WheelEffect wheelEffect;
    public WheelButton wheelButton;
    //Drawing
    public Transform wheelBody;
    public Transform staticDecoration;
    public Transform cashKingPanel;
    public Transform rotate;
    private GameObject decoration;

    /// <summary>
    /// Response from the last "fire" result, kept so that _PrizeAni can hand it to the effect after
    /// the spin stops.
    /// </summary>
    JsonData attackData;
    /// <summary>
    /// Three reusable entries, filled from "stealTarget" on a "steal" result and passed to the
    /// effect afterwards.
    /// </summary>
    IslandData[] islandDatas;
    /// <summary>
    /// "tili" value from a "tili" result, held until the prize animation instead of being applied
    /// when the request returns.
    /// </summary>
    int tmpEnergy;

    /// <summary>
    /// Set by the CashKingChange event; the animated update waits until the camera next reports
    /// Play.
    /// </summary>
    bool needUpdateCashKing = false;
    /// <summary>
    /// Flipped after each failed spin, so NetUtils.BadNetwork runs only on every second failure:
    /// the first failure finds false and flips it to true, the second finds true and calls it.
    /// </summary>
    bool isShowNoInternet = false;
    void Awake()
    {
        // Three entries, the same bound the "steal" parsing loop in _HttpRequest uses.
        islandDatas = new IslandData[3];
        for(int i = 0; i < 3; i++)
        {
            islandDatas[i] = new IslandData();
        }
    }

    void Start()
    {
        // Applies the current island's wheel assets once at startup.
        StartCoroutine(ChangeWheel());
    }
    void OnEnable()
    {
        EventCenter.AddListener("GameStart", OnGameStart);
        EventCenter.AddListener("CameraStatus", OnCameraChange);
        EventCenter.AddListener("NewIsland", OnNewIsland);
        EventCenter.AddListener("NewIslandEnergy", OnNewIslandEnergy);
        EventCenter.AddListener("CashKingChange", OnCashKingChange);
        EventCenter.AddListener("UpdateCashKing", UpdateCashKingHandler);
        EventCenter.AddListener("HideWheel", OnWheelVisible);
        EventCenter.AddListener("Logout", OnLogout);
    }
    void OnDisable()
    {
        EventCenter.RemoveListener("GameStart", OnGameStart);
        EventCenter.RemoveListener("NewIsland", OnNewIsland);
        EventCenter.RemoveListener("NewIslandEnergy", OnNewIslandEnergy);
        EventCenter.RemoveListener("CameraStatus", OnCameraChange);
        EventCenter.RemoveListener("CashKingChange", OnCashKingChange);
        EventCenter.RemoveListener("UpdateCashKing", UpdateCashKingHandler);
        EventCenter.RemoveListener("HideWheel", OnWheelVisible);
        EventCenter.RemoveListener("Logout", OnLogout);
    }
    void OnLogout(object args)
    {
        // Clearing the static lets the next Initialize build a new wheel.
        mInstance = null;
    }
    void OnCashKingChange(object args)
    {
        needUpdateCashKing = true;
    }
    void OnCameraChange(object s)
    {
        // Play runs a deferred cash king update once and clears the flag so it does not repeat;
        // NewIsland hides the wheel body, which OnNewIslandEnergy shows again.
        CameraStatus status = (CameraStatus)s;
        switch(status)
        {
            case CameraStatus.Play:
                if(needUpdateCashKing)
                {
                    needUpdateCashKing = false;
                    StartCoroutine(UpdateCashKingWithAni());
                }
                break;
            case CameraStatus.NewIsland:
                wheelBody.gameObject.SetActive(false);
                break;
        }
    }
    void UpdateCashKingHandler(object o)
    {
        StartCoroutine(UpdateCashKingWithAni());
    }
    void OnNewIslandEnergy(object args)
    {
        // Shows the wheel again and plays a "tili" effect: "next_reward" supplies the shown "tili"
        // and money amounts, and the top-level fields supply the totals, with money falling back
        // to the user's current money.
        wheelBody.gameObject.SetActive(true);
        JsonData retD = (JsonData)args;
        JsonData Reward = JsonUtils.GetJson(retD,"next_reward");
        Hashtable data = new Hashtable();
        data["stype"] = "tili";
        data["newIslandEnergy"] = true;
        data["value"] = JsonUtils.GetInt(Reward, "tili", 0);
        data["MoneyValue"] = JsonUtils.GetLong(Reward, "money", 0);
        data["tmpEnergy"] = JsonUtils.GetInt(retD, "tili", 0);
        data["tmpMoney"] = JsonUtils.GetLong(retD, "moeny", Global.userData.money);
        data["showRate"] = JsonUtils.GetBool(retD, "ismark");
        wheelEffect.PlayEffect(data);
        // 3 is the same status RotateFinished sets while a prize animation plays.
        wheelButton.status = 3;
    }

    IEnumerator ChangeWheel(bool isNewIsland = false)
    {
        // Loads "Decoration" and then "Texture" from the island's wheel bundle, awaiting each
        // request in turn.
        int islandId = Global.islandData.islandId;
        string assetBundleName = AssetBundleManager.islandAssets[islandId].wheelAssetBundle;
        AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName);
        AssetBundleRequest request = bundle.LoadAssetAsync("Decoration");
        yield return request;
        GameObject prefab = request.asset as GameObject;
        // The old decoration is destroyed first, so only one "Decoration" child is under
        // wheelBody.
        if(decoration != null)
        {
            Destroy(decoration);
        }
        decoration = Instantiate(prefab) as GameObject;
        decoration.name = "Decoration";
        // Passing false keeps the prefab's local transform relative to wheelBody.
        decoration.transform.SetParent(wheelBody, false);

        request = bundle.LoadAssetAsync("Texture");
        yield return request;
        // Runs after the decoration exists, so SetWheelTexture covers the new decoration too.
        SetWheelTexture(request.asset as Texture);

        // Turns the wheel to the slot that WheelData.Parse recorded as changed.
        wheelRotate.transform.localEulerAngles = new Vector3(0, 0, wheelRotate.GetAngle(Global.wheelData.changedItemIndex));
        wheelButton.status = 0;
        UpdateCashKing();
    }
    void SetWheelTexture(Texture texture)
    {
        // The same texture is put on the material of each of the three fixed renderers and, when
        // present, the decoration.
        Material material = Utils.GetSharedMaterial(staticDecoration.GetComponent<MeshRenderer>());
        material.mainTexture = texture;
        material = Utils.GetSharedMaterial(cashKingPanel.GetComponent<MeshRenderer>());
        material.mainTexture = texture;
        material = Utils.GetSharedMaterial(rotate.GetComponent<MeshRenderer>());
        material.mainTexture = texture;
        if(decoration != null)
        {
            material = Utils.GetSharedMaterial(decoration.GetComponent<MeshRenderer>());
            material.mainTexture = texture;
        }
    }

    void OnWheelVisible(object args)
    {
        // Null or false hides; only the x coordinate changes in either branch.
        bool show = (args != null) && (bool)args;
        if(show)
        {
            Vector3 position = wheelBody.localPosition;
            position.x = -0.103f;
            // Showing slides x back to -0.103 over 0.6 s, while hiding below jumps straight to
            // -6.7 with no tween.
            HOTween.To(wheelBody, 0.6f, new TweenParms().Prop("localPosition", position)
            );
        }
        else
        {
            Vector3 position = wheelBody.localPosition;
            position.x = -6.7f;
            wheelBody.localPosition = position;
        }
    }
    void OnNewIsland(object arg)
    {
        StartCoroutine(ChangeWheel(true));
    }
    void OnGameStart(object arg)
    {
        // Puts the button back to idle at the start of a game.
        wheelButton.status = 0;
        UpdateCashKing();
        wheelEffect.SetValueText();
    }

    public void UpdateCashKing(object obj = null)
    {
        Hashtable data = new Hashtable();
        data["name"] = Global.wheelData.cashKing.name;
        // Money goes through Utils.FormatNum before display.
        data["money"] = Utils.FormatNum(Global.wheelData.cashKing.money);
        // A non-zero cur_pic picks a built-in head, e.g. 3 gives "head/3"; 0 falls back to fbpic.
        if(Global.wheelData.cashKing.cur_pic != 0)
        {
            data["head"] = "head/" + Global.wheelData.cashKing.cur_pic;
        }
        else
        {
            data["head"] = Global.wheelData.cashKing.fbpic;
        }
        // Reaches this object and all children; DontRequireReceiver keeps it from failing when no
        // child has updateData.
        BroadcastMessage("updateData", data, SendMessageOptions.DontRequireReceiver);
    }
    IEnumerator UpdateCashKingWithAni()
    {
        // After 1 s the canvas CashKing slides down 145 units over 0.6 s, the data is swapped
        // while it is lowered, and it slides back over 0.8 s before sound and effect play.
        yield return new WaitForSeconds(1f);
        Transform crownTCanvas = this.transform.FindChild("WheelBody/Canvas/Container/CashKing");

        Vector3 position = crownTCanvas.localPosition;
        position.y -= 145f;
        HOTween.To(crownTCanvas, 0.6f, new TweenParms().Prop("localPosition", position).Ease(EaseType.EaseInOutCubic)
        .OnComplete((TweenEvent p_callbackData) =>
            {
                UpdateCashKing();
                // The lambda captures the lowered position, so adding 145 brings it back to the
                // starting y.
                position.y += 145f;
                HOTween.To(crownTCanvas, 0.8f, new TweenParms().Prop("localPosition", position).Ease(EaseType.EaseOutQuart).OnComplete ((TweenEvent callbackData) =>
                {
                    AudioPlayer.Play("CashKingBarChange.mp3");
                    StartCoroutine(PlayUpdateCashKingAniEffect());
                })
                );
            })
        );

        //底下C字样
        Transform crownT = cashKingPanel;
        // The panel below moves down 0.14 and back with the same timings as the canvas, in
        // parallel.
        Vector3 crownPosition = crownT.localPosition;
        crownPosition.y -= 0.14f;
        HOTween.To(crownT, 0.6f, new TweenParms().Prop("localPosition", crownPosition)
        .Ease(EaseType.EaseInOutCubic)
        .OnComplete((TweenEvent p_callbackData) =>
                    {
                crownPosition.y += 0.14f;
                HOTween.To(crownT, 0.8f, new TweenParms().Prop("localPosition", crownPosition).Ease(EaseType.EaseOutQuart)
                );
            })
        );
    }

    IEnumerator PlayUpdateCashKingAniEffect()
    {
        // Shows the cash king effect for 2 s, then hides it again.
        GameObject cashKingEffect = this.transform.FindChild("Effect/CashKing").gameObject;
        cashKingEffect.SetActive(true);
        yield return new WaitForSeconds(2f);
        cashKingEffect.SetActive(false);
    }

    public void PlayWheel()
    {
        // With no energy nothing is sent; the text effect plays only when guide is 0.
        if(Global.wheelData.energy > 0)
        {
            // The request and the "Play" broadcast start in the same frame, so the spin runs while
            // the server answers.
            StartCoroutine(_HttpRequest());
            BroadcastMessage("Play");

            NewbieGuide.InvokeEvent(GuideEvent.WheelRotateFinished, false);
        }
        else if(Global.userData.guide == 0)
        {
            BroadcastMessage("EnergyNotEnoughtTextEffect");
        }
    }

    void RotateFinished()
    {
        // A failed request (-1) sends the button straight back to idle with no prize animation.
        if(rewardIndex > 0)
        {
            wheelButton.status = 3;
            NewbieGuide.InvokeEvent(GuideEvent.WheelRotateFinished, true);
            _PrizeAni();
        }
        else
        {
            wheelButton.status = 0;
        }
    }

    void _PrizeAni()
    {
        Hashtable data = new Hashtable();

        // Reads the slot at rewardIndex - 1, e.g. rewardIndex 2 reads items[1].
        string type = Global.wheelData.items[rewardIndex - 1].type;
        long value = Global.wheelData.items[rewardIndex - 1].value;
        int typeId = Global.wheelData.items[rewardIndex - 1].id;

        data["rewardIndex"] = rewardIndex;
        data["stype"] = type;
        data["value"] = value;
        data["typeId"] = typeId;
        // Adds the data _HttpRequest collected for that reward type; other types get only the
        // common fields.
        switch(type)
        {
            case "steal":
                data["islandDatas"] = islandDatas;
                break;
            case "fire":
                data["attackData"] = attackData;
                break;
            case "tili":
                data["tmpEnergy"] = tmpEnergy;
                break;
        }
        wheelEffect.PlayEffect(data);
    }
    void PrizeAniFinished(string stype)
    {
        // Ends the round: runs the energy check and returns the button to idle.
        ShortCutManager.CheckEnergy();
        wheelButton.status = 0;
    }

    IEnumerator _HttpRequest()
    {
        WWWForm form = new WWWForm();
        // The int overload excludes the upper bound, so this gives 1 to 5, one for each of the
        // five names below.
        int rand = Random.Range(1, 6);
        rand = HardCode.WheelRand(rand);
        string[] fields=new string[] { "steal", "tili", "shield", "fire", "money" };
        // A positive result sends the name at rand - 1, e.g. 3 sends "shield"; 0 or less sends no
        // "must" field.
        if(rand > 0)
        {
            form.AddField("must", fields[rand - 1]);
        }
        HTTPOperation httpOperation = HTTP.Submit("zhuanpan/play/", form);
        yield return StartCoroutine(httpOperation);
        Hashtable httpRewareResult = new Hashtable();

        JsonData ret = httpOperation.GetJsonData();
        // A missing "ret" reads as int.MinValue and is handled as a failure.
        if(JsonUtils.GetInt(ret, "ret", int.MinValue) == 0)
        {
            Pet.Add1Tili();//增加体力
            OnlineData.needTili--;
            JsonData retD = JsonUtils.GetJson(ret, "data");
            Global.wheelData.nextEnergyTime = JsonUtils.GetInt(retD, "time", Global.wheelData.nextEnergyTime);

            rewardIndex = JsonUtils.GetInt(retD, "rewardId", 0);
            string stype = Global.wheelData.items[rewardIndex - 1].type;
            int tili = JsonUtils.GetInt(retD, "tili", 0);
            switch(stype)
            {
                case "fire":
                    attackData = retD;
                    httpRewareResult["special"] = true;
                    break;
                case "steal":
                    for(int i = 0; i < 3; i++)
                    {
                        islandDatas[i].Parse(retD["stealTarget"][i]);
                    }
                    httpRewareResult["special"] = true;
                    break;
                case "money":
                case "starMutiple":
                    // Both money types take the user's money from the response, with 0 when the
                    // key is missing.
                    Global.userData.__money = JsonUtils.GetLong(retD, "money", 0);
                    break;
                case "shield":
                    httpRewareResult["special"] = true;
                    // Energy is overwritten with the returned "tili" only when the response has a
                    // "fullShield" key.
                    if(retD.Keys.Contains("fullShield"))//防护罩补充
                    {
                        Global.wheelData.energy = JsonUtils.GetInt(retD, "tili", Global.wheelData.energy);
                    }
                    break;
                case "tili":
                    httpRewareResult["special"] = true;
                    tmpEnergy = tili;//真实的值 等转动结束 加上
                    break;
            }

            // AddEnergy is sent for every type except "tili", which waits for the prize animation,
            // and a shield result with fullShield equal to 1, whose energy was set above.
            if(stype != "tili")
            {
                if(stype != "shield" || JsonUtils.GetInt(retD, "fullShield", int.MinValue) != 1)
                {
                    EventCenter.Invoke("AddEnergy", Utils.Hash("energy", tili));
                }
            }

            if(tili == 0)//赚到了越0体力 开始倒计时 
            {
                EventCenter.Invoke("NoEnergy", null);
                EventCenter.Invoke("UpdateNoticeNum", null);
            }

            // With tili 0 both blocks run, so "UpdateNoticeNum" is invoked twice.
            if(tili <= 5)
            {
                UIFriends.isNoTiliTrigger = true;
                EventCenter.Invoke("UpdateNoticeNum", null);
            }
        }
        else
        {
            rewardIndex = -1;
        }
        httpRewareResult["rewardIndex"] = rewardIndex;
        // Skipped while the button status is 0, which leaves the button idle.
        if(WheelButton.mStatus != 0)
        {
            BroadcastMessage("HttpRequest", httpRewareResult);
            wheelButton.status = 2;//请求后状态 
        }


        // On failure, after 0.6 s energy is restored: the response's "tili" when it is non-zero,
        // otherwise current energy + 1 (e.g. 4 becomes 5) together with WheelEffect.AddOne.
        if(rewardIndex == -1)
        {
            yield return new WaitForSeconds(0.6f);
            int tili = JsonUtils.GetInt(ret, "tili", 0);
            if(tili != 0)
            {
                EventCenter.Invoke("AddEnergy", Utils.Hash("energy", tili));
            }
            else
            {
                EventCenter.Invoke("AddEnergy", Utils.Hash("energy", Global.wheelData.energy + 1));
                wheelEffect.AddOne();
            }

            if(isShowNoInternet)
            {
                NetUtils.BadNetwork();
            }
            isShowNoInternet = !isShowNoInternet;
        }
    }

    public static IEnumerator Initialize()
    {
        // Loads the prefab from Resources asynchronously and keeps its Wheel component; callers
        // run this as a coroutine and wait for it.
        if(mInstance == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Wheel/Wheel");
            yield return request;
            GameObject go = GameObject.Instantiate(request.asset as GameObject);
            go.name = "Wheel";
            mInstance = go.GetComponent<Wheel>();
        }
    }
}
