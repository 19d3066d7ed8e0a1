// Stands in for the Bugly crash-report agent: each call is logged; nothing is collected or sent.
using UnityEngine;

public static class BuglyAgent
{
	public static void ConfigDefault (string channel, string version, string user, long delay)
	{
		Debug.Log(string.Format("[Bugly] ConfigDefault channel:{0} version:{1} user:{2} delay:{3}", channel, version, user, delay));
	}

	public static void ConfigDebugMode (bool enable)
	{
		Debug.Log("[Bugly] ConfigDebugMode " + enable);
	}

	public static void InitWithAppId (string appId)
	{
		Debug.Log("[Bugly] InitWithAppId " + appId);
	}

	public static void EnableExceptionHandler ()
	{
		Debug.Log("[Bugly] EnableExceptionHandler");
	}

	public static void SetUserId (string userId)
	{
		Debug.Log("[Bugly] SetUserId " + userId);
	}
}
