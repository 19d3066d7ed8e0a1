/*
 * Runs a singleton panel of friend entries from the userfriend endpoints, where an entry can be
 * collected from (get == 1) or sent to (send == 1), plus a leading extra row tracked by
 * canGetBoom. Initialize loads the prefab into the static _root, which InitData, Show and getNum
 * rely on. The virtual list asks RequestItem for rows by index, and row widgets report clicks back
 * through HandleGetBtnClick and HandleSendBtnClick. Server replies clear the matching flags in the
 * shared datas array. HidePanel recounts pending collections and drops the data, so the next Show
 * fetches it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIFreeSpins : MonoBehaviour {

	/// <summary>
	/// Comma-joined uids of the pending send, held between the platform dialog and its callback.
	/// </summary>
	string puid = string.Empty;

	public VirtualList virtualList;
	public Button sendAll;
	public Button getAll;
	public Transform list;
	public Text tili;
	public GameObject loading;

	int maxTiliCanGet;
	int timeCanGetSpins;
	Popup popUp;

	IFreeSpinsItem[] items;
	FreeSpinsData[] datas;

	int _getNum = 0;
	static bool canGetBoom = false;
	/// <summary>
	/// Pending collections plus one for the extra row; 0 until Initialize creates the root. E.g. 3
	/// collectable entries with canGetBoom true gives 4.
	/// </summary>
	public static int getNum {
		get {
			if (_root == null) {
				return 0;
			} else {
				return _root._getNum + (canGetBoom ? 1 : 0);
			}
		}
	}
	/// <summary>
	/// Refreshes the notice count in the background without opening the panel; it uses _root, so
	/// Initialize must finish first. Non-guests also preload the row prefabs.
	/// </summary>
	public static void InitData() {
		HTTP.Submit("userfriend/list/", null, (LitJson.JsonData json) => {
			if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) {
				_root._getNum = 0;
				canGetBoom = false;
				EventCenter.Invoke("UpdateNoticeNum");
			} else {
				canGetBoom = JsonUtils.GetInt(json, "free", 0) == 1;
				_root.ParseData(json["list"]);
				_root.UpdateGetNum();
				EventCenter.Invoke("UpdateNoticeNum");
				if (!Global.isGuest) {
					CoroutineProxy.Start(_root.LoadPres());
				}
			}
		});
	}
	void UpdateGetNum() {
		_getNum = 0;
		foreach (FreeSpinsData data in datas) {
			if (data.get == 1) {
				_getNum ++;
			}
		}
	}
	public static void Show() {
		_root.ShowPanle();
	}
	public static void Hide() {
		if (_root != null)
			CoroutineProxy.Start(_root.HidePanel());
	}

	static bool _isInited = false;
	static UIFreeSpins _root;
	public static IEnumerator Initialize() {
		_isInited = true;
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FreeSpins");
		yield return request;
		// A fixed name matters because BackInfo uses it to identify this window in ShowList and
		// HidePanel.
		_root = (Instantiate(request.asset as GameObject)).GetComponent<UIFreeSpins>();
		_root.name = "UI_FreeSpins";
	}

	GameObject itemPrefab;
	GameObject ItemPrefab {
		get {
			if (itemPrefab == null) {
				itemPrefab = Resources.Load<GameObject>("Prefabs/UI/UI_FreeSpins_Item");
			}
			return itemPrefab;
		}
	}
	ObjectPool itemPool;
	ObjectPool ItemPool {
		get {
			if (itemPool == null) {
				itemPool = new ObjectPool(ItemPrefab, 20, false, 5);
			}
			return itemPool;
		}
	}
	GameObject boom;
	/// <summary>
	/// One instance, created here lazily or earlier by LoadPres, is reused for the extra row.
	/// </summary>
	GameObject Boom {
		get {
			if (boom == null) {
				boom = Resources.Load<GameObject>("Prefabs/UI/UI_FreeSpins_Boom");
				boom = (GameObject)Instantiate(boom);
				boom.SetActive(false);
			}
			return boom;
		}
	}
	GameObject invitePrefab;
	IEnumerator LoadPres() {
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FreeSpins_Item");
		yield return request;
		itemPrefab = request.asset as GameObject;
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FreeSpins_Boom");
		yield return request;
		boom = request.asset as GameObject;
		boom = (GameObject)Instantiate(boom);
		boom.SetActive(false);
	}

	void Awake() {
		popUp = GetComponent<Popup>();
		popUp.hideScale = new Vector3(0.65f,0.65f,1f);
		// Rows are built on demand from datas through these callbacks rather than all at once.
		virtualList.requestItem = new ReqeustItem(RequestItem);
		virtualList.releaseItem = new ReleaseItem(ReleaseItem);
		Button btnClose = transform.Find("Container/Body/Head/Close").GetComponent<Button>();
		btnClose.onClick.AddListener(Hide);
		sendAll.onClick.AddListener(OnSendAllClick);
		getAll.onClick.AddListener(OnGetAllClick);
	}

	/// <summary>
	/// List index 0 maps to the extra row and index n to datas[n-1]; e.g. itemCount 4 with three
	/// entries yields the extra row, then datas[0], datas[1] and datas[2]. The extra row's Init
	/// receives this panel or null, which only signals whether it is collectable.
	/// </summary>
	Transform RequestItem(int index) {
		index --;
		if (index == -1) {
			Boom.SetActive(true);
			IFreeSpinsItem item = Boom.GetComponent<IFreeSpinsItem>();
			item.Init(canGetBoom ? this : null);
			item.GetBtnClick += HandleGetBtnClick;
			return Boom.transform;
		} else {
			if (index > datas.Length) return null;
			GameObject go = ItemPool.Retrive();
			IFreeSpinsItem item = go.GetComponent<IFreeSpinsItem>();
			item.Init(datas[index]);
			item.GetBtnClick += HandleGetBtnClick;
			item.SendBtnClick += HandleSendBtnClick;
			return go.transform;
		}
	}
	/// <summary>
	/// Rows are told apart by GameObject name: pooled entries return to the pool and lose both
	/// handlers, while the extra row stays alive and loses only its get handler, so re-requesting
	/// it does not stack subscriptions.
	/// </summary>
	void ReleaseItem(Transform item, int index) {
		if (item.name.Contains("Item") ) {
			ItemPool.Recycle(item.gameObject);
			item.GetComponent<IFreeSpinsItem>().GetBtnClick -= HandleGetBtnClick;
			item.GetComponent<IFreeSpinsItem>().SendBtnClick -= HandleSendBtnClick;
		}
		if (item.name.Contains("Boom")) {
			item.GetComponent<IFreeSpinsItem>().GetBtnClick -= HandleGetBtnClick;
		}
	}

	/// <summary>
	/// Guests get the friends panel instead, and their pending count is zeroed so the notice badge
	/// clears.
	/// </summary>
	void ShowPanle() {
        if (!Global.isGuest)
        {
            gameObject.SetActive(true);
            UpdateTili();
            StartCoroutine(ShowList());
        }
        else
        {
            _getNum = 0;
            EventCenter.Invoke("UpdateNoticeNum");
            UIFriends.Show(null, false);
        }
	}
	/// <summary>
	/// The request starts before the show animation so both run together; if InitData already
	/// filled datas, the cached list is reused. On a failed reply it stops before itemCount is set,
	/// leaving the list empty.
	/// </summary>
	IEnumerator ShowList() {
		HTTPOperation httpOperation = null;
		if (datas == null) {
			httpOperation = HTTP.Submit("userfriend/list/");
		}
		BackInfo bInfo = new BackInfo(name);
		bInfo.close = Hide;
		EventCenter.Invoke("WindowChange", bInfo);
		yield return StartCoroutine(popUp.Show(false));
		if (datas == null) {
			loading.SetActive(true);
			yield return StartCoroutine(httpOperation);
			loading.SetActive(false);
			LitJson.JsonData json = httpOperation.GetJsonData();
			if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) {
				yield break;
			}
			timeCanGetSpins = JsonUtils.GetInt(json, "expire", 24);
			maxTiliCanGet = JsonUtils.GetInt(json, "max", 50);
			canGetBoom = JsonUtils.GetInt(json, "free", 0) == 1;
			ParseData(json["list"]);
		}
		// One extra slot for the leading row; releasing inactive rows is enabled only above 40
		// entries.
		virtualList.itemCount = datas.Length + 1;
		virtualList.deactiveRelease = datas.Length > 40;
	}
	/// <summary>
	/// Replaces datas wholesale and re-enables the bulk buttons that HidePanel hid; an empty list
	/// gives a zero-length array.
	/// </summary>
	void ParseData(LitJson.JsonData json) {
		sendAll.gameObject.SetActive(true);
		getAll.gameObject.SetActive(true);
		int len = json.Count;
		datas = new FreeSpinsData[len];
		if (len > 0) {
			for (int i = 0; i < len; i ++) {
				FreeSpinsData data = new FreeSpinsData();
				data.Parse(json[i]);
				datas[i] = data;
			}
		}
	}
	IEnumerator HidePanel() {
		BackInfo bInfo = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", bInfo);
		yield return StartCoroutine(popUp.Hide(false));
		sendAll.gameObject.SetActive(false);
		getAll.gameObject.SetActive(false);
		Boom.SetActive(false);
		loading.SetActive(false);
		// Recount before datas is cleared so getNum reflects what is still pending after this
		// session.
		if (datas != null)
			UpdateGetNum();
		EventCenter.Invoke("UpdateNoticeNum");
		datas = null;
		virtualList.ClearList();
	}
	/// <summary>
	/// Shows a tip unless at least one entry is sendable; otherwise builds puid from the sendable
	/// uids, e.g. uids 7 and 9 give "7,9", and collects their platform ids for the dialog.
	/// </summary>
	void OnSendAllClick() {
		int i = 0;
		for (; i < datas.Length; i ++) {
			if (datas[i].send == 1) {
				break;
			}
		}
		if (i == datas.Length) {
			TopTip.Show(Language.GetText("UI.FreeSpins.CanNotSend"));
			return;
		}
		puid = string.Empty;
		List<string> ids = new List<string>();
		foreach (FreeSpinsData data in datas) {
			if (data.send == 1) {
				if (string.IsNullOrEmpty(puid)) {
					puid = data.uid.ToString();
				} else {
					puid = string.Format("{0},{1}", puid, data.uid.ToString());
				}
				ids.Add(data.platformUid);
			}
		}
		FacebookDelegate.SendSpins(ids, new SendSpinsCallback(OnSendAllSpinsCallback));
	}
	void OnSendAllSpinsCallback(string result, IEnumerable<string> to, string requestId) {
		if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(puid)) {
			StartCoroutine(ClickSendAll());
		}
	}
	IEnumerator ClickSendAll() {
		if (string.IsNullOrEmpty(puid)) yield break;
		WWWForm form = new WWWForm();
		form.AddField("puid", puid);
		loading.SetActive(true);
		HTTPOperation httpOperation = HTTP.Submit("userfriend/send/", form);
		yield return StartCoroutine(httpOperation);
		loading.SetActive(false);
		LitJson.JsonData json = httpOperation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) {
			if (popUp.gameObject.activeInHierarchy)
				NetUtils.BadNetwork();
			yield break;
		}
		// Success clears the send flag on every entry.
		foreach (FreeSpinsData data in datas) {
			data.send = 0;
		}
	}
	void OnGetAllClick() {
		if (Global.wheelData.energy >= Global.wheelData.maxTili) {
			UIFreeSpinsMax.Show();
			return;
		}
		StartCoroutine(ClickGetAll());
	}
	IEnumerator ClickGetAll() {
		int askCount = 0;
		string puid = null;
		foreach (FreeSpinsData data in datas) {
			if (data.get == 1) {
				if (string.IsNullOrEmpty(puid)) {
					puid = data.uid.ToString();
				} else {
					puid = string.Format("{0},{1}", puid, data.uid.ToString());
				}
				askCount ++;
			}
		}
		// The extra row is requested as uid 0, appended last, e.g. "7,9,0", and counted in
		// askCount.
		if (canGetBoom) {
			if (string.IsNullOrEmpty(puid)) {
				puid = 0.ToString();
			} else {
				puid = string.Format("{0},{1}", puid, 0);
			}
			askCount ++;
		}
		if (string.IsNullOrEmpty(puid)) {
			TopTip.Show(Language.GetText("UI.FreeSpins.CanNotGet"));
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("puid", puid);
		loading.SetActive(true);
		HTTPOperation httpOperation = HTTP.Submit("userfriend/get/", form);
		yield return StartCoroutine(httpOperation);
		loading.SetActive(false);
		LitJson.JsonData json = httpOperation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) {
			if (popUp.gameObject.activeInHierarchy)
				NetUtils.BadNetwork();
			yield break;
		}
		// The succ field lists the uids actually granted; fewer than asked sets isBeyond, so
		// UpdateTili shows the max notice instead of the gain. Values that fail to parse are
		// logged and skipped.
		string succString = JsonUtils.GetString(json, "succ", string.Empty);
		if (string.IsNullOrEmpty(succString)) yield break;
		string[] succ = succString.Split(',');
		int count = succ.Length;
		List<int> succList = new List<int>();
		for (int i = 0; i < count; i ++) {
			try {
				succList.Add(System.Convert.ToInt32(succ[i]));
			} catch (System.Exception e) {
				Debug.Log(e);
			}
		}
		if (succList.Count < askCount) {
			isBeyond = true;
		} else {
			isBeyond = false;
		}
		UpdateTili(JsonUtils.GetInt(json, "tili", 0));
		// Only uids listed in succ are cleared, and uid 0 among them marks the extra row
		// collected.
		foreach (FreeSpinsData data in datas) {
			if(succList.Contains(data.uid)) {
				data.get = 0;
			}
		}
		if (succList.Contains(0)) {
			canGetBoom = false;
			Boom.GetComponent<IFreeSpinsItem>().UpdateState(SpinsChangeType.Get);
		}
	}
	/// <summary>
	/// Looks up the platform id for the uid; puid is set only when one is found, so otherwise no
	/// dialog opens.
	/// </summary>
	void HandleSendBtnClick(int id) {
		puid = string.Empty;
		string fUid = string.Empty;
		foreach (FreeSpinsData data in datas) {
			if (data.uid == id) {
				fUid = data.platformUid;
			}
		}
		if (!string.IsNullOrEmpty(fUid)) {
			puid = id.ToString();
			FacebookDelegate.SendSpins(new string[]{fUid}, new SendSpinsCallback(OnSendSpinsCallback));
		}
	}
	void OnSendSpinsCallback(string result, IEnumerable<string> to, string requestId) {
		if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(puid)) {
			WWWForm form = new WWWForm();
			form.AddField("puid", puid);
			HTTPOperation httpOperation = HTTP.Submit("userfriend/send/", form);
			// puid holds a single uid here, so it parses back to the id whose send flag gets
			// cleared.
			StartCoroutine(Interact(httpOperation, int.Parse(puid), SpinsChangeType.Send));
		}
	}
	void HandleGetBtnClick(int id) {
		WWWForm form = new WWWForm();
		form.AddField("puid", id);
		HTTPOperation httpOperation = HTTP.Submit("userfriend/get/", form);
		StartCoroutine(Interact(httpOperation, id, SpinsChangeType.Get));
	}
	/// <summary>
	/// Shared by single get and send: on ret 0 it clears the matching flag on the first entry with
	/// that uid, or for id 0 updates the extra row, and for gets refreshes energy from the tili
	/// field. Failures show the network notice only while the popup is visible.
	/// </summary>
	IEnumerator Interact(HTTPOperation http, int id, SpinsChangeType type) {
		loading.SetActive(true);
		yield return StartCoroutine(http);
		loading.SetActive(false);
		LitJson.JsonData json = http.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) {
			if (popUp.gameObject.activeInHierarchy)
				NetUtils.BadNetwork();
			yield break;
		}
		if (id != 0) {
			foreach (FreeSpinsData data in datas) {
				if (data.uid == id) {
					switch (type) {
					case SpinsChangeType.Get:
						data.get = 0;
						break;
					case SpinsChangeType.Send:
						data.send = 0;
						break;
					}
					break;
				}
			}
		} else {
			if (type == SpinsChangeType.Get)
				canGetBoom = false;
			Boom.GetComponent<IFreeSpinsItem>().UpdateState(type);
		}
		if (type == SpinsChangeType.Get) {
			UpdateTili(JsonUtils.GetInt(json, "tili", 0));
		}
	}
	/// <summary>
	/// Returns when energy is unchanged; otherwise shows the max notice once, resetting isBeyond,
	/// or the gain, e.g. energy 10 and newTili 15 shows +5, then raises AddEnergy with the new
	/// value.
	/// </summary>
	public void UpdateTili(int newTili) {
		if (newTili == Global.wheelData.energy)
			return;
		if (isBeyond) {
			UIFreeSpinsMax.Show();
			isBeyond = false;
		} else {
			UIFreeSpinsAdd.Show(newTili - Global.wheelData.energy);
		}
		EventCenter.Invoke("AddEnergy", Utils.Hash(
			"energy", newTili));
		UpdateTili();
	}
	public void UpdateTili() {
		tili.text = Global.wheelData.energy.ToString();
	}
	bool isBeyond = false;

	public void InviteFriends() {
		Hide();
		UIFriends.Show(null, false);
	}

	static HTTPCallback wb;
}
