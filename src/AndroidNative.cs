/*
 * Bridges Unity to the Android activity and its plugin classes through AndroidJavaClass and
 * AndroidJavaObject calls. Static methods push requests into Java: device info, sharing, billing,
 * card and SMS payments, and push registration. Instance methods each take one string and forward
 * it to EventCenter, ShopController or NetUtils. Init fills the shared static device fields once,
 * first with Unity or fixed defaults and then, on Android, with values parsed from a JSON string
 * the activity returns. Awake hooks DisposePush to the GameStart event.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class AndroidNative : MonoBehaviour
{
	#region Public variables

	/// <summary>
	/// Shared device fields written by Init and read through NativeInterface; they hold their
	/// initial values (null here) until Init runs.
	/// </summary>
	public static string deviceName=null;
	public static string deviceVersion;
	public static string deviceModel;
	public static string language;
	public static string currencySymbol;
	public static string macAddress;
	#endregion

	#region Private variables
	/// <summary>
	/// Starts as SystemInfo.deviceUniqueIdentifier in Init and is replaced only by a non-empty id
	/// from the native side.
	/// </summary>
	public static string deviceId;
	/// <summary>
	/// Guards Init so device info is fetched at most once; it is set before the native call, so a
	/// call that throws is not retried.
	/// </summary>
	static bool isInitialized=false;
	/// <summary>
	/// Same once-only guard for BluePayInit.
	/// </summary>
	static bool isBluePayInited=false;

	#endregion

	#region Monobehaviour functions

	/// <summary>
	/// Only on Android, registers DisposePush to run when the GameStart event fires.
	/// </summary>
	void Awake()
	{
		if (Utils.IsAndroid())
		{
			EventCenter.AddListener("GameStart", DisposePush);
		}
	}

	public static void Init()  
	{
		if (isInitialized)
		{
			return;
		}
		// Set first so that repeated calls return at once, including the one GetSystemLanguage
		// makes.
		isInitialized = true;
		
		// Defaults used off Android, where they remain as set; in the editor, for example,
		// language stays "EN" and macAddress stays empty. On Android each is overwritten below.
		deviceName = SystemInfo.deviceName;
		deviceVersion = "4";
		language = "EN";
		currencySymbol = "$";
		macAddress = string.Empty;
		deviceId = SystemInfo.deviceUniqueIdentifier;      
		if (Utils.IsAndroid())
		{

			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Each read below passes string.Empty as its fallback, so a missing key replaces the
			// default above with an empty string, deviceId excepted.
			string paramJson = jo.Call<string>("getDiveceInfo");
			Debug.Log("android info:"+paramJson);
			JsonData jd = JsonMapper.ToObject(paramJson);
			deviceName = JsonUtils.GetString(jd, "deviceName", string.Empty);
			// deviceVersion is read from the "deviceVersion" key.
			deviceVersion = JsonUtils.GetString(jd, "deviceVersion", string.Empty);
			deviceModel = JsonUtils.GetString(jd, "deviceModel", string.Empty);
			language = JsonUtils.GetString(jd, "Language", string.Empty);
			currencySymbol = JsonUtils.GetString(jd, "currencySymbol", string.Empty);

			string id=JsonUtils.GetString(jd, "deviceId", string.Empty);
			// deviceId keeps the Unity identifier unless the native side supplies a non-empty one.
			if(!string.IsNullOrEmpty(id))deviceId=id;
			macAddress = jo.Call<string>("GetMacAddr");
			
			//simcard information
			if(Global.platform == Platform.Dev)
			{
				// SIM details are copied into the user data only for the Dev platform value; other
				// builds leave them untouched.
				Global.userData.isSimAvailiable = JsonUtils.GetBool(jd, "isSimAvailiable", false);
				Global.userData.subscriberId = JsonUtils.GetString(jd, "subscriberId", string.Empty);
				Debug.Log("Language:" + language);
				Debug.Log("isSimAvailiable: " + Global.userData.isSimAvailiable);
				Debug.Log("subscriberId: " + Global.userData.subscriberId);
			}
		}
	}
	#endregion
	
	#region Native functions

	public static void ShareText(string subject, string body)
	{
		if (Utils.IsAndroid())
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Hands subject and body to the activity's shareText; off Android nothing happens.
			jo.Call("shareText", subject,body);
		}
	}

	public static void PaymentInit()
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Unity PaymentInit]");
			bool debug=true;
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The debug flag passed with the public key is fixed to true.
			jo.Call("init",Config.Base64EncodedPublicKey,debug);
		}
	}

	public static void SetupPayment()
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Unity SetupPayment]");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("setup");
		}
	}
	
	public static void QueryProductInfo(string[] ids)
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Unity QueryProductInfo]"+string.Join(",", ids));
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Ids travel as one comma-joined string; for example {"a","b"} becomes "a,b".
			jo.Call("loadProductList", string.Join(",", ids));
		}
	}

	/// <summary>
	/// Parses the reply as JSON and raises ProductInfoBack with the JsonData; malformed JSON throws
	/// in JsonMapper before the event fires.
	/// </summary>
	public void OnProductInfoBack(string param)
	{
		Debug.Log("[Unity OnProductInfoBack]" + param);
		EventCenter.Invoke("ProductInfoBack", JsonMapper.ToObject(param));
	}

	public void OnMessage(string message)
	{
		Debug.Log("[Unity]OnMessage Param:" + message);
	}

	public static void Buy(string orderId, string sku)
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Unity Buy]orderId:"+orderId+",sku:"+sku);
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Sends order id, sku, the user's uid as a string and the channel; PayGoogle makes the
			// same call from Hashtable values.
			jo.Call("makePurchase", orderId, sku, Global.userData.uid.ToString(),Global.userData.channel);
		}
	}

	public static void BluePayInit(){
		if (Utils.IsAndroid())
		{
			// The flag is set only inside the Android branch, so other platforms never mark the
			// plugin as initialized.
			if(isBluePayInited)return;
			isBluePayInited=true;
			AndroidJavaClass bluepay = new AndroidJavaClass("com.brarolia.bulepaylibrary.BluePayPlugin");
			bluepay.CallStatic("init");
		}
	}

	/// <summary>
	/// Returns silently unless both orderId and sku keys exist; the values are cast to string, so a
	/// non-string value throws InvalidCastException.
	/// </summary>
	public static void PayGoogle(Hashtable ht)
	{
		if(!ht.ContainsKey("orderId") ||
		   !ht.ContainsKey("sku"))
		{
			return;
		}
		string orderId=(string)ht["orderId"];
		string sku=(string)ht["sku"];
		Debug.Log("[Unity Buy]orderId:"+orderId+",sku:"+sku);
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("makePurchase", orderId, sku, Global.userData.uid.ToString(),Global.userData.channel);
	}

	public static void PayCashCard(Hashtable ht){
		// All six keys must be present or nothing is sent; each value is cast to string and passed
		// in this order to payByCashcard.
		if(!ht.ContainsKey("customId") ||
		!ht.ContainsKey("transactionId") ||
		!ht.ContainsKey("propsName") ||
		!ht.ContainsKey("publisher") ||
		!ht.ContainsKey("cardNo") ||
		!ht.ContainsKey("serialNo"))
		{
			return;
		}
		string customId=(string)ht["customId"];
		string transactionId=(string)ht["transactionId"];
		string propsName=(string)ht["propsName"];
		string publisher=(string)ht["publisher"];
		string cardNo=(string)ht["cardNo"];
		string serialNo=(string)ht["serialNo"];
		
		AndroidJavaClass bluepay = new AndroidJavaClass("com.brarolia.bulepaylibrary.BluePayPlugin");
		bluepay.CallStatic("payByCashcard", customId, transactionId, propsName, publisher, cardNo, serialNo);
	}

	public static void PayMSM(Hashtable ht){
		if(!ht.ContainsKey("transactionId") ||
		   !ht.ContainsKey("currency") ||
		   !ht.ContainsKey("price") ||
		   !ht.ContainsKey("smsId") ||
		   !ht.ContainsKey("propsName") ||
		   !ht.ContainsKey("isShowDialog"))
		{
			return;
		}
		string transactionId=(string)ht["transactionId"];
		string currency=(string)ht["currency"];
		string price=(string)ht["price"];
		// smsId must be a boxed int and isShowDialog a boxed bool, or these unboxing casts throw;
		// price and currency stay strings.
		int smsId=(int)ht["smsId"];
		string propsName=(string)ht["propsName"];
		bool isShowDialog=(bool)ht["isShowDialog"];
		AndroidJavaClass bluepay = new AndroidJavaClass("com.brarolia.bulepaylibrary.BluePayPlugin");
		bluepay.CallStatic("payBySMS",transactionId, currency, price, smsId, propsName,isShowDialog);
	}

	public void OnBluePayCallBack(string backCode)
	{
		// The raw code string is passed unchanged.
		ShopController.BluePayCallback(backCode);
	}

	public void OnTransactionComplete(string param)
	{
		Debug.Log("[Unity OnTransactionComplete]" + param);
		
		// Unlike the cancel and failure handlers, this sends the parsed JSON as payload and does
		// not raise LoadingActive.
		EventCenter.Invoke("PaymentDelivery", JsonMapper.ToObject(param));
	}

	/// <summary>
	/// param is ignored; this handler and OnTransactionFailed each raise their own event and then
	/// LoadingActive with false.
	/// </summary>
	public void OnTransactionCanceled(string param)
	{
		Debug.Log("[Unity OnTransactionCanceled]");
		EventCenter.Invoke("TransactionCanceled");
		EventCenter.Invoke("LoadingActive",false);
	}

	public void OnTransactionFailed(string param)
	{
		Debug.Log("[Unity OnTransactionFailed]");
		EventCenter.Invoke("TransactionFailed");
		EventCenter.Invoke("LoadingActive",false);
	}

	public void Log(string message)
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Android]" + message);
		}
	}
	
	public static void FinishTransaction(string pid)
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("[Unity FinishTransaction]pid:" + pid);
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Asks the activity to consume the given purchase id.
			jo.Call("consume", pid);
		}
	}
	
	/// <summary>
	/// Reads regId from the JSON and posts it as the token field to report/token/; an empty or
	/// missing regId sends nothing.
	/// </summary>
	public void ReportRegId(string json)
	{
		if (Utils.IsAndroid())
		{
			Debug.Log("ReportRegId:" + json);
			JsonData jd = JsonMapper.ToObject(json);
			string token = JsonUtils.GetString(jd, "regId", string.Empty);

			if (!string.IsNullOrEmpty(token))
			{
				WWWForm form = new WWWForm();
				form.AddField("token", token);
				HTTP.Submit("report/token/",form);
			}
		}
	}
	
	/// <summary>
	/// Chooses the push route by Global.platform. One platform value calls the activity's
	/// registerXG with the account. Every other value calls the plugin's static register, and
	/// account is not used.
	/// </summary>
	public static void RegisterGcm(string account)
	{
		if (Utils.IsAndroid())
		{
			if(Global.platform == Platform.Tencent)
			{
				Debug.Log("[Unity RegisterXG]" + account );
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("registerXG",account);
			}else{
				Debug.Log("[Unity RegisterGcm]");
				AndroidJavaClass unitygcm = new AndroidJavaClass("com.brarolia.gcmlibrary.GcmPlugin");
				unitygcm.CallStatic("register");
			}
		}
	}

	/// <summary>
	/// The default parameter lets this serve as an EventCenter listener and also be called directly
	/// with no argument.
	/// </summary>
	public static void DisposePush(object obj = null)
	{
		if (Utils.IsAndroid())
		{
			if(Global.platform != Platform.Tencent){
				AndroidJavaClass unitygcm = new AndroidJavaClass("com.brarolia.gcmlibrary.GcmPlugin");
				string stringDetails = unitygcm.CallStatic<string>("getLastClickedNotification");
				// Notifications are cleared before the check, so they are cleared even when no
				// clicked notification was returned.
				unitygcm.CallStatic("clearAllNotification");
				if (!string.IsNullOrEmpty(stringDetails))
				{
					WWWForm form = new WWWForm();
					JsonData jd = JsonMapper.ToObject(stringDetails);
					// Only the custom_content field of the notification JSON is reported to
					// xinge/report/.
					form.AddField("custom_content",JsonUtils.GetString(jd, "custom_content", string.Empty));
					HTTP.Submit("xinge/report/",form);
				}
			}
		}
	}

	/// <summary>
	/// Calls Init first so language is populated. Matching ignores case, so "IN_ID" lowers to
	/// "in_id" and yields Indonesian. Any other value, and every non-Android platform, yields
	/// Unknown.
	/// </summary>
	public static SystemLanguage GetSystemLanguage()
	{
		Init();
		SystemLanguage language = SystemLanguage.Unknown;
		if (Utils.IsAndroid())
		{
			switch (AndroidNative.language.ToLower())
			{
			case "id_id":
			case "in_id":
				language = SystemLanguage.Indonesian;
				break;
			}
		}
		return language;
	}

	public static void PayOneStore(string pid)
	{
		
		AndroidJavaClass unitygcm = new AndroidJavaClass("com.brarolia.onestorelibrary.OneStorePlugin");
		// Passes pid to the static Pay method of the plugin class named here, with no platform
		// check.
		unitygcm.CallStatic("Pay", pid);
	}

	public void OnOneStoreCallBack(string backCode)
	{
		// Only the code "0000" counts as success, and it triggers nothing; every other code calls
		// NetUtils.BadNetwork.
		if(backCode.Equals("0000")){}
		else NetUtils.BadNetwork();
	}

	#endregion
}
