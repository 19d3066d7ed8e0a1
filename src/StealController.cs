/*
 * Runs the steal sequence over three islands as a state machine driven by the status property. A
 * "Steal" event carrying three IslandData resets any previous state, moves the camera to the steal
 * view and builds the islands one at a time, using a shared busy flag. The player's selection
 * sends a server request; on success PlaySteal reveals the results, spreads out the other islands
 * and focuses the camera on the chosen one. A confirm panel then leads through OnConfirm or
 * OnShare to Back, which restores the camera and islands and returns to Inactive. Steal waits
 * until the UI loaded by Initialize is ready.
 */
using System.Collections;
using Holoville.HOTween;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class StealController : MonoBehaviour
{
    /// <summary>
    /// Awake and the loops below read exactly indices 0 to 2, so this array needs three assigned
    /// islands.
    /// </summary>
    [SerializeField]
    public Island[] islands = new Island[3];

    private CashKingPanel cashKingPanel;
    private StealSelect stealSelect;
    private StealUserPanel stealUserPanel;
    private StealIslandLoading islandLoading;
    private GameObject confettiEffect;
    private StealMoney[] stealMoneys;

    private StealData[] stealDatas;

    /// <summary>
    /// Filled from the "siteuid" field of the steal response and sent with a share; Deactivate
    /// clears it.
    /// </summary>
    private string targetPlatformUid;

    /// <summary>
    /// One operation per island slot; Deactivate unloads every non-null entry and clears it.
    /// </summary>
    private AssetBundleOperation[] assetBundleOperations = new AssetBundleOperation[3];

    private Vector3[] islandPositions = new Vector3[3];
    /// <summary>
    /// -1 means no island has been chosen yet; OnSelect sets it only while it is negative, so the
    /// first choice holds until Deactivate resets it.
    /// </summary>
    private int targetIslandIndex = -1;
    private Vector3[] islandDispersePositions = new Vector3[3];
    /// <summary>
    /// Duration in seconds shared by the disperse and return tweens.
    /// </summary>
    private float islandDisperseTime = 0.75f;

    /// <summary>
    /// Blocks overlapping steal requests; it is cleared when the response arrives and by
    /// Deactivate.
    /// </summary>
    private bool requesting;

    /// <summary>
    /// Shared lock between SetBusy and the CreatIsland coroutines, so that only one island
    /// decompresses or is built at a time.
    /// </summary>
    private bool busy;

    private bool isInitialized = false;

    /// <summary>
    /// Records each island's home position before any tween moves it. The disperse targets are
    /// offsets from home: island 0 moves 6 units along -x, island 1 moves 4 along -x and 4 along
    /// -z, and island 2 moves 6 along +x.
    /// </summary>
    private void Awake ()
    {
        Global.stealIslands = islands;
        stealDatas = new StealData[3];
        for (int i = 0; i < 3; i++) {
            islandPositions[i] = islands[i].transform.localPosition;
        }
        islandDispersePositions[0] = islandPositions[0] + new Vector3(-6, 0, 0);
        islandDispersePositions[1] = islandPositions[1] + new Vector3(-4, 0, -4);
        islandDispersePositions[2] = islandPositions[2] + new Vector3(6, 0, 0);
    }

    private void Start ()
    {
        for (int i = 0; i < 3; i++) {
            StartCoroutine(islands[i].Hide(false));
        }
        StartCoroutine(Initialize());
    }

    private void Update ()
    {
        for (int i = 0; i < 3; i++) {
            // The islands' hide effect is on whenever any steal phase is in progress.
            islands[i].hideEffectActive = !(status == StealStatus.Inactive);
        }
    }

    private void OnEnable ()
    {
        // Paired with the removal in OnDisable, so these handlers only run while the component is
        // enabled.
        EventCenter.AddListener("Steal", OnSteal);
        EventCenter.AddListener("StealCopyHead", OnCopyHead);
    }

    private void OnDisable ()
    {
        EventCenter.RemoveListener("Steal", OnSteal);
        EventCenter.RemoveListener("StealCopyHead", OnCopyHead);
    }

    private void LateUpdate ()
    {
        // When the camera is in stealing mode and island 0 is the target, island 0 turns to match
        // the camera's yaw each frame until the result is shown. Running in LateUpdate picks up
        // the rotation the camera has this frame.
        if (status != StealStatus.Inactive && Global.camera.stealing
            && status != StealStatus.Stole && targetIslandIndex == 0) {
            islands[0].transform.eulerAngles = new Vector3(0, Global.camera.transform.eulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Loads the UI prefabs one by one with a frame between each. isInitialized is set only at the
    /// very end, and Steal waits for it.
    /// </summary>
    private IEnumerator Initialize ()
    {
        if (isInitialized) {
            yield break;
        }
        yield return 0;
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/CashKingPanel");
        yield return request;
        GameObject prefab = request.asset as GameObject;
        GameObject go = Instantiate(prefab) as GameObject;
        cashKingPanel = go.GetComponent<CashKingPanel>();
        yield return 0;
        request = Resources.LoadAsync<GameObject>("Prefabs/UI/StealSelect");
        yield return request;
        prefab = request.asset as GameObject;
        go = Instantiate(prefab) as GameObject;
        go.name = "StealSelect";
        stealSelect = go.GetComponent<StealSelect>();
        yield return 0;
        request = Resources.LoadAsync<GameObject>("Prefabs/UI/StealUserPanel");
        yield return request;
        prefab = request.asset as GameObject;
        go = Instantiate(prefab) as GameObject;
        stealUserPanel = go.GetComponent<StealUserPanel>();
        for (int i = 0; i < 3; i++) {
            IslandButton ib = stealSelect.buttons[i];
            // Combining keeps any handlers already on OnClick and adds OnSelect to them.
            ib.OnClick = (UnityAction<int>)System.Delegate.Combine(ib.OnClick, new UnityAction<int>(OnSelect));
        }
        yield return 0;
        request = Resources.LoadAsync<GameObject>("Prefabs/UI/StealIslandLoading");
        yield return request;
        prefab = request.asset as GameObject;
        go = Instantiate(prefab) as GameObject;
        islandLoading = go.GetComponent<StealIslandLoading>();
        for (int i = 0; i < 3; i++) {
            islandLoading.loadings[i].gameObject.SetActive(false);
        }
        yield return 0;
        request = Resources.LoadAsync<GameObject>("Prefabs/Island/Confetti");
        yield return request;
        prefab = request.asset as GameObject;
        confettiEffect = Instantiate(prefab) as GameObject;
        confettiEffect.SetActive(false);
        // Parenting to the camera keeps the confetti in view wherever the camera moves.
        confettiEffect.transform.SetParent(Global.camera.transform, false);
        yield return 0;
        request = Resources.LoadAsync<GameObject>("Prefabs/Island/StealMoney");
        yield return request;
        prefab = request.asset as GameObject;
        stealMoneys = new StealMoney[3];
        // Creates one money display per island, parented under it, and yields a frame after each
        // one.
        for (int i = 0; i < 3; ++i) {
            go = Instantiate(prefab) as GameObject;
            go.transform.SetParent(islands[i].transform, false);
            stealMoneys[i] = go.GetComponent<StealMoney>();
       	    yield return 0;
        }

        yield return 0;
        isInitialized = true;
    }

    private void OnSteal (object args)
    {
        // A steal starts only from Inactive with the camera in Play; any other state is logged and
        // ignored.
        if (status != StealStatus.Inactive || Global.camera.status != CameraStatus.Play) {
            Debug.LogError(string.Format("Steal at error status. StealStatus:{0} CameraStatus:{1}",
                                            status, Global.camera.status));
            return;
        }

        StartCoroutine(Steal(args));
    }

    private void OnSelect (int index)
    {
        // Ignores clicks outside Ready, such as a second click after a selection is already being
        // processed.
        if (status != StealStatus.Ready) {
            return;
        }

        status = StealStatus.Stealing;

        if (targetIslandIndex < 0) {
            targetIslandIndex = index;
        }

        stealSelect.Hide();

        cashKingPanel.OnSelect();

        StartCoroutine(RequestSteal());
    }

    private void OnConfirm ()
    {
        if (status != StealStatus.Stole) {
            return;
        }

        status = StealStatus.Backing;

        StartCoroutine(Back());
    }

	private void OnShare()
    {
        if (status != StealStatus.Stole) {
            return;
        }

        // The shared amount comes from the chosen island's steal data.
        var parms = Utils.Hash("money", stealDatas[targetIslandIndex].money.ToString(),
                            "platformUid", targetPlatformUid);
        FacebookDelegate.Share("steal", FBCallBack, parms);
    }

    /// <summary>
    /// Once the share callback runs, the flow continues as if the player had confirmed.
    /// </summary>
    void FBCallBack ()
    {
        OnConfirm();
    }

    private void OnCopyHead (object args)
    {
        StartCoroutine(cashKingPanel.CopyHead(args as GameObject));
    }

    /// <summary>
    /// Waits one frame and then until Initialize is done, and accepts exactly three IslandData.
    /// Deactivate clears the previous round before the status becomes Prepare. Prepare and
    /// CreatIslands then run side by side, and CreatIslands waits for the Ready status that Prepare
    /// sets.
    /// </summary>
    private IEnumerator Steal (object args)
    {
        yield return 0;

        if (!isInitialized) {
            Debug.LogWarning("Steal initialize is too slow.");
        }
        while (!isInitialized) {
            yield return 0;
        }

        IslandData[] islandDatas = args as IslandData[];
        if (islandDatas == null || islandDatas.Length != 3) {
            yield break;
        }

        Deactivate();

        status = StealStatus.Prepare;

        StartCoroutine(Prepare());

        StartCoroutine(CreatIslands(islandDatas));

        cashKingPanel.OnSteal();
    }

	/// <summary>
	/// Holds the busy lock for 3.8 seconds, so island loading waits that long after a steal starts.
	/// </summary>
	private IEnumerator SetBusy()
	{
		busy = true;
        yield return new WaitForSeconds(3.8f);
        busy = false;	
	}

    /// <summary>
    /// Waits on the three island coroutines in order. The selection UI appears only once all
    /// islands are built and the camera has reached Ready.
    /// </summary>
    private IEnumerator CreatIslands (IslandData[] islandDatas)
    {
        StartCoroutine(SetBusy());
        Coroutine[] coroutines = new Coroutine[3];
        for (int i = 0; i < 3; i++) {
            coroutines[i] = StartCoroutine(CreatIsland(i, islandDatas[i]));
        }
        for (int i = 0; i < 3; i++) {
            yield return coroutines[i];
        }

        while (status != StealStatus.Ready) {
            yield return 0;
        }
        stealSelect.Show();
        cashKingPanel.OnStealSelectShow();
    }

    /// <summary>
    /// If the island content is not loaded, it starts its asset bundle and polls until the content
    /// is available. When decompression is needed, it waits for busy to clear, and unless
    /// DecompressBeforeReady is set it also waits for Ready; it then holds busy during the load.
    /// </summary>
    private IEnumerator CreatIsland (int index, IslandData islandData)
    {
        islands[index].data = islandData;
        int islandId = islandData.islandId;

        if (!Island.IsIslandLoaded(islandId)) {
            string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
            bool isNeedDecompress = Island.IsNeedDecompress(islandId);
            bool shouldShowLoading = Island.ShouldShowLoading(islandId);
            if (isNeedDecompress) {
                if (Island.DecompressBeforeReady) {
                    while (busy) {
                        yield return 0;
                    }
                } else {
                    while (busy || status != StealStatus.Ready) {
                        yield return 0;
                    }
                }
                busy = true;
            }
            assetBundleOperations[index] = AssetBundleManager.LoadAssetBundle(assetBundleName);
			Island.CacheAssetBundle(islandId);
			while (!Island.IsIslandLoaded(islandId)) {
                // The progress display and the retry happen only in Ready. On a finished operation
                // with an error, it waits 3 seconds, unloads the bundle and starts a new load,
                // then keeps polling.
                if (status == StealStatus.Ready) {
                    if (shouldShowLoading) {
                        islandLoading.loadings[index].gameObject.SetActive(true);
                        islandLoading.loadings[index].progress = assetBundleOperations[index].progress;
                    }
                    if (assetBundleOperations[index].isDone && !string.IsNullOrEmpty(assetBundleOperations[index].error)) {
                        yield return new WaitForSeconds(3);
                        AssetBundleManager.UnloadAssetBundle(assetBundleName, false);
                        assetBundleOperations[index] = AssetBundleManager.LoadAssetBundle(assetBundleName);
                    }
                }
                yield return 0;
            }
            islandLoading.loadings[index].gameObject.SetActive(false);

            if (isNeedDecompress) {
                busy = false;
            }
        }

        // Island building is serialized through busy. Show runs after busy is released, so the
        // next island can start building while this one animates in.
        while (busy) {
            yield return 0;
        }
        busy = true;
        yield return StartCoroutine(islands[index].CreatIsland());
        busy = false;
        yield return StartCoroutine(islands[index].Show(true));
     }

    private void IslandDisperse ()
    {
        for (int i = 0; i < 3; i++) {
            // The chosen island stays in place while the other two move to their disperse offsets.
            if (i == targetIslandIndex) {
                continue;
            }
            HOTween.To(islands[i].transform, islandDisperseTime,
                       new TweenParms().Prop("localPosition", islandDispersePositions[i]));
        }
    }

    private void IslandBack ()
    {
        for (int i = 0; i < 3; i++) {
            // Only the islands moved by IslandDisperse are tweened back to the positions recorded
            // in Awake.
            if (i == targetIslandIndex) {
                continue;
            }
            HOTween.To(islands[i].transform, islandDisperseTime,
                       new TweenParms().Prop("localPosition", islandPositions[i]));
        }
    }

    private IEnumerator Prepare ()
    {
        yield return StartCoroutine(Global.camera.Play(CameraStatus.Steal, 0));

        // Ready is set only after the camera reaches the steal view; island loading and the
        // selection UI wait on it.
        status = StealStatus.Ready;
    }

    /// <summary>
    /// Posts the chosen index. When ret is 0, it parses three StealData entries from
    /// data.stealInfo, stores siteuid, updates the cash king when king is true or isChanged is 1,
    /// and starts PlaySteal. Any other ret goes to FatalError and Back. With no JSON or no ret key,
    /// it waits for the cash king panel to close and then shows the selection again in Ready.
    /// Because targetIslandIndex keeps the first choice, a new selection resends the same index.
    /// </summary>
    private IEnumerator RequestSteal ()
    {
        if (requesting) {
            yield break;
        }
        requesting = true;

        WWWForm form = new WWWForm();
		form.AddField("id", targetIslandIndex);
		HTTPOperation operation = HTTP.Submit("userweapon/steal/", form);
		
        yield return StartCoroutine(operation);

        JsonData json = operation.GetJsonData();
        requesting = false;

        if (json != null && json.Keys.Contains("ret")) {

            // The int.MinValue default keeps a missing or unreadable ret from counting as success.
            int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
            if (ret == 0) {
                json = json["data"];
                for (int i = 0; i < 3; i ++) {
                    stealDatas[i] = new StealData();
                    stealDatas[i].Parse(json["stealInfo"][i]);
                }
                targetPlatformUid = JsonUtils.GetString(json, "siteuid");

                if (JsonUtils.GetBool(json, "king") || JsonUtils.GetInt(json, "isChanged") == 1) {
                    JsonData nextTarget = JsonUtils.GetJson(json, "nextTarget");
                    if (nextTarget != null) {
                        BasicInfo cashKing = default(BasicInfo);
                        cashKing.name = Utils.ConvertText(JsonUtils.GetString(nextTarget, "name"));
                        cashKing.cur_pic = JsonUtils.GetInt(nextTarget, "cur_pic");
                        cashKing.fbpic = JsonUtils.GetString(nextTarget, "fbpic");
                        cashKing.money = JsonUtils.GetLong(nextTarget, "money");
                        Global.wheelData.cashKing = cashKing;
                        EventCenter.Invoke("CashKingChange", cashKing);
                    }
                }

				StartCoroutine(PlaySteal());

                // PlaySteal pauses 0.5 s before doing anything, so the money is stored before the
                // animation starts.
                Global.userData.__money = JsonUtils.GetLong(json, "money");
			} else {
                NetUtils.BadNetwork();
				FatalError("Error Callback on Steal.");
			}
		} else {
            NetUtils.BadNetwork();
            while (cashKingPanel.gameObject.activeSelf) {
                yield return 0;
            }
			cashKingPanel.Show();
			cashKingPanel.OnStealSelectShow();
			status = StealStatus.Ready;
			stealSelect.Show();
		}
    }

    /// <summary>
    /// Plays the reveal in timed steps. The other two players' cards appear 0.2 s apart, their
    /// money animations follow 1 s later, also 0.2 s apart, and after another second the cards hide
    /// and the islands spread out. The camera then moves to the chosen island before its own result
    /// shows.
    /// </summary>
    private IEnumerator PlaySteal ()
    {
        yield return new WaitForSeconds(.5f);
        status = StealStatus.Stealing;

        stealUserPanel.gameObject.SetActive(true);
        for (int i = 0; i < 3; i++) {
            if (i != targetIslandIndex) {
                stealUserPanel.users[i].data = stealDatas[i];
            } else {
                stealUserPanel.selectedUser.data = stealDatas[i];
            }
            stealMoneys[i].SetMoney(stealDatas[i].money);
        }
        for (int i = 0; i < 3; i++) {
            if (i != targetIslandIndex) {
                stealUserPanel.users[i].Show();
                AudioPlayer.Play("AvatarShow.mp3");
                yield return new WaitForSeconds(.2f);
            }
        }
        yield return new WaitForSeconds(1);
        for (int i = 0; i < 3; i++) {
            if (i != targetIslandIndex) {
                StartCoroutine(stealMoneys[i].Play(false, false));
                yield return new WaitForSeconds(.2f);
            }
        }
        yield return new WaitForSeconds(1);
        for (int i = 0; i < 3; i++) {
            if (i != targetIslandIndex) {
                stealUserPanel.users[i].Hide();
            }
        }

        IslandDisperse();

        // The cashKing flag on the chosen island picks the positive trumpets plus confetti, or the
        // broken trumpets.
        if (stealDatas[targetIslandIndex].cashKing) {
            AudioPlayer.Play("StealTrumpetsPositive.mp3");
            StartCoroutine(SetConfettiActive(true));
        } else {
            AudioPlayer.Play("StealTrumpetsBroken.mp3");
        }

        EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));

        Global.camera.SetStealIndex(targetIslandIndex);
        yield return StartCoroutine(Global.camera.Play(CameraStatus.StealSelected, 0));

        // Runs after the camera reaches the chosen island.
        Global.userData.ResumeMoney();

        stealUserPanel.selectedUser.Show();
        StartCoroutine(stealMoneys[targetIslandIndex].Play(true, stealDatas[targetIslandIndex].cashKing));

        // From Stole onward, OnConfirm and OnShare are accepted, and LateUpdate stops turning
        // island 0.
        status = StealStatus.Stole;
        yield return new WaitForSeconds(1);

        string content;
        // The message key depends on cashKing; its {MONEY} and {NAME} placeholders are filled from
        // the chosen island's data.
        content = Language.GetText(stealDatas[targetIslandIndex].cashKing ? "Island.stealSucc" : "Island.stealFail");
        content = content.Replace("{MONEY}", Utils.FormatNum(stealDatas[targetIslandIndex].money));
        content = content.Replace("{NAME}", stealDatas[targetIslandIndex].name);

        ConfirmParms parms = new ConfirmParms();
        parms.content = content;
        // Sharing is offered only to non-guests whose guide value is 0 or less, and only while
        // sharing is enabled in Config.
        parms.showShare = !Global.isGuest && Global.userData.guide <= 0 && Config.shareEnabled;
        parms.OnConfirm = OnConfirm;
        parms.OnShare = OnShare;
        parms.iconIndex = 0;
        ConfirmPanel.Show(parms);
    }

    /// <summary>
    /// Hides the panels, waits 0.3 s and sends the islands home. It turns off the confetti after 2
    /// s, returns the camera to Play, and only then sets Inactive and resets everything through
    /// Deactivate.
    /// </summary>
    private IEnumerator Back ()
    {
        stealSelect.Hide();
        stealUserPanel.selectedUser.Hide();

        yield return new WaitForSeconds (.3f);

        IslandBack();

        StartCoroutine(SetConfettiActive(false, 2));

        yield return StartCoroutine(Global.camera.Play(CameraStatus.Play, 0));
        status = StealStatus.Inactive;

        Deactivate();
    }

    private IEnumerator SetConfettiActive (bool value, float delay = 0)
    {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        confettiEffect.SetActive(value);
    }

    /// <summary>
    /// Puts the controller back to its idle state; Steal also calls it first to clear the previous
    /// round. The null check on stealMoneys covers the case where Initialize has not yet created
    /// them.
    /// </summary>
    private void Deactivate ()
    {
        stealUserPanel.gameObject.SetActive(false);
        cashKingPanel.gameObject.SetActive(false);
        confettiEffect.SetActive(false);
        stealSelect.Hide();

        targetIslandIndex = -1;
        targetPlatformUid = string.Empty;

        requesting = false;

        for (int i = 0; i < 3; i++) {
            StartCoroutine(islands[i].Hide(false));
            islandLoading.loadings[i].gameObject.SetActive(false);

            islands[i].data = null;

            stealDatas[i] = null;

            if (stealMoneys != null) {
                stealMoneys[i].gameObject.SetActive(false);
            }

            if (assetBundleOperations[i] != null) {
                // Unloads the bundles loaded for this round, passing true, and clears the slot so
                // the same bundle is not unloaded twice.
                AssetBundleManager.UnloadAssetBundle(assetBundleOperations[i].assetBundleName, true);
                assetBundleOperations[i] = null;
            }
        }
    }

    private void FatalError (string message = "")
    {
        Debug.LogError(message);
        // Starts Back only if a return is not already under way, so Back never runs twice at once.
        if (status != StealStatus.Backing && status != StealStatus.Inactive) {
            StartCoroutine(Back());
        }
    }

    private StealStatus mStatus;
    /// <summary>
    /// The setter fires the "StealStatus" event only when the value changes, so assigning the same
    /// status twice stays silent.
    /// </summary>
    private StealStatus status
    {
        get { return mStatus; }
        set
        {
            if (value != mStatus) {
                mStatus = value;
                EventCenter.Invoke("StealStatus", mStatus);
            }
        }
    }
}
