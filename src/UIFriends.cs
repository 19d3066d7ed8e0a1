/*
 * Drives the friends-invite popup through static flags. Show, Hide and data callbacks only set
 * flags, and Update turns them into popup show/hide and into Route runs. Route picks one panel by
 * state (reward claimed, all invited, loading, no friends, invite list, or connect for guests),
 * with a fade between panels. The invite list is virtualised: rows come from a pool, and row index
 * ties each row to currentFriends and to friendsSelectedList. Invite sends selected ids to
 * Facebook in batches of up to facebookDialogCount, records them through FriendsData and reports
 * them to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using LitJson;

public class UIFriends : MonoBehaviour {
	#region Static
	/// <summary>
	/// Used both as the row pool size and as the most ids placed in one invite dialog.
	/// </summary>
	private const int facebookDialogCount = 50;

	/// <summary>
	/// isShow is the requested visibility and currentShow the applied one; Update acts only when
	/// the two differ. refreshUpdate asks Update to run Route while shown.
	/// </summary>
	static bool isShow;
	static bool currentShow;
	static bool refreshUpdate;
	/// <summary>
	/// When set, Route opens the invite dialog automatically once the list panel appears.
	/// </summary>
	static bool mInviteImmediate;

	static GameObject _root;
	#endregion

	#region Public Vars
	public GameObject _connectFB;
	public GameObject _friendInvite;
	public GameObject _friendInvitedAll;
	public GameObject _noFriendsInvite;
	public GameObject _getReward;
	public UIFriendsHead _head;
	public GameObject _mask;
	public GameObject _friendInviteItem;
	public CanvasGroup _canvasGroup;
	public RectTransform _container;
	public VirtualList virtualList;

	/// <summary>
	/// One bool per entry of currentFriends, matched by index, telling whether that friend is
	/// selected for inviting.
	/// </summary>
	public static ArrayList friendsSelectedList;
	public static ArrayList currentFriends;
	#endregion

	#region Private Vars
	GameObject _currentShowObject;
	ObjectPool _pollItem;

	RectTransform _wrapperRectT;

	RectTransform wrapperRectT{
		get{
			if(_wrapperRectT == null){
				_wrapperRectT = transform.FindChild("Container/Wrapper").GetComponent<RectTransform>();
			}
			return _wrapperRectT;
		}
	}

	static FriendsData friendsData;
	static bool isFriendsInited;
	static UnityAction _onClose;
	public static bool isNoTiliTrigger; // 是否是无体力触发
	static bool _hasOpened;	// 是否已经被打开过.
	/// <summary>
	/// Starts true so the loading mask shows until GetFBFriendsCallback delivers the list; OnLogout
	/// sets it back.
	/// </summary>
	static bool requesting = true;

	Popup popup;
	int totalInviteNum;
	/// <summary>
	/// Invites are offered only when data exists, today's reward has not been claimed, loading has
	/// finished and at least one friend is listed.
	/// </summary>
	public static bool canInviteFriends{
		get{
			return friendsData != null && !friendsData.isRewarded && !requesting && currentFriends != null && currentFriends.Count > 0;
		}
	}

	public static bool HasOpened{
		get{
			return _hasOpened;
		}
	}
	#endregion

	#region 监听事件
	/// <summary>
	/// Clears every static field so that the next account starts with new FriendsData and a fresh
	/// load.
	/// </summary>
	static void OnLogout(object o){
		EventCenter.RemoveListener("BindAccount", OnLogout);

		isShow = false;
		currentShow = false;
		_root = null;
		friendsSelectedList = null;
		currentFriends = null;
		friendsData = null;
		requesting = true;
		isFriendsInited = false;
		isNoTiliTrigger = false;
	}
	#endregion

	#region Public Static Methods
	public static void Init(){
		if(_root == null){
			CoroutineProxy.Start(Initialize());
		}
		// Set when energy is 5 or less; Show then records that the popup has been opened.
		isNoTiliTrigger = Global.wheelData.energy <= 5;
	}
	#endregion

	#region MonoBehaviour
	void Awake(){
		EventCenter.AddListener("Logout", OnLogout);

		// All panels start hidden so that Route alone decides which one becomes visible.
		_connectFB.SetActive(false);
		_friendInvite.SetActive(false);
		_friendInvitedAll.SetActive(false);
		_noFriendsInvite.SetActive(false);
		_getReward.SetActive(false);
		_mask.SetActive(false);

		isShow = false;
		currentShow = false;
		if(friendsSelectedList == null){
			friendsSelectedList = new ArrayList();
		}

		if(_pollItem == null){
			_pollItem = new ObjectPool(_friendInviteItem, facebookDialogCount, false, 10);
		}
		var container = transform.FindChild("Container").gameObject;
		popup = container.GetComponent<Popup>();

		// The virtual list asks for rows by index and hands them back for recycling into the pool.
		virtualList.releaseItem = ReleaseItem;
		virtualList.requestItem = RequestItem;
	}

	/// <summary>
	/// Builds the row for one friend index and returns null once the index is past the list. The
	/// row is named by its index so that clickDelegate can map a click back to friendsSelectedList.
	/// </summary>
	Transform RequestItem(int index){
		if(currentFriends.Count > index){
			Hashtable ht = new Hashtable();
			GameObject item = _pollItem.Retrive();

			ht["energy"] = "+20";
			// A name value that is not a string makes the cast throw; the error and the friend's
			// JSON are logged, and the row is shown without a name.
			try{
				ht["name"] = Utils.ConvertText((string)((JsonData)currentFriends[index])["name"]);
			}catch(InvalidOperationException ex){
				Debug.LogError(ex.StackTrace);
				Debug.LogError("Json:" + index + JsonMapper.ToJson( ((JsonData)currentFriends[index]) ));
			}
			ht["selected_display"] = (bool)friendsSelectedList[index];
			item.name = index.ToString();
			item.BroadcastMessage("updateData", ht);
			return item.transform;
		}
		return null;
	}

	void ReleaseItem(Transform item, int index){
		_pollItem.Recycle(item.gameObject);
	}

	/// <summary>
	/// Waits until the popup is active, then chooses a panel in priority order. For example, a user
	/// with invited friends and none left, and no reward today, gets the reward panel even while
	/// nothing is loading.
	/// </summary>
	IEnumerator Route(){
		while(!popup.gameObject.activeSelf){
			yield return 0;
		}
		GameObject currentShowObject = null;
		if(!Global.isGuest){
			_head.ShowSpins();
			if(friendsData.isRewarded){
				currentShowObject = _friendInvitedAll;
			}else if(friendsData.invitedCount > 0 && friendsData.notInvitedCount == 0){
				currentShowObject = _getReward;
			}else if(requesting){
				currentShowObject = _mask;
			}else if(currentFriends == null || currentFriends.Count == 0){
				currentShowObject = _noFriendsInvite;
			}else{
				currentShowObject = _friendInvite;
			}
		}else{
			_head.ShowFB();
			currentShowObject = _connectFB;
		}

		Tweener tweener = null;
		// The current panel is faded out fully before it is switched off, so two panels are never
		// shown at once.
		if(_currentShowObject != currentShowObject && _currentShowObject != null){
			HOTween.Kill(_canvasGroup);
			tweener = HOTween.To(_canvasGroup, 0.25f, new TweenParms().Prop("alpha", 0));
			while(!tweener.isComplete){
				yield return 0;
			}
			tweener = null;
			_currentShowObject.SetActive(false);
		}

		bool animation = _currentShowObject != null && _currentShowObject != currentShowObject;
		currentShowObject.SetActive(true);
		// Selection is reset to all selected before the list is filled. The 0.6 second wait comes
		// before itemCount is set, which triggers the row requests.
		if(currentShowObject == _friendInvite){
			virtualList.ClearList();
			ResetSelectStatus();
			yield return new WaitForSeconds(0.6f);
			virtualList.itemCount = currentFriends.Count;
			virtualList.deactiveRelease = true;
			_friendInvite.BroadcastMessage("updateData", Utils.Hash("selected_display", true));
			StartCoroutine(InviteProgressAni(_friendInvite));
		}
		_currentShowObject = currentShowObject;
		if(animation && _canvasGroup.alpha != 1)
			tweener = HOTween.To(_canvasGroup, 0.25f, new TweenParms().Prop("alpha", 1));

		// Input is blocked until the fade-in ends and 0.8 seconds more pass, and then the invite
		// dialog opens for the whole selection.
		if(mInviteImmediate && _currentShowObject == _friendInvite){
			Global.canvas.blocksRaycasts = false;
			if(tweener != null){
				while(!tweener.isComplete){
					yield return 0;
				}
			}
			yield return new WaitForSeconds(0.8f);
			Global.canvas.blocksRaycasts = true;
			mInviteImmediate = false;
			Invite();
		}
	}

	void Start () {
		if(!Global.isGuest){
			// FriendsData and the first load are kept in statics, so they happen once per login
			// and not once per window instance.
			if(friendsData == null){
				friendsData = new FriendsData();
			}
			if(!isFriendsInited){
				Debug.Log("[UIFriends] loading friends data");
				isFriendsInited = true;
				friendsData.GetFriendsData(GetFBFriendsCallback);
			}
		}else{
			_mask.SetActive(false);
			_connectFB.SetActive(true);
		}
	}

	public static void Show(UnityAction onClose = null, bool inviteImmediate = false){
		if(_root == null){
			CoroutineProxy.Start(Initialize());
		}
		// When the prefab is still loading, the call returns without setting any flag, so this
		// request to show is not kept.
		if(_root == null) return;

		isShow = true;
		refreshUpdate = true;
		mInviteImmediate = inviteImmediate;
		_onClose = onClose;

		// Only a popup opened while energy was low counts as opened for HasOpened.
		if(isNoTiliTrigger){
			_hasOpened = true;
		}

		EventCenter.Invoke("UpdateNoticeNum");
	}

	public static void Hide(){
		isShow = false;
	}

	public void Close(){
		isShow = false;
	}

	public static IEnumerator Initialize(){
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Friends");
		yield return request;
		_root = Instantiate(request.asset as GameObject);
		_root.name = "UI_Friends";
	}

	void Update () {
		if(isShow != currentShow){
			currentShow = isShow;
			if(currentShow){
				// Showing is immediate, while hiding runs as a coroutine that waits for the popup
				// animation.
				_Show();
			}else{
				StartCoroutine(_Hide());
			}
		}
		if(refreshUpdate && currentShow){
			refreshUpdate = false;
			StartCoroutine(Route());
		}
	}
	#endregion

	#region Private Methods

	void _Show(){
		StartCoroutine(popup.Show(false));

		BackInfo info = new BackInfo(name);
		info.close = OnBtnBackHide;
		EventCenter.Invoke("WindowChange", info);	
	}

	void OnBtnBackHide(){
		StartCoroutine(_Hide());
	}

	/// <summary>
	/// Clears every pending flag first so that Update does not show the popup again, then waits for
	/// the hide animation before calling onClose.
	/// </summary>
	public IEnumerator _Hide(){
		refreshUpdate = false;
		mInviteImmediate = false;
		isShow = false;

		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);

		yield return StartCoroutine(popup.Hide(false));
		if(_onClose != null)
			_onClose();
	}

	/// <summary>
	/// Grows the selection list to the friend count and marks every entry selected. Entries past
	/// the current count are left as they are.
	/// </summary>
	void ResetSelectStatus(){
		if(currentFriends == null || friendsSelectedList == null){
			return;
		}
		for(int i = 0, l = currentFriends.Count; i<l; i++){
			if(friendsSelectedList.Count < i+1){
				friendsSelectedList.Add(true);
			}else{
				friendsSelectedList[i] = true;
			}
		}
		selectAllOn = true;
	}

	void UpdateFriendsList(ArrayList ids){
		friendsData.UpdateData(ids);
		ResetSelectStatus();
	}

	void GetFBFriendsCallback(ArrayList data){
		// A destroyed component compares equal to null in Unity, so a callback that arrives after
		// the window is gone does nothing.
		if(this == null || _mask == null){
			return;
		}
		currentFriends = data;
		ResetSelectStatus();
		_mask.SetActive(false);
		requesting = false;
		refreshUpdate = true; // 立即刷新数据.
	}

	/// <summary>
	/// Shows the invited/total text and sets the bar width from the share invited. For example, 10
	/// of 40 gives 0.25, which is passed with the bounds 30 and 390 to EasingCurves.linear for the
	/// target width. With none invited, the bar is hidden.
	/// </summary>
	IEnumerator InviteProgressAni(GameObject container, float delay = 0){
		int invitedCount = friendsData.invitedCount;
		int totalCount = friendsData.totalCount;
		if(totalCount <= 0){
			yield break;
		}
		if(delay > 0){
			yield return new WaitForSeconds(delay);
		}
		
		RectTransform progress = container.transform.FindChild("ProgressBar/Mask").GetComponent<RectTransform>();
		float max = 390f;
		float percent = (float)invitedCount / (float)totalCount;
		Vector2 size = progress.sizeDelta;
		Hashtable ht = new Hashtable();
		ht["invited"] = invitedCount;
		ht["percent"] = string.Format(Language.GetText("UI.friends.progressText"), invitedCount + "/" + totalCount);
		ht["allreward"] = 10;
		container.BroadcastMessage("updateData", ht);
		if(percent > 0){
			progress.gameObject.SetActive(true);
			size.x = EasingCurves.linear(30, max, percent);
			HOTween.To(progress, 0.5f, new TweenParms().Prop("sizeDelta", size));
		}else{
			progress.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Public Methods
	// 全选的状态
	bool selectAllOn = true;
	public void clickDelegate(Hashtable ht){
		if(ht.ContainsKey("type") && ht.ContainsKey("targetName")){
			string type = (string)ht["type"];
			string targetName = (string)ht["targetName"];
			// A non-empty "param" takes the place of targetName as the control being clicked.
			if(ht.ContainsKey("param") && ((string)ht["param"]).Length > 0){
				targetName = (string)ht["param"];
			}
			GameObject target = (GameObject)ht["target"];
			Hashtable paramHT = new Hashtable();
			// 选择朋友的事件委托
			if(type == "friendsUI_invite"){
				switch(targetName){
				case "SelectAll":
					selectAllOn = !selectAllOn;
					paramHT["selected_display"] = selectAllOn;
					BroadcastMessage("updateData", paramHT);
					for(int i = 0, l = friendsSelectedList.Count; i < l; i++){
						friendsSelectedList[i] = selectAllOn;
					}
					break;
				case "friendsItem":
					// The new state is the opposite of the checkbox image's current visibility;
					// the row name is the friend index set in RequestItem.
					bool isSelected = !target.transform.FindChild("CheckBox/Checked").GetComponent<Image>().enabled;
					paramHT["selected_display"] = isSelected;
					friendsSelectedList[Convert.ToInt32(target.name)] = isSelected;
					if(!isSelected){
						selectAllOn = false;
					}else{
						bool all = true;
						for(int i = 0, l = friendsSelectedList.Count; i < l; i++){
							if(!(bool)friendsSelectedList[i]){
								all = false;
								break;
							}
						}
						selectAllOn = all;
					}
					target.BroadcastMessage("updateData", paramHT);
					_friendInvite.transform.FindChild("Content/Wrapper/SelectAll").BroadcastMessage("updateData", Utils.Hash("selected_display", selectAllOn));
					break;
				}
			}
		}
	}

	public void ConnectFB(){
		EventCenter.Invoke("BindAccount", 1);
	}

	/// <summary>
	/// Server result 0 closes the popup and applies the returned properties, 1 refreshes the
	/// panels, and any other value reports a bad network. Both 0 and 1 mark today's reward as
	/// claimed.
	/// </summary>
	public void GetReward(){
		HTTP.Submit("userinvite/sendReward", null, delegate(JsonData json) {
			int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
			if(ret == 0){
				Close();
				UserProperty.Update(json);
				friendsData.isRewarded = true;
			}else if(ret == 1){
				StartCoroutine(Route());
				friendsData.isRewarded = true;
			}else{
				NetUtils.BadNetwork();
			}
		});
	}

	/// <summary>
	/// Joins the selected ids into comma-separated batches of at most facebookDialogCount. For
	/// example, 120 selected friends give batches of 50, 50 and 20, which go out one dialog at a
	/// time.
	/// </summary>
	public void Invite(){
		string idString = string.Empty;
		Queue<string> toIds = new Queue<string>();
		string targetId = string.Empty;
		int maxIdNum = 0;
		for(int i = 0, l = Mathf.Min(friendsSelectedList.Count, currentFriends.Count); i < l; i++){
			if((bool)friendsSelectedList[i]){
				maxIdNum ++;
				targetId = (string)((JsonData)currentFriends[i])["id"];
				if(idString.Length == 0){
					idString += targetId;
				}else{
					idString = idString + "," + targetId;
				}
				if(maxIdNum >= facebookDialogCount){
					toIds.Enqueue(idString);
					idString = string.Empty;
					maxIdNum = 0;
				}
			}
		}
		if(idString.Length > 0){
			toIds.Enqueue(idString);
		}
		if(toIds.Count > 0){
			totalInviteNum = 0;
			FacebookInvite(toIds);
		}
	}

	/// <summary>
	/// Sends one batch. If Facebook returns a parsable result with at least one recipient, every id
	/// in the batch is marked invited and the recipients are reported with the request id. The next
	/// batch is sent only from inside this callback, so a failed or empty result stops the chain.
	/// </summary>
	void FacebookInvite(Queue<string> toIds){
		string[] to = toIds.Dequeue().Split(',');
		FacebookDelegate.Invite(to, delegate(string result, IEnumerable<string> resultTo, string requestID) {
			JsonData json = null;
			int count = 0;
			if(!string.IsNullOrEmpty(result)){
				try{
					json = JsonMapper.ToObject(result);
				}catch(Exception){
					Debug.Log("Facebook invite result error:" + result);
				}
			}
			if(json != null && resultTo != null){
				string targetId = String.Empty;
				ArrayList invitedFriendIds = new ArrayList();
				foreach(string id in resultTo){
					if(targetId.Length == 0){
						targetId = id;
					}else{
						targetId = targetId + "," + id;
					}
					count++;
				}

				if(count > 0){
					// Call back api
					for(int i = 0, l = to.Length; i < l; i++){
						invitedFriendIds.Add(to[i]);
					}
					UpdateFriendsList(invitedFriendIds);
					WWWForm form = new WWWForm();
					form.AddField("target", targetId);
					if(!string.IsNullOrEmpty(requestID)){
						form.AddField("request", requestID);
					}
					HTTP.Submit("userinvite/send", form);
				}
				totalInviteNum += count;
				if(toIds.Count > 0){
					FacebookInvite(toIds);
					return;
				}
			}
			// Panels refresh once the last batch is done or the chain stops, provided at least one
			// invite went through.
			if(totalInviteNum > 0){
				StartCoroutine(Route());
				totalInviteNum = 0;
			}
		});
	}

	void ReportInvite(string target, string requestId){
		Debug.Log("[UIFriends] ReportInvite");
		WWWForm form = new WWWForm();
		form.AddField("target", target);
		form.AddField("request", requestId);
		HTTP.Submit("userinvite/send", form);
	}

	/// <summary>
	/// Handles one batch without a dialog: it marks all its ids invited, reports them as targets
	/// and refreshes the panels.
	/// </summary>
	void EditorInvite(Queue<string> toIds){
		string[] to = toIds.Dequeue().Split(',');

		string[] target = to;
		string resultTo = string.Empty;
		ArrayList invitedFriendIds = new ArrayList();
		for(int j = 0, k = target.Length; j < k; j++){
			if(j == 0){
				resultTo = target[j];
			}else{
				resultTo = resultTo + "," + target[j];
			}
		}
		for(int i = 0, l = to.Length; i < l; i++){
			invitedFriendIds.Add(to[i]);
		}
		UpdateFriendsList(invitedFriendIds);
		WWWForm form = new WWWForm();
		form.AddField("target", resultTo);
		HTTP.Submit("userinvite/send", form, delegate(JsonData ret) {
		});
		StartCoroutine(Route());
	}

	#endregion
}
