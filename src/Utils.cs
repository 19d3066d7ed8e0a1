/*
 * Static helpers shared across the game: platform and path checks, layer and transform-path
 * utilities, table and dictionary merging, key-value table building, number, time and price
 * formatting, version codes, hash strings, and store or fan-page navigation. Number formatting
 * goes through Format, which switches to German culture when the UI language is German. Hash
 * builds the event payloads that SetMainUIActive and other callers send through EventCenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Utils {
	/// <summary>
	/// Used by Format only when the language is German. In de-DE, groups use "." and decimals use
	/// ",", so FormatNum(1234567L) gives "1.234.567".
	/// </summary>
	static System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("de-de");

	static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Any platform other than iOS, editors included, is reported as "Android".
	/// </summary>
	public static string GetPlatform(RuntimePlatform platform) {
		switch (platform) {
			case RuntimePlatform.Android: return "Android";
			case RuntimePlatform.IPhonePlayer: return "iOS";
			default: return "Android";
		}
	}

	public static string GetStreamingAssetsPath() {
		RuntimePlatform p = Application.platform;
		switch (p) {
		case RuntimePlatform.Android:
			return Application.streamingAssetsPath;
		case RuntimePlatform.IPhonePlayer:
			return "file://" + Application.streamingAssetsPath;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsEditor:
			return "file://" + Application.streamingAssetsPath;
		default:
			return Application.streamingAssetsPath;
		}
	}

	public static Material GetSharedMaterial(Renderer renderer) {
		return renderer.sharedMaterial;
	}

	/// <summary>
	/// Sets the root's layer, then the layer of each active child that carries a MeshRenderer or
	/// SkinnedMeshRenderer. Other children keep their layer, and a null go is ignored.
	/// </summary>
	public static void SetMeshLayer(GameObject go, string layerName) {
		if (go == null)
			return;

		int layer = LayerMask.NameToLayer(layerName);
		go.layer = layer;

		MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
		SkinnedMeshRenderer[] skinRenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		if (renderers != null) {
			foreach (MeshRenderer renderer in renderers) {
				renderer.gameObject.layer = layer;
			}
		}
		if (skinRenderers != null) {
			foreach (SkinnedMeshRenderer renderer in skinRenderers) {
				renderer.gameObject.layer = layer;
			}
		}
	}
	#region string
	public static string ConvertText(string text){
		if(Language.CurrentLanguage == "ChineseTraditional"){
		}
		return text;
	}
	#endregion

	#region Hashtable
	/// <summary>
	/// With coverMain true, merge values overwrite existing keys; with false, the main table's
	/// values win. A null main table is a no-op, and a null merge table adds nothing.
	/// </summary>
	public static void MergeHashtable(Hashtable mainTable, Hashtable mergeTable, bool coverMain) {
		if (mainTable == null)
			return;
		if (mergeTable != null) {
			foreach (DictionaryEntry entry in mergeTable) {
				if (coverMain) {
					mainTable[entry.Key] = entry.Value;
				} else {
					if (!mainTable.Contains(entry.Key))
						mainTable[entry.Key] = entry.Value;
				}
			}
		}
	}
	#endregion

	#region Generic Dictionary
	public static void MergeDictionary<T1, T2>(Dictionary<T1, T2> mainDictionary, Dictionary<T1, T2> mergeDictionary, bool coverMain) {
		if (mainDictionary == null)
			return;
		if (mergeDictionary != null) {
			foreach (var pair in mergeDictionary) {
				if (coverMain) {
					mainDictionary[pair.Key] = pair.Value;
				} else {
					if (!mainDictionary.ContainsKey(pair.Key))
						mainDictionary[pair.Key] = pair.Value;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Builds the full path by prepending each parent's name, e.g. "Canvas/Panel/Button". Outside
	/// the editor, with the default editorOnly, only the object's own name is returned.
	/// </summary>
	public static string GetTransformPath(Transform transform, bool editorOnly = true) {
		if (!editorOnly || IsUnityEditor()) {
			List<string> paths = new List<string>();
			while (transform != null) {
				paths.Insert(0, transform.name);
				transform = transform.parent;
			}
			return string.Join("/", paths.ToArray());
		}
		return transform.name;
	}

	/// <summary>
	/// Pairs the arguments as key, value, so Hash("id","x","done",true) gives two entries. An odd
	/// count logs an error and returns null. A repeated key makes Hashtable.Add throw.
	/// </summary>
	public static Hashtable Hash(params object[] args) {
		int num = args.Length;
		if (num % 2 != 0) {
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		else {
			Hashtable hashtable = new Hashtable(num / 2);
			for (int i = 0; i < num - 1; i += 2) {
				hashtable.Add(args[i], args[i + 1]);
			}
			return hashtable;
		}
	}

	/// <summary>
	/// Copies first and then second into a new array; neither input is changed.
	/// </summary>
	public string[] MergerArray(string[] first,string[] second){ 
		string[] result = new string[first.Length + second.Length]; 
		first.CopyTo(result, 0); 
		second.CopyTo(result, first.Length); 
		return result; 
	}
	
	/// <summary>
	/// Hours are not wrapped at 24: 3725 gives "01:02:05" and 90000 gives "25:00:00".
	/// </summary>
	public static string SecondToHMS(int value) {
		int h = (int)(value / 3600);
		int m = (int)(value / 60 % 60);
		int s = value % 60;
		return (string.Format("{0:00}", h) + ":" + string.Format("{0:00}", m) + ":" + string.Format("{0:00}", s));
	}

	public static string FormatNum(long num) {
		return Format("{0:#,##0}",num);
	}

	/// <summary>
	/// "N" adds group separators and the culture's decimal digits. For example, 1234.5 gives
	/// "1.234,50" under German culture.
	/// </summary>
	public static string FormatNum(double num) {
		return Format("{0:N}",num);
	}

	/// <summary>
	/// Every language other than German formats with the current thread culture.
	/// </summary>
	public static string Format(string format,params object[] args){
		if(Language.CurrentLanguage == "German"){
			return string.Format(info,format,args);
		}
		else{
			return string.Format(format,args);
		}
	}

	/// <summary>
	/// Returns the whole seconds between time and the epoch held in startTime, which is converted
	/// by ToLocalTime. The result is truncated to int.
	/// </summary>
	public static int ConvertDateTimeInt(System.DateTime time) {
		System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
		return (int)(time - startTime).TotalSeconds;
	}

	/// <summary>
	/// DateTime subtraction ignores DateTimeKind, so utcDate must already be in UTC to get a Unix
	/// millisecond count.
	/// </summary>
	public static long ConvertUTCDateTimeMillisecond(DateTime utcDate) {
		return (long)(utcDate - Jan1St1970).TotalMilliseconds;
	}

	public static string AddVersionFlag(string version) {
		return "v" + version;
	}

	/// <summary>
	/// "1.2.3" gives 1·10000 + 2·100 + 3 = 10203. Parts after the third are ignored, fewer than
	/// three parts give 0, and a non-numeric part makes Convert.ToInt32 throw.
	/// </summary>
	public static int GetVersionCode(string version) {
		string[] split = version.Split('.');
		int versionStr = 0;
		if(split.Length >= 3) {
			versionStr += (System.Convert.ToInt32(split[0]) * 10000);
			versionStr += (System.Convert.ToInt32(split[1]) * 100);
			versionStr += (System.Convert.ToInt32(split[2]) * 1);	
		}
		return versionStr;
	}

	/// <summary>
	/// Hashes the bytes from the default system encoding. Each hash byte becomes two lowercase hex
	/// characters, 32 in all.
	/// </summary>
	public static string StringToMD5(string value) {
		byte[] data;
		byte[] bytes = System.Text.Encoding.Default.GetBytes(value);
		MD5 md5 = new MD5CryptoServiceProvider();
		data = md5.ComputeHash(bytes);
		string text = string.Empty;
		for (int i = 0; i < data.Length; i++) {
			text += data[i].ToString("x2");
		}
		return text.ToLower();
	}

	public static void SetMainUIActive(bool active) {
		EventCenter.Invoke("UIMenuButtonToggle", Hash("show", active));
		EventCenter.Invoke("UIMainToggle", Hash("show", active));
		UIIslandUpgrade.ToggleHead(active);
	}

	public static bool IsUnityEditor() {
		return Application.platform == RuntimePlatform.OSXEditor 
			|| Application.platform == RuntimePlatform.WindowsEditor;
	}

	public static bool IsAndroid() {
		return Application.platform == RuntimePlatform.Android;
	}

	public static bool IsIPhone() {
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// In the editors this only logs; any other platform does nothing.
	/// </summary>
	public static void ToAppStore() {
		switch (Application.platform) {
			case RuntimePlatform.Android:
				Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
				break;
			case RuntimePlatform.IPhonePlayer:
				Application.OpenURL("itms-apps://itunes.apple.com/app/id" + Config.iOSAppId);
				break;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				Debug.Log("Cannot view app in Editor.");
				break;
		}
	}

	/// <summary>
	/// The page address comes from localized text, with a separate key for one platform value.
	/// </summary>
	public static void ToFansPage() {
		if (Global.platform == Platform.Ixnelix) {
			Application.OpenURL(Language.GetText("Config.ixnelixFanPageURL"));
		}
		else {
			Application.OpenURL(Language.GetText("Config.fanPageURL"));
		}
	}

	/// <summary>
	/// Multiplies a formatted price by ten as text. Each separator swaps with the character after
	/// it, and a "0" goes right after the last digit. Trace of "$0.99": it becomes
	/// "$","0","9",".","9","0", and the zero after "$" is then dropped, giving "$9.90". "1,234.50"
	/// becomes "12,345.00". A price with no digit is logged and returned unchanged.
	/// </summary>
	public static string PriceTimesTen(string price){
        int priceEndPos = -1;
        for(int i = price.Length-1; i >= 0; i--){
            char c = price[i];
            if( c >= '0' && c <= '9' ){
                priceEndPos = i;
                break;
            }
        }
        if( priceEndPos < 0 ){
            Debug.LogError("Inval price: " + price);
            return price;
        }
        var ls = new List<string>();
        int priceLen = price.Length;
        for(int i = 0; i < priceLen; i++){
            char c = price[i];
            bool swapped = false;
            if( c == ',' || c == '.'){
                if( i + 1 < priceLen){
                    ls.Add(price[i+1].ToString());
                    ls.Add(price[i].ToString());
                    i++;
                    swapped = true;
                }
            }
            if(!swapped){
                ls.Add(c.ToString());
            }
            // The zero is inserted after the last digit rather than at the end, so trailing
            // symbols stay last: "1.5€" becomes "15.0€".
            if(i == priceEndPos){
				ls.Add("0");
            }
        }
        // The first "0" not preceded by a digit or separator and followed by a digit is removed,
        // which drops a leading zero left by the swap ("09.90" to "9.90"). Only one zero is removed
        // per call.
        priceLen = ls.Count;
        string numChars = "0123456789";
        for(int i = 0; i < priceLen - 1; i++){
            string current = ls[i];
            string next = ls[i+1];
            if(current == "0" && numChars.IndexOf(next) >= 0 && (i == 0 || (numChars.IndexOf(ls[i-1]) < 0 && ls[i-1] != "." && ls[i-1] != ","))){
                ls.RemoveAt(i);
                break;
            }
        }
        return string.Join(string.Empty, ls.ToArray());
    }
}
