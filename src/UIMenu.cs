/*
 * Drives the slide-out side menu and its corner button. The static Initialize coroutine resets
 * shared state and instantiates the menu prefab. Per-instance code then watches the static isShow
 * flag in Update, so callers request show or hide just by setting it, and _Toggle runs the
 * animation, the side events and any deferred menu action. Menu item clicks arrive as
 * clickDelegate messages that only record a target name, and the action runs after the hide
 * finishes. Badges are recomputed from other panels' static state, and swipes toggle the menu when
 * no guide or popup blocks it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Holoville.HOTween;

public class UIMenu : MonoBehaviour {
	/// <summary>
	/// Set true the first time UpdateData fills the header.
	/// </summary>
	public static bool headInited;
	
	#region static
	static GameObject root;
	/// <summary>
	/// currentShow is the state last acted on; Update compares it with isShow to detect a requested
	/// change.
	/// </summary>
	static bool currentShow = false;
	public static bool isShow = false;
	/// <summary>
	/// True while _Toggle runs, and ToggleMenu refuses to flip isShow while it is set.
	/// </summary>
	static bool moving = false;
	public static bool isMoving {
		get {
			return moving;
		}
	}


	/// <summary>
	/// Calls OnLogout first so a repeated initialization starts hidden and idle, and so the
	/// UIMenuButtonToggle listener is added only once.
	/// </summary>
	public static IEnumerator Initialize () {
		OnLogout();

		ResourceRequest request =  Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_Menu");

		yield return request;

		root = Instantiate(request.asset as GameObject) as GameObject;
		root.name = "UI_Menu";
		EventCenter.AddListener("UIMenuButtonToggle", ToggleMenuBtn);
		
	}

	static void OnLogout() {
		root = null;
		currentShow = false;
		isShow = false;
		moving = false;
		EventCenter.RemoveListener("UIMenuButtonToggle", ToggleMenuBtn);
	}
	#endregion

	public GameObject inviteItem;
	public GameObject spinsItem;
	public GameObject dailyBounusItem;
	public GameObject badGuysItem;

	public GameObject mapNotice;
	public GameObject mapCollect;
	public GameObject buildNotice;
	public GameObject inviteNotice;
	public GameObject spinsNotice;
	public GameObject messageNotice;
	public GameObject dailyBonusNotice;
	public GameObject settingsNotice;
	public GameObject menuNotice;

	public Text mapNoticeText;
	public Text buildNoticeText;
	public Text inviteNoticeText;
	public Text spinsNoticeText;
	public Text dailyBonusNoticeText;
	public Text settingsNoticeText;

	public Text nick;
	public Text money;
	public Text tili;
	public Text level;
	public ImgUtils head;

	public VerticalLayoutGroup layoutGroup;

	public UIGroupAppear uiAppear;

	Popup popup;

	GameObject body;
	RectTransform _menuContainer;
	/// <summary>
	/// Finds Container under this object once and caches its RectTransform.
	/// </summary>
	RectTransform menuContainer {
		get {
			if (_menuContainer == null) {
				_menuContainer = gameObject.transform.FindChild("Container").GetComponent<RectTransform>();
			}
			return _menuContainer;
		}
	}
	static RectTransform _btnMenu;
	/// <summary>
	/// Resolved from the static root, so Initialize must have instantiated the prefab first.
	/// </summary>
	public static RectTransform btnMenu {
		get {
			if (_btnMenu == null) {
				_btnMenu = root.transform.FindChild("Foot") as RectTransform;
			}
			return _btnMenu;
		}
	}
	
	GameObject clickArea;
	/// <summary>
	/// Holds the menu item chosen by the last menuEvt click; _Toggle consumes it and clears it.
	/// </summary>
	string clickTargetName;

	/// <summary>
	/// The Popup's auto-hide only sets isShow to false, so the actual hide still goes through
	/// Update and _Toggle. Show runs 0.15 s shorter than hide.
	/// </summary>
	void Awake() {
		popup = menuContainer.GetComponent<Popup>();
		popup.waitAutoHide = false;
		popup.autoHide = HideMenu;
		popup.showAudioName = popup.hideAudioName = "Meau.mp3";
		popup.hideDuration = Config.MainUITweenDuration;
		popup.showDuration = Config.MainUITweenDuration - 0.15f;
		popup.showEasyType = EaseType.Linear;
		popup.hideEasyType = EaseType.EaseOutQuad;
		
		clickArea = transform.FindChild("Container/ClickArea").gameObject;
		clickArea.SetActive(false);
		// The friends build shows Invite and FreeSpins, and the other build shows DailyBonus and
		// BadGuys. badGuysItem is not touched in the friends branch, so there it keeps its prefab
		// state.
		if (Config.friendEnabled) {
			inviteItem.SetActive (true);
			spinsItem.SetActive (true);
			dailyBounusItem.SetActive (false);
		} else {
			inviteItem.SetActive (false);
			spinsItem.SetActive (false);
			dailyBounusItem.SetActive (true);
			badGuysItem.SetActive(true);
		}
		mapCollect.SetActive(false);

		EventCenter.AddListener("UpdateNoticeNum", UpdateNoticeNum);
		EventCenter.AddListener("UpdateMapCollect", UpdateMapCollect);
	}

	void Start () {
		// Collects the Text under each child's first child as the items UIGroupAppear animates.
		uiAppear.items = new GameObject[uiAppear.transform.childCount];

		for (int i = 0; i < uiAppear.items.Length; i++) {
			uiAppear.items[i] = uiAppear.transform.GetChild(i).GetChild(0).FindChild("Text").gameObject;
		}

		// The menu button starts parked off-screen at x = -115 and stays non-interactive until
		// ToggleMenuBtn shows it.
		btnMenu.anchoredPosition = new Vector2(-115, 0);
		btnMenu.GetComponentInChildren<Button>().interactable = false;
	}

	void OnEnable () {
		Lean.LeanTouch.OnFingerSwipe += OnFingerSwipe;
	}

	void OnDisable()
	{
		Lean.LeanTouch.OnFingerSwipe -= OnFingerSwipe;
	}

	void OnDestroy()
	{
		EventCenter.RemoveListener("UpdateNoticeNum", UpdateNoticeNum);
		EventCenter.RemoveListener("UpdateMapCollect", UpdateMapCollect);
	}

	/// <summary>
	/// Each badge is set from other panels' static state, and every shown badge is ORed into bShow,
	/// which drives the overall menuNotice dot. The optional parameter lets this serve both as an
	/// EventCenter listener and as a direct call.
	/// </summary>
	void UpdateNoticeNum(object o = null) {
		Hashtable ht = new Hashtable();
		
		bool bShow = false;
		int mapNum = UIMap.mapBuildNum;
		mapNotice.SetActive(mapNum > 0);
		mapNoticeText.text = mapNum.ToString();
		bShow = bShow || mapNum > 0;
		
		// A negative canBuildNum is clamped to 0, so -2 shows no badge and the text 0.
		int buildNum = UIIslandUpgrade.canBuildNum > 0 ? UIIslandUpgrade.canBuildNum : 0;
		buildNotice.SetActive(buildNum > 0);
		buildNoticeText.text = buildNum.ToString();
		bShow = bShow || buildNum > 0;

		if (Config.friendEnabled) {

			bool inviteEnable = UIFriends.canInviteFriends && !UIFriends.HasOpened && UIFriends.isNoTiliTrigger;
			inviteNotice.SetActive (inviteEnable);//邀请好友
			inviteNoticeText.text = "1";
			bShow = bShow || inviteEnable;
				
			// The FreeSpins badge needs a non-guest player with no energy left and at least one
			// free spin. Its activeSelf then feeds bShow.
			spinsNotice.SetActive (!(Global.isGuest) && Global.wheelData.energy <= 0 && UIFreeSpins.getNum > 0);//转盘
			spinsNoticeText.text = UIFreeSpins.getNum.ToString();

			bShow = bShow || spinsNotice.activeSelf;
			
		} else {
			bool dailyBonus = UIDailyBonus.CanGetReward ();
			dailyBonusNotice.SetActive (dailyBonus);//每日奖励
			dailyBonusNoticeText.text = "1";
			bShow = bShow || dailyBonus;
		}
		
		messageNotice.SetActive(UIMessage.needShowPoint);//消息
		bShow = bShow || UIMessage.needShowPoint;
		
		// Only these three platforms can show the settings badge. Ixnelix and Tencent force it
		// off, and any other platform leaves it as it was.
		switch (Global.platform) {
		case Platform.Aladin:
		case Platform.EveryApps:
		case Platform.OneStore:
			
			bool settings = SettingsPanel.hasFeedback && !SettingsPanel.hasOpened;
			settingsNotice.SetActive (settings);//设置
			settingsNoticeText.text = "1";
			bShow = bShow || settings;
			break;
			
		case Platform.Ixnelix:
			settingsNotice.SetActive (false);
			break;

		case Platform.Tencent:
			settingsNotice.SetActive (false);
			break;
			
		default:
			break;
		}
		
		menuNotice.SetActive(bShow);
	}

	/// <summary>
	/// Expects a bool payload. It can turn menuNotice on but never off, because the result is ORed
	/// with the current state.
	/// </summary>
	void UpdateMapCollect(object o) {
		bool bActivate = (bool)o;
		mapCollect.SetActive(bActivate);

		menuNotice.SetActive(bActivate || menuNotice.activeSelf);
	}

	/// <summary>
	/// Swipes are ignored during the newbie guide, the pet guide, or the map guide while the map is
	/// open. A left swipe closes an open menu, and a right swipe opens it only in Play camera
	/// status with no popup up.
	/// </summary>
	void OnFingerSwipe(Lean.LeanFinger finger)
	{
		if(Global.userData.guide > 0 || NewbieGuide.petGuiding || (UIMap.isGuiding && UIMap.isShow))
		{
			return;
		}

		Lean.SwipeDirection direction = finger.Direction;
		if(isShow && direction == Lean.SwipeDirection.Left)
		{
			ToggleMenu();
		}
		else if(!isShow && !Global.isPopup && Global.camera.status == CameraStatus.Play && direction == Lean.SwipeDirection.Right)
		{
			ToggleMenu();
		}
	}

	/// <summary>
	/// Slides the corner button in (x = 0) or out (x = -115), using an optional Hashtable with
	/// show, delay and callback keys. A null payload means hide with no delay. It returns early
	/// when Global.topLeftVisible already matches, so a repeated request does not restart the
	/// tween. Canvas raycasts stay blocked until the tween ends, when the callback runs and, on
	/// show, the badges refresh.
	/// </summary>
	static void ToggleMenuBtn(object o = null) {

		if (Global.userData.guide != 0) {
			return;
		}

		Hashtable ht = (Hashtable)o;
		bool isShow = false;
		float delay = 0;
		if (ht != null) {
			isShow = ht.ContainsKey("show") ? (bool)ht["show"] : false;
			delay = ht.ContainsKey("delay") ? (float)ht["delay"] : 0;
		}

		if (Global.topLeftVisible == isShow) {
			return;
		}

		Global.canvas.blocksRaycasts = false;
		Vector2 position = btnMenu.anchoredPosition;
		position.x = isShow ? 0 : -115;
		HOTween.To(btnMenu, Config.MainUITweenDuration, new TweenParms().Prop("anchoredPosition", position).Delay(delay).OnComplete(()=>{
			Global.canvas.blocksRaycasts = true;
			if(ht != null && ht.ContainsKey("callback"))
			{
				((UnityEngine.Events.UnityAction)ht["callback"])();
			}
			if (isShow) {
				EventCenter.Invoke("UpdateNoticeNum");
			}
		}));
		// topLeftVisible and interactable change at once, before the tween ends, so the next
		// request is compared against the target state.
		Global.topLeftVisible = isShow;
		btnMenu.GetComponentInChildren<Button>().interactable = isShow;
	}

	/// <summary>
	/// Only sets the flag, and Update opens the menu on the next frame. Ignored while
	/// WheelButton.mStatus is positive.
	/// </summary>
	public static void Show()
	{
		if(WheelButton.mStatus > 0)
		{
			return;
		}
		
		isShow = true;
	}
	
	/// <summary>
	/// Blocked while a toggle pass runs. Closing also asks the window stack to clear itself through
	/// CloseWindow with isCleanList.
	/// </summary>
	public void ToggleMenu() {
		if(WheelButton.mStatus > 0 || moving)
		{
			return;
		}

		isShow = !isShow;

		if (!isShow) {
			BackInfo bi = new BackInfo(name);
			bi.isCleanList = true;
			EventCenter.Invoke("CloseWindow", bi);
		}
	}
	
	public void editInfo() {
	}

	/// <summary>
	/// Waits for the camera to report Island status, then removes itself so it fires once, and
	/// opens the upgrade panel.
	/// </summary>
	void buildCB(object s) {
		CameraStatus status = (CameraStatus)((int)s);
		switch (status) {
		case CameraStatus.Island:
			EventCenter.RemoveListener("CameraStatus", buildCB);
			
			UIIslandUpgrade.Show(null);
			break;
		}
	}
	
	/// <summary>
	/// Receives ClickDelegate messages. For menuEvt it closes the menu and remembers the target, so
	/// the action runs after the close animation.
	/// </summary>
	public void clickDelegate(Hashtable ht) {
		if (ht.ContainsKey("type") && ht.ContainsKey("targetName")) {
			if ((string)ht["type"] == "menuEvt") {
				isShow = false;
				
				string param = string.Empty;
				if (ht.ContainsKey("param")) {
					param = (string)ht["param"];
				}

				// A non-empty param wins over the object name; for example, param Shop on an
				// object named Item3 yields Shop.
				clickTargetName = param.Length > 0 ? param : (string)ht["targetName"];
			}
		}
	}
	
	/// <summary>
	/// Maps a target name to a panel or a mode; unknown names do nothing.
	/// </summary>
	void ClickEventHandler(string target) {
		switch (target) {
		case "Edit":
			UIProfile.show();
			break;
		case "Play":
			if (Global.camera.status != CameraStatus.Play) {
				EventCenter.Invoke("Play");
			}
			break;
		case "Island":
			EventCenter.Invoke("Island");
			break;
		case "Map":
			UIMap.Show();
			break;
		case "Build":
			// Away from the island, it switches mode first and opens the upgrade panel only once
			// buildCB sees the Island camera status.
			if (Global.camera.status != CameraStatus.Island) {
				EventCenter.AddListener("CameraStatus", buildCB);
				
				EventCenter.Invoke("Island");
			} else {
				UIIslandUpgrade.Show(null);
			}
			break;
		case "Shop":
			UIShop.Show(1);
			break;
		case "FreeSpins":
			UIFreeSpins.Show();
			break;
		case "Invite":
			UIFriends.Show(null, false);
			break;
		case "Leaderboards":
			LeaderboardPanel.Show(0);
			break;
		case "BadGuys":
			UIBadman.Show(0);
			break;
		case "News":
			UIMessage.Show(null);
			break;
		case "DailyBonus":
			UIDailyBonus.Show();
			break;
		case "Settings":
			SettingsPanel.Show();
			break;
		}
	}

	void Update ()
	{
		// Edge-triggered: one _Toggle runs per change of isShow. On opening, it refreshes the
		// header and badges and registers with WindowChange so Back can close the menu and reopen
		// it.
		if (isShow != currentShow) {
			currentShow = isShow;
			StartCoroutine(_Toggle());
			if (isShow) {
				UpdateData();
				UpdateNoticeNum();

				BackInfo bi = new BackInfo(name);
				bi.close = OnBtnBackHide;
				bi.open = ShowMenu;
				EventCenter.Invoke("WindowChange", bi);
			}
		}

		if (isMoving) {
			// While the menu animates, the button follows the container's right edge minus 30,
			// scaled by the container's x scale, and is clamped to zero if x goes negative. For
			// example, anchored x -400, width 500 and scale 1 give x = 70.
			btnMenu.anchoredPosition = ((menuContainer.anchoredPosition + Vector2.right * (menuContainer.sizeDelta.x - 30)) * menuContainer.localScale.x);
			if (btnMenu.anchoredPosition.x < 0) {
				btnMenu.anchoredPosition = Vector2.zero;
			}
		}

	}
	
	void UpdateData() {
		Hashtable ht = new Hashtable();
		nick.text = Global.userData.nick;
		level.text = Global.userData.stars.ToString();
		money.text = Utils.FormatNum(Global.userData.money).ToString();
		tili.text = Global.wheelData.energy.ToString();
		
		headInited = true;

		// A non-zero head id selects a built-in path such as head/3; zero falls back to the head
		// URL.
		if (Global.userData.head != 0) {
			ht["img"] = "head/" + Global.userData.head;
		} else {
			ht["img"] = Global.userData.headUrl;
		}

		ht["img_display"] = true;

		head.updateData (ht);
	}

	/// <summary>
	/// Runs one show or hide pass. It sets moving and the popup flag, hides the main UI and
	/// activity while open, and raises MaskActive around the animation. It resizes the button image
	/// (86 open, 118 closed) and waits for the popup. On show it then widens the container to 1.08
	/// for 0.15 s and settles it for 0.25 s, waiting 0.4 s in total.
	/// </summary>
	IEnumerator _Toggle() {
		moving = true;
		Global.isPopup = isShow;

		clickArea.SetActive(isShow);
		EventCenter.Invoke("UIMainToggle", Utils.Hash ("show", !isShow));
		EventCenter.Invoke("IsUIMenuShow", isShow);
		Global.activityVisible = !isShow;
		UIIslandUpgrade.ToggleHead(!isShow);

		EventCenter.Invoke("MaskActive", true);

		HOTween.To (btnMenu.GetChild (0).GetChild (0).GetComponent<RectTransform> (), isShow ? popup.showDuration : popup.hideDuration, new TweenParms ().Prop ("sizeDelta", new Vector2 (isShow ? 86 : 118, 86)));

		yield return StartCoroutine(isShow ? popup.Show(false) : popup.Hide(false));

		if (isShow) {
			HOTween.To (menuContainer, 0.15f, new TweenParms ().Prop ("localScale", new Vector3 (1.08f, 1, 1)).Ease (EaseType.EaseOutSine).OnComplete(()=>{
				HOTween.To (menuContainer, 0.25f, new TweenParms ().Prop ("localScale", Vector3.one).Ease (EaseType.EaseOutBack));
			}));

			yield return new WaitForSeconds(0.4f);
		}

		EventCenter.Invoke("MaskActive", false);

		// A target picked from the menu is acted on only after closing completes. Clearing it
		// afterwards stops it from running again on the next pass.
		if (!isShow && !string.IsNullOrEmpty (clickTargetName)) {
			HandleClickMenu (clickTargetName);
			ClickEventHandler(clickTargetName);
		}
		clickTargetName = string.Empty;

		// Cleared last, so ToggleMenu stays blocked for the whole pass.
		moving = false;
	}
	
	/// <summary>
	/// Play, Island and Build first clear the window stack before ClickEventHandler switches mode.
	/// </summary>
	void HandleClickMenu(string target) {
		switch (target) {
		case "Play":
		case "Island":
		case "Build":
			BackInfo bi = new BackInfo(name);
			bi.isCleanList = true;
			EventCenter.Invoke("CloseWindow", bi);
			break;
			
		default:
			break;
		}
	}
	
	public void EditProfile() {
		UIProfile.show();
	}

	void OnBtnBackHide()
	{
		HideMenu();
		BackInfo bi = new BackInfo(name);
		bi.isCleanList = true;
		EventCenter.Invoke("CloseWindow", bi);
	}
	
	void ShowMenu() {
		StartCoroutine (WaitPopup2Show ());
	}

	/// <summary>
	/// Reopening from the window stack waits, frame by frame, until no other popup is flagged.
	/// </summary>
	IEnumerator WaitPopup2Show()
	{
		while (Global.isPopup) {
			yield return 0;
		}
		isShow = true;
	}

	void HideMenu() {
		isShow = false;
	}

}
