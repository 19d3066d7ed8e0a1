/*
 * Runs the first-purchase offer window. init routes "FirstPay" events to show, and instantiate
 * loads the window prefab once into the static mInstance and starts its countdown. showPanel opens
 * the popup, waits for payment data and fills in the first FirstPay shop item, keeping it in the
 * static shopData for BuyDelegate. The static time is shared by the running countdown, OnSuccess
 * and any new TimeCount call, so writing it changes the running timer. Status is sent out through
 * "ActivitiesUpdate" events on load, on open and after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UIFirstPay : MonoBehaviour
{

	public static UIFirstPay mInstance = null;//初始化的一个实例
	public static Popup popUp;
	bool haveShow = false;
	/// <summary>
	/// Starts true, turns false while the countdown ticks, and goes back to true after its last
	/// second or when OnSuccess runs.
	/// </summary>
	public static bool isTimeOut = true;
	/// <summary>
	/// BuyDelegate copies this into PaymentData._saveSourceKey just before a purchase starts.
	/// </summary>
	public static string source = string.Empty;

	public UpdatePayIcon updatePayIcon;

	public GameObject loading;

    public static void init(){
		EventCenter.AddListener("FirstPay", show);//注册监听事件
	}

	bool _hasOpenFormAct = false;
	/// <summary>
	/// Reports true while no instance exists. Otherwise it is true only after show received a table
	/// with a "remainTime" key. showPanel sends its negation as the "claim" flag.
	/// </summary>
	public static bool hasOpenFromAct {
		get {
			if (mInstance == null) return true;
			return mInstance._hasOpenFormAct;
		}
	}

	public static void instantiate(object date){//实例化
		CoroutineProxy.Start(Init(date));
	}

 	/// <summary>
 	/// The prefab is loaded and instantiated only on the first call; later calls reuse mInstance.
 	/// data must be a boxed int of remaining seconds, because TimeCount casts it directly.
 	/// </summary>
 	private static IEnumerator Init(object data){
		if (mInstance == null) {
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FirstPay");
			yield return request;
			GameObject prefabs = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(prefabs) as GameObject;
			mInstance = go.GetComponent<UIFirstPay>();
		}

		mInstance.StartCoroutine(mInstance.TimeCount(data));
		EventCenter.Invoke("ActivitiesUpdate", Utils.Hash("id","firstPay","done",false,"claim",true));
	}

	static ShopListItem shopData;
	static int time = 0;

	ShopType skipType;

	/// <summary>
	/// show dereferences mInstance, so Init must already have finished. data must be a Hashtable.
	/// </summary>
	public static void show(object data){
		Hashtable info = (Hashtable) data;
	
		if(info.ContainsKey("skipType")){
			// The value is unboxed as int before the enum cast, so "skipType" must hold an int.
			// Without the key the shop tab choice in More falls back to Energy.
			mInstance.skipType = (ShopType) (int)info["skipType"];
		}else{
			mInstance.skipType = ShopType.Energy;
		}

		if (info.ContainsKey("remainTime")) {
			ReportOpen();
			mInstance._hasOpenFormAct = true;
		}

		CoroutineProxy.Start(mInstance.showPanel());
	}

	IEnumerator showPanel(){
		// Falls back to a child lookup when the serialized field was left empty.
		if(updatePayIcon == null){
			updatePayIcon = GetComponentInChildren<UpdatePayIcon>();
		}

		updatePayIcon.UpdateIcon(Global.userData.payType);

		popUp = transform.FindChild("Container").GetComponent<Popup>();
		CoroutineProxy.Start(popUp.Show(true));	
		EventCenter.Invoke("ActivitiesUpdate", Utils.Hash("id","firstPay","done",false,"claim",!hasOpenFromAct));

		GameObject diamond = transform.FindChild("Container/Body/Button/diamond").gameObject;
		diamond.SetActive(false);

		// Registers the window under the instance name, with CloseDelegate as the handler the
		// window system calls to close it.
		BackInfo info = new BackInfo(mInstance.name);
		info.close = CloseDelegate;
		EventCenter.Invoke("WindowChange", info);

		loading.SetActive(true);

		//等待支付服务器数据返回
		while (!PaymentData.IsDataBack(Global.userData.payType)) {
			yield return 0;
		}
		loading.SetActive(false);

		List<ShopListItem> list = null;
		list = PaymentData.GetItemList("other",Global.userData.payType);
		// Only the first item of type FirstPay is used. If there is none, nothing is filled in and
		// the static shopData keeps its earlier value.
		foreach(ShopListItem item in list){
			if(item.buyType == ShopType.FirstPay){
				shopData = item;
				GameObject officialPay = transform.FindChild("Container/Body/BackGround/MoneyOff").gameObject;
				GameObject localPay = transform.FindChild("Container/Body/BackGround/bluepayImg").gameObject;

				string currency = PaymentData.GetCurrency(Global.userData.payType);
				bool isLocalPay = false;
				// Local-payment art is shown only for a non-"official" pay type whose currency is
				// THB, IDR or VND. A language overlay appears only when the UI language matches
				// that currency, so THB with English shows the art without the Thai overlay. Every
				// other case falls through to the official art below.
				if(Global.userData.payType != "official"){
					if(currency == "THB" 
						|| currency == "IDR" 
						|| currency == "VND") {
						officialPay.gameObject.SetActive(false);
						localPay.gameObject.SetActive(true);
						switch(currency){
							case "THB":
								if(Language.CurrentLanguage == "Thai"){
									transform.FindChild("Container/Body/BackGround/bluepayImg/Thai").gameObject.SetActive(true);
								}
								break;
							case "IDR":
								if(Language.CurrentLanguage == "Indonesian"){
									transform.FindChild("Container/Body/BackGround/bluepayImg/Indonesian").gameObject.SetActive(true);
								}
								break;
							case "VND":
								if(Language.CurrentLanguage == "Vietnamese"){
									transform.FindChild("Container/Body/BackGround/bluepayImg/Vietnamese").gameObject.SetActive(true);
								}
								break;
						}
						isLocalPay = true;
					}
				}
				if(!isLocalPay){
					officialPay.gameObject.SetActive(true);
					localPay.gameObject.SetActive(false);
					officialPay.transform.FindChild("ixnelix").gameObject.SetActive(true);
				}
				
				Text buttonPrice = transform.FindChild("Container/Body/Button/Text").GetComponent<Text>();				
				Text moneyNum = transform.FindChild("Container/Body/BackGround/kuang/Goods/GoldNum").GetComponent<Text>();
				Text tiliNum = transform.FindChild("Container/Body/BackGround/kuang/Goods/SpinNum").GetComponent<Text>();
				buttonPrice.text = PaymentData.FormatPrice(item.price, Global.userData.payType);
				// The diamond icon hidden earlier is shown again only for one platform value.
				diamond.SetActive(Global.platform == Platform.Tencent);
				moneyNum.text = Utils.FormatNum(item.buyMoney);
				tiliNum.text = item.buyTili.ToString();
				
				RectTransform lengthOfObjs = transform.FindChild("Container/Body/BackGround/kuang/Goods").gameObject.GetComponent<RectTransform>();
				float width = lengthOfObjs.sizeDelta.x;
				// sizeDelta.x stays 0 until layout has sized the Goods box, so width is re-read
				// each frame. A width of 500 then gives a background of 200 by 60.
				while(width == 0){
					width = lengthOfObjs.sizeDelta.x;
					yield return 0;
				}
				RectTransform backGround = lengthOfObjs.parent.GetComponent<RectTransform>();
				backGround.sizeDelta = new Vector2(width * 0.4f , 60f);
				break;
			}
		}
	}

	IEnumerator TimeCount(object data){
		// time is static and is written before the early-exit check. A second call with a nonzero
		// value does not start a new loop; it resets the seconds left in the loop already running.
		// A call with 0 gets past the check, but its loop ends at once.
		time = (int)data;
		if (haveShow && time != 0) {
			yield break;
		}
		haveShow = true;
		int hours = (int)(time / 3600);
		int minute = (int)(time / 60);
		int second = (int)(time);
		int hourTen = (int)(hours / 10);
		int hourOne = (int)(hours % 10);
		int minuteTen = (int)((minute - hours * 60) / 10);
		int minuteOne = (int)((minute - hours * 60) % 10);
		int secondTen = (int)((second - minute * 60) / 10);
		int secondOne = (int)((second - minute * 60) % 10);
		Text hour1 = transform.FindChild("Container/Body/BackGround/Naozhong/num0/Text").GetComponent<Text>();
		Text hour2 = transform.FindChild("Container/Body/BackGround/Naozhong/num1/Text").GetComponent<Text>();
		Text minute1 = transform.FindChild("Container/Body/BackGround/Naozhong/num2/Text").GetComponent<Text>();
		Text minute2 = transform.FindChild("Container/Body/BackGround/Naozhong/num3/Text").GetComponent<Text>();
		Text second1 = transform.FindChild("Container/Body/BackGround/Naozhong/num4/Text").GetComponent<Text>();
		Text second2 = transform.FindChild("Container/Body/BackGround/Naozhong/num5/Text").GetComponent<Text>();

		// The value is decremented before each tick, so the first digits shown are one second
		// below the start. With time at 3725: hours are 1 and minutes 62, the minute digits come
		// from 62 − 60 = 2 and the second digits from 3725 − 3720 = 5, giving 01:02:05. Setting
		// time to 0 elsewhere ends the loop at the next check.
		while((time = time - 1) > 0){
			isTimeOut = false;
			hours = (int)(time / 3600);
			minute = (int)(time / 60);
			second = (int)(time);
			hourTen = (int)(hours / 10);
			hourOne = (int)(hours % 10);
			minuteTen = (int)((minute - hours * 60) / 10);
			minuteOne = (int)((minute - hours * 60) % 10);
			secondTen = (int)((second - minute * 60) / 10);
			secondOne = (int)((second - minute * 60) % 10);
			hour1.text = hourTen.ToString();
			hour2.text = hourOne.ToString();
			minute1.text = minuteTen.ToString();
			minute2.text = minuteOne.ToString();
			second1.text = secondTen.ToString();
			second2.text = secondOne.ToString();
			yield return new WaitForSeconds(1);
			// time is 1 only on the last pass, so isTimeOut turns true after the final second has
			// been displayed.
			if(time == 1){
                isTimeOut = true;
			}
		}
	}

	/// <summary>
	/// Hides the popup and sends "CloseWindow" with isCleanList set. More calls this before opening
	/// the shop.
	/// </summary>
	public void CloseDelegate(){
		CoroutineProxy.Start(popUp.Hide(true));
		BackInfo info = new BackInfo(mInstance.name);
		info.isCleanList = true;
		EventCenter.Invoke("CloseWindow",info);
	}

	/// <summary>
	/// Posts a "firstPay_click" report without a callback and stores the same subtype in
	/// PaymentData.
	/// </summary>
	static void ReportOpen() {
		WWWForm form = new WWWForm ();
		form.AddField ("type", "firstPay");
		form.AddField ("subType", "firstPay_click");
		HTTP.Submit ("report/unity", form, null);
		PaymentData._saveSubType = "firstPay_click";
	}

	/// <summary>
	/// Uses the pid of the item that showPanel stored in shopData, so the panel must have found a
	/// FirstPay item first.
	/// </summary>
	public void BuyDelegate(){
		PaymentData._saveSourceKey = source;
		ShopController.Pay(shopData.pid, Global.userData.payType,ShopType.FirstPay);
	}

	/// <summary>
	/// Closes the window only if it is currently visible, marks the activity done, and sets time to
	/// 0 so that any running countdown stops at its next check.
	/// </summary>
	public static void OnSuccess() {
		if (popUp != null && popUp.visible) {
			CoroutineProxy.Start(popUp.Hide(true));
			BackInfo info = new BackInfo(mInstance.name);
			info.isCleanList = true;
			EventCenter.Invoke("CloseWindow",info);
		}
		EventCenter.Invoke("ActivitiesUpdate", Utils.Hash("id","firstPay","done",true,"claim",false));
        time = 0;
		isTimeOut = true;
	}

	/// <summary>
	/// Opens shop tab 0 for a Money skip type and tab 1 for every other type, including the Energy
	/// default.
	/// </summary>
	public void More(){
		CloseDelegate();
		UIShop.Show(skipType == ShopType.Money? 0 : 1);
	}
}
