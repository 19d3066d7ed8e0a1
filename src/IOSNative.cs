/*
 * Collects iOS device details once in a static constructor and exposes them as static fields that
 * NativeInterface reads. IOSDeviceName strips a possessive wrapper such as "{name}'s {model}" down
 * to the name. Static methods pass requests to private methods, and the instance methods forward
 * string replies to the same EventCenter events the Android side raises.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;

public class IOSNative : MonoBehaviour
{
	
	#region Private C function

	private static bool isIPhone
	{
		get
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}

	public static string deviceName;
	public static string deviceVersion;
	public static string deviceModel;
	public static string language;
	#endregion
	
	#region Native functions
	
	/// <summary>
	/// Runs before first use of any static member. Off iPhone the three device fields become empty
	/// while language stays null; on iPhone a JSON parse failure empties all four.
	/// </summary>
	static IOSNative()
	{
		if (isIPhone)
		{
			// On iPhone this returns the device identifier rather than JSON; a value that does not
			// parse as JSON leaves the fields empty.
			string infoJson = getDiveceInfo();
			JsonData jd;
			try
			{
				jd = JsonMapper.ToObject(infoJson);
			}
			catch (System.Exception)
			{
				deviceName = string.Empty;
				deviceVersion = string.Empty;
				deviceModel = string.Empty;
				language = string.Empty;
				return;
			}
			deviceName = JsonUtils.GetString(jd, "deviceName", string.Empty);
			deviceVersion = JsonUtils.GetString(jd, "deviceVersion", string.Empty);
			deviceModel = JsonUtils.GetString(jd, "deviceModel", string.Empty);
			language = JsonUtils.GetString(jd, "Language", string.Empty);
			// deviceModel is assigned just above, which matters because the patterns in
			// IOSDeviceName embed it.
			if (deviceName.Length > 0)
			{
				deviceName = IOSDeviceName(deviceName);
			}
		}
		else
		{
			deviceName = string.Empty;
			deviceVersion = string.Empty;
			deviceModel = string.Empty;
		}
	}
	
    #region IOSNative private C function

	private static void _QueryProductInfo(string ids){}
	private static void _Init(){}
    private static string getDiveceInfo(){
		return SystemInfo.deviceUniqueIdentifier; 
	}

	
    private static void _Buy(string id){}
	
	private static void _FinishTransaction(string key){}
	
	private static void _RegisterXg(string account){}
	
	private static void _UnregisterXg(){}

    #endregion

	/// <summary>
	/// Tries six patterns built from deviceModel in order and takes the name group of the first
	/// match that differs from the input. With deviceModel "iPad" and input "Home's iPad", the
	/// second pattern yields "Home". If nothing matches, the input is returned unchanged.
	/// </summary>
	public static string IOSDeviceName(string deviceName)
	{
		string[] regexBank = new string[]{
			"^\"(?<name>.*)\"'s\\s+"+ deviceModel +"$" ,
			"^(?<name>.*)'s\\s+" + deviceModel + "$",
			"^\"(?<name>.*)\"的\\s*" + deviceModel + "$",
			"^“(?<name>.*)”的\\s*" + deviceModel + "$",
			"^(?<name>.*)的\\s*" + deviceModel + "$",
			"^" + deviceModel + @"(\s+)(of|de)(?<name>.*)$"
		};
		string name = string.Empty;
		for (int i = 0, cnt = regexBank.Length; i < cnt; i++)
		{
			Regex r = new Regex(regexBank[i]);
			Match m = r.Match(deviceName);
			if (m.Success)
			{
				name = m.Groups["name"].Value;
				// A capture equal to the whole input lets the loop continue; an empty capture also
				// breaks here and is replaced by deviceName below.
				if (name != deviceName)
				{
					break;
				}
			}
		}
		if (string.IsNullOrEmpty(name))
		{
			name = deviceName;
		}
		return name;
	}
	
	public static void QueryProductInfo(string[] ids)
	{
		// Ids are comma-joined as on Android.
		_QueryProductInfo(string.Join(",", ids));
	}

	public void OnMessage(string param)
	{
		Debug.Log("[Unity]OnMessage Param:" + param);
	}

	public void OnProductInfoBack(string param)
	{
		EventCenter.Invoke("ProductInfoBack", JsonMapper.ToObject(param));
	}

	public void OnTransactionCanceled(string param)
	{
		EventCenter.Invoke("TransactionCanceled");
		EventCenter.Invoke("LoadingActive",false);
	}

	public void OnTransactionFailed(string param)
	{
		EventCenter.Invoke("TransactionFailed");
		EventCenter.Invoke("LoadingActive",false);
	}

	public void OnTransactionComplete(string param)
	{
		EventCenter.Invoke("PaymentDelivery", JsonMapper.ToObject(param));
	}

	public static void FinishTransaction(string key)
	{
		_FinishTransaction(key);
	}

	public static void Buy(string productId)
	{
		_Buy(productId);
	}
	
	public static void RegisterXG(string account)
	{
		Debug.Log("[iOS RegisterXG Register]" + account);
		_RegisterXg(account);
	}
	
	public void Log(string message)
	{
		Debug.Log("[iOS]" + message);
	}

	#endregion
}
