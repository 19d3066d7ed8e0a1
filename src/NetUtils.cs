/*
 * Prepares outgoing requests. AddDefaultFields adds session fields from Global.userData when that
 * data exists and always adds the current language. AddCGIBaseURL prefixes the CGI base URL only
 * in that same case. Otherwise the URL is returned unchanged.
 */
using UnityEngine;


public class NetUtils {

	/// <summary>
	/// The given form is filled in place and returned; a new form is created only when none is
	/// passed.
	/// </summary>
	public static WWWForm AddDefaultFields (WWWForm www = null) {
		
		if (www == null) {
			www = new WWWForm ();
		}
		if (Global.userData != null) {
			www.AddField ("_mtkey", Global.userData.mtkey);
			www.AddField ("_skey", Global.userData.skey);
			www.AddField ("_uid", Global.userData.uid);
			www.AddField ("_version", Global.userData.version);
			www.AddField ("_device", Global.userData.device);
			www.AddField ("_channel", Global.userData.channel);
		}
        // Added even when no user data exists, using the server code mapped from the current
        // language.
        www.AddField("language", SupportedLanguages.ServerMap[Language.CurrentLanguage]);
		return www;
	}

	public static string AddCGIBaseURL(string url) {
		if (Global.userData != null) {
			url = Global.CgiBaseUrl + url;
		}
		return url;
	}

	public static void BadNetwork() {
		TopTip.Show (Language.GetText ("Common.badNetworks"));
	}
}
