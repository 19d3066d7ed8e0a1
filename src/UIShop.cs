/*
 * Runs the shop window. Initialize loads the shop prefab and the pools for list rows, prop rows
 * and pay-type buttons, and must finish before Show is called. Show picks a tab and a pay type.
 * After that, each tab or pay-type change clears the virtual list, waits until PaymentData has
 * data for the pay type, and sets the item count. The list then asks OnRequestItem for rows and
 * gives them back through OnReleaseItem; both are keyed by listViewIndex, which only SetItemCount
 * assigns.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class UIShop : MonoBehaviour {

	/// <summary>
	/// Maps the current tab to a category string: tab 0 gives "tili", 1 gives "money" and 3 gives
	/// "diamond", while tab 2 or any other index gives null.
	/// </summary>
	public static string itemType {
		get {
			string rsp = null;
			switch (uiShop.tabIndex) {
				case 0:
					rsp =  "tili";
					break;
				case 1:
					rsp = "money";
					break;
				case 3:
					rsp = "diamond";
					break;
			}
			return rsp;
		}
	}

	public static string payType{
		get {
			return uiShop._payType;
		}
		set {
			uiShop._payType = value;
		}
	}

	public static bool isActive {
		get {
			return root.activeInHierarchy;
		}
	}

	private static GameObject root;
	private static Popup popup;

	private static UIShop uiShop;

	public UISHopHead head;
	public UIShopTitles titles;
	public UIShopTypes buyTypes;
	public Transform listContent;
	public Transform typeContent;
	public TabGroup tabGroup;
	public GameObject tabBtnDiamond;
	public GameObject loading;
	public Transform itemDesc;

	private VirtualList list;
	private int tabIndex;
	private string _payType;
	/// <summary>
	/// Stays -1 until SetItemCount runs, so rows requested before any data has loaded come back
	/// null.
	/// </summary>
	private int listViewIndex = -1;

	void Awake () {

		if (Global.platform != Platform.Tencent && tabBtnDiamond != null) {
			tabBtnDiamond.SetActive(false);
		}
		// Awake runs inside the Instantiate call in Initialize, before root and popup are assigned
		// there, so clearing them here does not drop the new instance.
		OnLogout ();
		tabIndex = 0;
		_payType = "official";
		list = GetComponentInChildren<VirtualList> ();
		list.requestItem = new ReqeustItem (OnRequestItem);
		list.releaseItem = new ReleaseItem (OnReleaseItem);
		oc = GetComponent<ObjectCache> ();
		Global.assets.shopSprites = oc;
	}

	private ObjectPool listPool;
	private ObjectPool propPool;
	private ObjectPool typePool;

	private ObjectCache oc;

	/// <summary>
	/// Builds the row at index. It chooses the category from listViewIndex, reads that category's
	/// items for the current pay type, and takes a row from the prop pool for index 2 or from the
	/// list pool otherwise. An index at or past the item count is logged and yields null.
	/// </summary>
	private Transform OnRequestItem (int index) {
		string type = null;
		switch(listViewIndex) {
		case 0:
			type = "money";
			break;
		case 1:
			type = "tili";
			break;
		case 2:
			type = "item";
			break;
		case 3:
			type = "diamond";
			break;
		default:
			return null;
		}
		oc = GetComponent<ObjectCache> ();
		List<ShopListItem> list = PaymentData.GetItemList (type, payType);
		if (list.Count <= index) {
			Debug.LogError (string.Format ("No item list. list Count: {0}    Index:{1}", list.Count, index));
			return null;
		}
		UIShopListItem item = null;
		switch (listViewIndex) {
		case 0:
		case 1:
            item = listPool.Retrive().GetComponent<UIShopListItem>();
			break;
		case 2:
            item = propPool.Retrive().GetComponent<UIShopListItem>();
			break;
		case 3:
            item = listPool.Retrive().GetComponent<UIShopListItem>();
			break;
		default:
			return null;
		}

		item.InitData (list[index], oc.getSprite(list[index].image));
		return item.transform;
	}

	/// <summary>
	/// Each row has to go back to the pool it came from, so this uses the same listViewIndex
	/// mapping as OnRequestItem.
	/// </summary>
	private void OnReleaseItem (Transform item, int index){
		switch (listViewIndex) {
		case 0:
		case 1:
			listPool.Recycle(item.gameObject);
			break;
		case 2:
			propPool.Recycle(item.gameObject);
			break;
		case 3:
			listPool.Recycle(item.gameObject);
			break;
		}
	}

	// Use this for initialization
	void Start () {
		tabGroup.onChanged = OnTabChange;
		uiShop.loading.SetActive (false);
	}

	void OnTabChange (int index) {
		if (index < 0) return;
		tabIndex = index;
		head.ChangeTab (index);
		titles.ChangeTab (index);
		StartCoroutine(HideAndShowPande());
	}

	/// <summary>
	/// Hides the panel, clears the rows while it is hidden, then shows it again. The loading
	/// indicator stays on, checked once per frame, until data for the current pay type is back.
	/// </summary>
	IEnumerator HideAndShowPande () {
		yield return StartCoroutine (popup.HidePanel ());
		list.ClearList ();
		yield return StartCoroutine(popup.ShowPanel());
		loading.SetActive (true);
		while (!PaymentData.IsDataBack (payType)) {
			yield return 0;
		}
		loading.SetActive (false);
		SetItemCount ();
	}

	public void OnTypeChange (string payType) {
		StartCoroutine (ChangePayType(payType));
	}

	IEnumerator ChangePayType (string payType) {
		if (_payType.Equals (payType)) {
			yield break;
		}
		_payType = payType;
		list.ClearList ();
		buyTypes.ChangeBuyType (payType);
		loading.SetActive (true);
		while (!PaymentData.IsDataBack (payType)) {
			yield return 0;
		}
		loading.SetActive (false);
		SetItemCount ();
	}

	private void SetItemCount () {
		string type = null;
		switch (tabIndex) {
		case 0:
			type = "money";
			break;
		case 1:
			type = "tili";
			break;
		case 2:
			type = "item";
			break;
		case 3:
			type = "diamond";
			break;
		default:
			return;
		}
		list.itemCount = PaymentData.GetItemList (type, payType).Count;
		// Set after the count so the list view index follows the tab just loaded; for a tab index
		// outside 0 to 3 neither value changes.
		listViewIndex = tabIndex;
	}

	public static IEnumerator Initialize () {
		if (root != null) {
			yield break;
		}
		ResourceRequest request = Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_Shop");
		yield return request;
		root = Instantiate (request.asset as GameObject);
		root.name = "UI_Shop";
		popup = root.transform.FindChild ("Container").GetComponent<Popup> ();
		uiShop = root.GetComponent<UIShop> ();

		request = Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_ShopListItem");
		yield return request;
        uiShop.listPool = new ObjectPool(request.asset as GameObject, 8, false, 6);

        request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_ShopListProp");
		yield return request;
        uiShop.propPool = new ObjectPool(request.asset as GameObject, 3, false, 2);

        request = Resources.LoadAsync<GameObject>("Prefabs/UI/PayTypeBtn");
		yield return request;
        uiShop.typePool = new ObjectPool(request.asset as GameObject, 7, true, 5);

	}

	public static void Show (int pType = 1) {
		// Opens only when no wheel status is set and the camera is in one of the listed play,
		// island or pet states; otherwise the call is ignored.
		if (WheelButton.mStatus > 0 || (Global.camera.status != CameraStatus.Play && Global.camera.status != CameraStatus.ToPlay && Global.camera.status != CameraStatus.Island && Global.camera.status != CameraStatus.ToIsland && Global.camera.status != CameraStatus.Island2Pet && Global.camera.status != CameraStatus.Pet2Island && Global.camera.status != CameraStatus.Pet)) {
			return;
		}
		// Resetting to -1 first makes the next assignment differ from the current value even when
		// pType is already selected; OnTabChange ignores the negative index.
		uiShop.tabGroup.selectedIndex = -1;
		uiShop.tabGroup.selectedIndex = pType;
		uiShop.tabIndex = pType;
		ReportOpen ();
		CoroutineProxy.Start (popup.Show (false));
		uiShop.head.ChangeTab (pType);
		uiShop.titles.ChangeTab (pType);
		uiShop.InitPayType ();
		CoroutineProxy.Start (uiShop.InitTypeList ());
		// The description popup moves under the shop root while the shop is open, and _Hide moves
		// it back under the titles.
		uiShop.itemDesc.SetParent (uiShop.transform);
		BackInfo info = new BackInfo (uiShop.name);
		info.close = _Hide;
		EventCenter.Invoke ("WindowChange", info);
	}

	/// <summary>
	/// Chooses the pay type. Without a SIM it is forced to "official" and saved to user data.
	/// Otherwise the saved choice wins, then the first known type containing "sms"; if nothing
	/// matches, _payType keeps its value.
	/// </summary>
	void InitPayType () {
		if (!Global.userData.isSimAvailiable) {
			_payType = "official";
			Global.userData.payType = "official";
			return;
		}
		if (!string.IsNullOrEmpty (Global.userData.payType)) {
			_payType = Global.userData.payType;
			return;
		}

        if (PaymentData.types == null) return;
        foreach (string key in PaymentData.types)
        {
            if (key.Contains("sms"))
            {
                _payType = key; return;
            }
        }
        return;
	}

	IEnumerator InitTypeList () {
		typePool.Recycle ();
		// Waits frame by frame for the pay types. With only one type, the list gets the taller
		// height of 610 and no buttons are made.
		while (PaymentData.types == null || PaymentData.types.Length <= 0) {yield return 0;}
		RectTransform rect = listContent.parent.parent as RectTransform;
		if (PaymentData.types.Length == 1) {
			rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 610);
			yield break;
		}
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 536);
		ObjectCache oc = GetComponent<ObjectCache> ();
		foreach (string key in PaymentData.types) {
			PayTypeBtn btn = typePool.Retrive ().GetComponent<PayTypeBtn> ();
			if (key.Equals("official")) {
				btn.InitData(oc.getSprite("android"), "official");
			} else {
				btn.InitData(oc.getSprite(key), key);
			}
			btn.transform.SetParent (typeContent, false);
		}
		buyTypes.ChangeBuyType (payType);
	}

	static void ReportOpen () {
		WWWForm form = new WWWForm ();
		form.AddField ("type", "openPay");
		// The tab is reported one-based, so tab 0 is sent as 1; the reply is ignored.
		form.AddField ("_Tab", uiShop.tabIndex + 1);
		HTTP.Submit ("report/unity", form, delegate (JsonData ret) {return;});
	}

	public static void ShowSpinTab () {
		Show (1);
	}

	public void Hide () {
		_Hide ();
	}

	public static void _Hide () {
		CoroutineProxy.Start (popup.Hide (true));
		uiShop.itemDesc.SetParent (uiShop.titles.transform, true);
		BackInfo info = new BackInfo (uiShop.name);
		EventCenter.Invoke ("CloseWindow", info);
	}

	private static void OnLogout () {
		root = null;
		popup = null;
	}
}
