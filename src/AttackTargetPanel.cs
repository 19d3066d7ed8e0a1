/*
 * Drives the attack-target popup, a three-tab list of players to raid: tab 0 holds the random
 * target followed by wanted and revenge entries, tab 1 holds friends, and tab 2 holds bad guys
 * from BadGuysModel. Show passes the server JSON to SetData, which fills the datas arrays. Each
 * tab change runs the ChangeTab coroutine, which hides the panel, picks the view for the tab and
 * calls UpdateView to point the VirtualList at datas[tab]. The list then pulls pooled rows through
 * RequestItem and ReleaseItem. An "AttackSwitchTarget" event runs SwitchTarget, which changes the
 * header and asks for that player's island to be shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackTargetPanel : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so that the static hasWanted and DeleteData can reach the live panel; the last
	/// panel to wake wins.
	/// </summary>
	private static AttackTargetPanel mInstance;

	public Popup popup;
	public TabGroup tabGroup;
	public VirtualList virtualList;
	public ScrollRect scrollRect;
	public GameObject connectFBPanel;
	public GameObject loading;
    public GameObject noBadGuys;
	public InviteListItem inviteItem;
	public Button closeButton;
    public GameObject tips;
	public Text targetNick;
    public Text targetLevel;
    [HideInInspector] public CanvasGroup canvasGroup;
	
	public AttackTargetData currentTargetUser;
    private AttackTargetData previousTargetUser;
	/// <summary>
	/// Indexed by tab: datas[0] revenge tab, datas[1] friends, datas[2] bad guys.
	/// </summary>
	private AttackTargetData[][] datas = new AttackTargetData[3][];
	private ObjectPool itemPool;
    private IslandData randomIslandData;

	private Coroutine switchCoroutine;
	private Coroutine tabCoroutine;
	private bool mVisible;
	/// <summary>
	/// Tab index whose data the list currently shows, or -1 when nothing is bound; UpdateView skips
	/// rebinding while it matches the selected tab.
	/// </summary>
	private int listViewIndex = -1;
    private AttackTargetData[] currentData;

    /// <summary>
    /// True when datas[0][1] is a Wanted entry, because SetData always puts the random target at
    /// index 0 and all wanted entries right after it.
    /// </summary>
    public static bool hasWanted
    {
        get
        {
            if (mInstance == null || mInstance.datas == null)
            {
                return false;
            }

            if (mInstance.datas[0].Length <= 1)
            {
                return false;
            }

            if (mInstance.datas[0][1].type != AttackTargetType.Wanted)
            {
                return false;
            }

            return true;
        }
    }

    // Delete target from revenge
    public static void DeleteData(AttackTargetData data, GameObject go)
    {
        mInstance.DeleteData(data);
    }

    /// <summary>
    /// Removes the first entry whose uid matches by copying the rest into a shorter array, e.g.
    /// [random, A, B, C] with B at index 2 gives i=0→0, 1→1, 2→3, so [random, A, C]; the list is
    /// resized only when the revenge tab is showing.
    /// </summary>
    private void DeleteData(AttackTargetData data)
    {
        Debug.Log(datas[0][1].nick);
        int length = datas[0].Length;
        bool hasFound = false;
        int index = 0;
        foreach (AttackTargetData _data in datas[0])
        {
            if (_data.uid == data.uid)
            {
                hasFound = true;
                break;
            }
            index++;
        }

        // An unknown uid leaves the data untouched.
        if (!hasFound)
        {
            return;
        }

        AttackTargetData[] newDatas = new AttackTargetData[datas[0].Length - 1];
        for (int i = 0; i < newDatas.Length; i++)
        {
            newDatas[i] = datas[0][i < index ? i : i + 1];
        }

        datas[0] = newDatas;
        if (tabGroup.selectedIndex == 0)
        {
            currentData = newDatas;
            virtualList.itemCount = newDatas.Length;
        }
    }

	void Awake()
	{
		mInstance = this;

		// Started through CoroutineProxy rather than StartCoroutine on this component.
		CoroutineProxy.Start(InitItemPool());

        // The shared news strings are loaded once, by the first panel to wake.
        if (AttackTargetListItem.newsTexts == null)
        {
            AttackTargetListItem.newsTexts = Language.GetArray("AttackTarget.jokeNews");
            AttackTargetListItem.attackNews = Language.GetText("AttackTarget.attackNews");
            AttackTargetListItem.stealNews = Language.GetText("AttackTarget.stealNews");
        }

		virtualList.requestItem = new ReqeustItem(RequestItem);
		virtualList.releaseItem = new ReleaseItem(ReleaseItem);
		popup.independent = true;
        popup.panelAutoActive = true;
        inviteItem.gameObject.SetActive(false);
		inviteItem.onInvite = OnInvite;
		scrollRect.gameObject.SetActive(false);
		connectFBPanel.SetActive(false);
        canvasGroup = GetComponent<CanvasGroup>();
		closeButton.onClick.AddListener(OnClose);
		tabGroup.onChanged += OnTabChange;
		// Only one of the friends tab and the bad-guys tab is shown, depending on
		// Config.friendEnabled; OnFriendActive keeps the same rule.
		tabGroup.buttons[1].gameObject.SetActive(Config.friendEnabled);
        tabGroup.buttons[2].gameObject.SetActive(!Config.friendEnabled);
        EventCenter.AddListener("AttackSwitchTarget", OnSwitchTarget);
        EventCenter.AddListener("AttackFriendActive", OnFriendActive);
        EventCenter.AddListener("AttackRevengeActive", OnRevengeActive);
        EventCenter.Invoke("AttackFriendActive", true);
        NewbieGuide.SetClickTarget("RevengeTab", tabGroup.buttons[0].transform);
        NewbieGuide.SetClickTarget("AttackFriendsTab", tabGroup.buttons[1].transform);
	}

	/// <summary>
	/// Waits one frame, then loads the row prefab asynchronously; itemPool stays null until the
	/// load finishes, and then holds 40 rows.
	/// </summary>
	System.Collections.IEnumerator InitItemPool()
	{
		yield return null;
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackTargetListItem");
		yield return request;
		itemPool = new ObjectPool(request.asset as GameObject, 40, false, 10);
	}

	/// <summary>
	/// Called by the VirtualList for each visible index. On the friends tab, when invites are
	/// allowed, the last index is the extra invite row that UpdateView counted, so it returns the
	/// shared inviteItem instead of a pooled row.
	/// </summary>
	Transform RequestItem(int index)
    {
        if (tabGroup.selectedIndex == 1 && index == virtualList.itemCount - 1 && UIFriends.canInviteFriends)
        {
            inviteItem.gameObject.SetActive(true);
            return inviteItem.transform;
        }

		if (currentData != null && tabGroup.selectedIndex >= 0)
        {
			GameObject go = itemPool.Retrive();
			AttackTargetListItem item = go.GetComponent<AttackTargetListItem>();
            item.data = currentData[index];
            go.name = index.ToString();
			return go.transform;
		}

		return null;
	}

	/// <summary>
	/// The invite row is not pooled: it is hidden and reparented under the panel so that it can be
	/// reused; every other row goes back to itemPool.
	/// </summary>
	void ReleaseItem(Transform item, int index)
	{
		if (item == inviteItem.transform)
		{
			item.gameObject.SetActive(false);
			item.SetParent(transform);
		}
		else
		{	
			itemPool.Recycle(item.gameObject);
		}
    }

	/// <summary>
	/// Ignored while already visible. After the delay, the tab is cleared before the popup opens,
	/// so no list shows until a tab is picked.
	/// </summary>
	public System.Collections.IEnumerator Show(LitJson.JsonData json, float delay)
	{
		if (mVisible)
		{
			yield break;
		}

		mVisible = true;
		yield return new WaitForSeconds(delay);
		Select(-1);
		StartCoroutine(popup.Show(false));

		if (json != null)
		{
            SetData(json);
		}
	}

	/// <summary>
	/// Stops any pending target switch, deselects the tab, waits for the popup to close, then
	/// clears the list before running the callback and announcing "CloseWindow".
	/// </summary>
	public System.Collections.IEnumerator Hide(UnityEngine.Events.UnityAction action = null)
	{
		if (!mVisible)
		{
			yield break;
		}

		mVisible = false;

		if (switchCoroutine != null)
		{
			StopCoroutine(switchCoroutine);
			switchCoroutine = null;
		}

        Select(-1);
        yield return StartCoroutine(popup.Hide(false));
		ClearList();

		if (action != null)
		{
			action();
		}

		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);
	}

	public void Select(int tabIndex)
	{
		tabGroup.selectedIndex = tabIndex;
	}

	/// <summary>
	/// Only one of these runs at a time, because OnTabChange stops the previous one. The panel is
	/// always hidden first and then re-shown only when a tab is selected; -1 just unbinds the list.
	/// </summary>
	System.Collections.IEnumerator ChangeTab()
	{
        NewbieGuide.InvokeEvent(GuideEvent.AttackTabChanging, true);
        BackInfo info = new BackInfo(name);
		info.isCleanList = true;
		EventCenter.Invoke("CloseWindow", info);
		yield return StartCoroutine(popup.HidePanel());
		
		if (tabGroup.selectedIndex >= 0)
		{
            scrollRect.gameObject.SetActive(false);
            connectFBPanel.SetActive(false);
            noBadGuys.SetActive(false);
            loading.SetActive(false);

            // The window-change info carries OnClose, so closing it from outside deselects the
            // tab.
            info.close = OnClose;
            EventCenter.Invoke("WindowChange", info);
			Coroutine coroutine = StartCoroutine(popup.ShowPanel());

            // A guest on the friends tab sees the connect panel and no list.
            if (Global.isGuest && tabGroup.selectedIndex == 1)
            {
                connectFBPanel.SetActive(true);
                yield return coroutine;
            }
            else if (tabGroup.selectedIndex == 2)
            {
                if (BadGuysModel.Instance.needRefresh)
                {
                    StartCoroutine(BadGuysModel.Instance.ReqeustData());
                }

                // Waits here for a request that is already running, whether it started just now or
                // elsewhere; datas[2] then takes the model's latest list.
                if (BadGuysModel.Instance.requesting)
                {
                    loading.SetActive(true);
                    while (BadGuysModel.Instance.requesting)
                    {
                        yield return null;
                    }
                    loading.SetActive(false);
                }
                datas[2] = BadGuysModel.Instance.datas;
                
                // An empty or failed result shows the no-data view.
                if (BadGuysModel.Instance.datas == null || BadGuysModel.Instance.datas.Length == 0)
                {
                    noBadGuys.SetActive(true);
                    yield return coroutine;
                }
                else
                {
                    yield return coroutine;
                    UpdateView();
                    scrollRect.gameObject.SetActive(true);
                }

            }
            else
            {
                // The list is filled only after the panel has finished showing.
                yield return coroutine;
                UpdateView();
                scrollRect.gameObject.SetActive(true);
            }
        }
		else
		{
			listViewIndex = -1;
		}

		// Cleared here so that OnTabChange knows no tab change is running.
		tabCoroutine = null;
        NewbieGuide.InvokeEvent(GuideEvent.AttackTabChanging, false);
    }

	/// <summary>
	/// Rebinds only when the selected tab differs from the bound one. For example, 7 friends with
	/// invites allowed gives itemCount 8, and index 7 becomes the invite row. Lists over 40 items
	/// also turn on deactiveRelease.
	/// </summary>
	void UpdateView()
	{
		if (tabGroup.selectedIndex >= 0 && listViewIndex != tabGroup.selectedIndex)
		{
			listViewIndex = tabGroup.selectedIndex;
			currentData = datas[tabGroup.selectedIndex];
            virtualList.itemCount = currentData.Length + ((tabGroup.selectedIndex == 1 && UIFriends.canInviteFriends) ? 1 : 0);
            virtualList.deactiveRelease = virtualList.itemCount > 40;
		}
    }

    /// <summary>
    /// Builds datas[0] as [random target, wanted..., revenge...], e.g. 2 wanted and 3 revenge
    /// entries give an array of 6, with wanted at 1–2 and revenge at 3–5. The random target's
    /// island is cached in randomIslandData for SwitchTarget.
    /// </summary>
    void SetData(LitJson.JsonData json)
	{
        AttackTargetData firstData = new AttackTargetData();
        firstData.ParseFromWheel(json);
        firstData.type = AttackTargetType.Random;
        SetTargetUser(firstData);

        randomIslandData = new IslandData();
        randomIslandData.Parse(json);

        int length = 0;
        // A "revenge" value that is an array, or no value at all, leaves only the random target in
        // datas[0].
        if (json.Keys.Contains("revenge") && !json["revenge"].IsArray)
        {
            LitJson.JsonData revengeJson = json["revenge"];
            // The wanted reward falls back to the current wantedMoney when the JSON has no value
            // for it.
            Global.userData.wantedMoney = JsonUtils.GetLong(JsonUtils.GetJson(revengeJson, "tongji_reward"), "money", Global.userData.wantedMoney);

            LitJson.JsonData[] wantedJsons = null;
            if (revengeJson.Keys.Contains("tongji"))
            {
                wantedJsons = JsonUtils.ToArray(revengeJson["tongji"]);
                length = wantedJsons.Length;
            }

            LitJson.JsonData[] revengeJsons = null;
            if (revengeJson.Keys.Contains("list"))
            {
                revengeJsons = JsonUtils.ToArray(revengeJson["list"]);
                length += revengeJsons.Length;
            }

            datas[0] = new AttackTargetData[length + 1];
            datas[0][0] = firstData;
            
            if (wantedJsons != null)
            {
                for (int index = 0; index < wantedJsons.Length; index++)
                {
                    AttackTargetData data = new AttackTargetData();
                    data.Parse(wantedJsons[index]);
                    data.type = AttackTargetType.Wanted;
                    datas[0][index + 1] = data;
                }
            }

            if (revengeJsons != null)
            {
                for (int index = 0; index < revengeJsons.Length; index++)
                {
                    AttackTargetData data = new AttackTargetData();
                    data.Parse(revengeJsons[index]);
                    data.type = AttackTargetType.Revenge;
                    // Revenge entries start after the wanted ones, or at index 1 when there are no
                    // wanted entries.
                    datas[0][wantedJsons == null ? index + 1 : wantedJsons.Length + index + 1] = data;
                }
            }
        }
        else
        {
            length = 1;
            datas[0] = new AttackTargetData[length];
			datas[0][0] = firstData;
        }

		if (json.Keys.Contains("friend"))
		{
			LitJson.JsonData friendJson = json["friend"];
			int length2 = friendJson.Count;
			datas[1] = new AttackTargetData[length2];
			for (int index = 0; index < length2; index++)
			{
				AttackTargetData data = new AttackTargetData();
				data.Parse(friendJson[index]);
				data.type = AttackTargetType.Friend;
                // A friend whose uid is already present in datas[0] reuses that same object, so
                // the two tabs share one entry for that player.
                for (int index2 = 0; index2 < length; index2++)
                {
                    if (data.uid == datas[0][index2].uid)
                    {
                        data = datas[0][index2];
                        break;
                    }
                }
				datas[1][index] = data;
			}
		}
		else
		{
			datas[1] = new AttackTargetData[0];
		}
	}

	/// <summary>
	/// Makes the popup active for the header update and then puts back its previous active state,
	/// so the nick, level and head refresh even while the popup is hidden.
	/// </summary>
	void SetTargetUser(AttackTargetData targetUser)
	{
		currentTargetUser = targetUser;
        bool isActive = popup.gameObject.activeSelf;
        popup.gameObject.SetActive(true);
        targetNick.text = targetUser.nick;
        targetLevel.text = targetUser.level.ToString();
        // A positive head id becomes a "head/" resource path; otherwise the head URL is used.
        tabGroup.BroadcastMessage("updateData", Utils.Hash("head", targetUser.head > 0 ? "head/" + targetUser.head : targetUser.headUrl));
        popup.gameObject.SetActive(isActive);
	}

    /// <summary>
    /// previousTargetUser is non-null only while a switch is running, so an interrupted switch
    /// first restores the header it replaced. The tab is always deselected, and picking the current
    /// target stops there without starting a new switch.
    /// </summary>
    void OnSwitchTarget(object args)
    {
        if (previousTargetUser != null)
        {
            SetTargetUser(previousTargetUser);
            previousTargetUser = null;
        }

        if (switchCoroutine != null)
        {
            StopCoroutine(switchCoroutine);
        }

        AttackTargetData data = args as AttackTargetData;
        // Stored as tab + 1, so 0 means no tab was selected, e.g. the friends tab (1) is stored as
        // 2.
        int tab = tabGroup.selectedIndex + 1;
        tabGroup.selectedIndex = -1;

        if (data.uid == currentTargetUser.uid)
        {
            return;
        }

        switchCoroutine = StartCoroutine(SwitchTarget(data, tab));
    }

    void OnFriendActive(object args)
    {
        bool active = (bool)args;
        tabGroup.buttons[1].gameObject.SetActive(active && Config.friendEnabled);
        tabGroup.buttons[2].gameObject.SetActive(active && !Config.friendEnabled);
    }

    void OnRevengeActive(object args)
    {
        bool active = (bool)args;
        tips.SetActive(active);
        tabGroup.buttons[0].gameObject.SetActive(active);
    }

    /// <summary>
    /// The random target's island comes from the cached randomIslandData. Any other player is
    /// fetched from "userplanet/get/" by puid, and a ret of 0 counts as success. On failure the old
    /// header comes back and a null island is sent.
    /// </summary>
    System.Collections.IEnumerator SwitchTarget(AttackTargetData mData, int tab)
    {
        previousTargetUser = currentTargetUser;
        SetTargetUser(mData);
        EventCenter.Invoke("AttackHideIsland", null);
        HidePlayerInfo();
        if (randomIslandData != null && randomIslandData.uid == mData.uid)
        {
            EventCenter.Invoke("AttackShowIsland", randomIslandData);
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("puid", mData.uid);
            HTTPOperation operation = HTTP.Submit("userplanet/get/", form);
            yield return StartCoroutine(operation);

            LitJson.JsonData json = operation.GetJsonData();
            if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
            {
                IslandData data = new IslandData();
                data.Parse(json);
                data.uid = mData.uid;
                data.nick = mData.nick;
                data.head = mData.head;
                data.headUrl = mData.headUrl;
                data.attackTargetTab = tab;
                EventCenter.Invoke("AttackShowIsland", data);
            }
            else
            {
                NetUtils.BadNetwork();
                SetTargetUser(previousTargetUser);
                EventCenter.Invoke("AttackShowIsland", null);
            }
        }

        switchCoroutine = null;
        previousTargetUser = null;
	}

	void OnInvite()
	{
        UIFriends.Show(null);
	}

	void OnClose()
	{
		Select(-1);
	}

	/// <summary>
	/// Also scrolls back to the top.
	/// </summary>
	void ClearList()
	{
		listViewIndex = -1;
        virtualList.ClearList();
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

	/// <summary>
	/// Stops any running ChangeTab, so the latest selection wins.
	/// </summary>
	void OnTabChange(int tabIndex)
	{
        NewbieGuide.InvokeEvent(GuideEvent.AttackTabChanged, tabIndex);
		if (tabCoroutine != null)
		{
			StopCoroutine(tabCoroutine);
		}

		tabCoroutine = StartCoroutine(ChangeTab());
	}

    public void ShowPlayerInfo()
    {
        tabGroup.GetComponent<AttackLoadAnim>().OnShowInfo();
    }

    public void HidePlayerInfo()
    {
        tabGroup.GetComponent<AttackLoadAnim>().OnHideInfo();
    }
}
