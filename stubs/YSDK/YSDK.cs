// Stands in for the Tencent YSDK plug-in: QQ/WX sign-in for one local player made on this machine; payment answers unpaid.
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace YSDK
{
	public static class YSDKApi
	{
		public const int FlagSucc = 0, FlagUserCancel = 1001;

		/// <summary>
		/// Test switch: the player cancels the next login.
		/// </summary>
		public static bool NextLoginCancelled;

		/// <summary>
		/// Signs in on platform 1 (QQ) or 2 (WX) and answers the login record as JSON (flag 0 on
		/// success). The open id of each platform is kept under persistentDataPath; tokens are new each time.
		/// </summary>
		public static void Login (int platform, Action<string> callback)
		{
			JsonData ret = new JsonData();
			ret["platform"] = platform;
			if (NextLoginCancelled)
			{
				NextLoginCancelled = false;
				ret["flag"] = FlagUserCancel;
				callback(ret.ToJson());
				return;
			}
			string path = Path.Combine(Application.persistentDataPath, "ysdk_user_" + platform);
			string openId = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
			if (openId.Length == 0)
			{
				openId = Guid.NewGuid().ToString("N").ToUpper();
				File.WriteAllText(path, openId);
			}
			ret["flag"] = FlagSucc;
			ret["open_id"] = openId;
			ret["nick_name"] = Environment.UserName;
			ret["accessToken"] = Guid.NewGuid().ToString("N");
			ret["payToken"] = Guid.NewGuid().ToString("N");
			ret["pf"] = platform == 1 ? "desktop_m_qq" : "desktop_m_wx";
			ret["pfKey"] = Guid.NewGuid().ToString("N");
			callback(ret.ToJson());
		}

		/// <summary>
		/// Recharges saveValue diamonds; billing is not available here, so it answers -2 (error, not paid).
		/// </summary>
		public static void Pay (int saveValue, bool isCanChange, Action<int> callback)
		{
			Debug.Log("[YSDK] pay " + saveValue + " not available.");
			callback(-2);
		}
	}
}
