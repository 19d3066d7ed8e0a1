/*
 * Picks device values per runtime platform. It reads AndroidNative or IOSNative static fields and
 * falls back to Unity's SystemInfo or Global.userData elsewhere. Android values are filled only
 * once Init has run, and Init dispatches only for Android.
 */
using System;
using UnityEngine;

public class NativeInterface
{
	public static void Init()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				AndroidNative.Init();
				break;
		}
	}

	#region Interface
	/// <summary>
	/// Off mobile, a name ending in "-PC" is replaced by the user's nick. On every platform, a null
	/// or whitespace-only result also becomes the nick.
	/// </summary>
	public static String deviceName {
		get {
			String name = SystemInfo.deviceName;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					name = AndroidNative.deviceName;
					break;
				case RuntimePlatform.IPhonePlayer:
					name = IOSNative.deviceName;
					break;
				default:
					if (name.EndsWith ("-PC")) {
						name = Global.userData.nick;
					}
					break;
			}
			if (name == null || string.IsNullOrEmpty (name.Trim ())) {
				name = Global.userData.nick;
			}
			return name;
		}
	}

	public static string deviceVersion
	{
		get
		{
			// Off mobile this returns the device model, not a version.
			string name = SystemInfo.deviceModel;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					name = AndroidNative.deviceVersion;
					break;
				case RuntimePlatform.IPhonePlayer:
					name = IOSNative.deviceVersion;
					break;
			}
			return name;
		}
	}
    
	public static string language
	{
		get
		{
			// The initial system language is overwritten in every branch, so editors and desktop
			// builds always report "EN".
			string language = Application.systemLanguage.ToString();
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					language = AndroidNative.language;
					break;
				case RuntimePlatform.IPhonePlayer:
					language = IOSNative.language;
					break;
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				default:
					language = "EN";
					break;
			}
			return language;
		}
	}

	public static string macAddress
	{
		get
		{
			string macAddr = string.Empty;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					macAddr = AndroidNative.macAddress;
					break;
			}
			// Returns "0" when no address is known, which covers every non-Android platform.
			if(string.IsNullOrEmpty(macAddr))
			{
				macAddr = "0";
			}
			return macAddr;
		}
	}
	
	public static string deviceId
	{
		get
		{
			string id = SystemInfo.deviceUniqueIdentifier;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					id = AndroidNative.deviceId;
					break;
			}
			// Never returns null; a null Android id becomes string.Empty.
			if(id==null)
			{
				id = string.Empty;
			}
			return id;
		}
	}

	public static void RegisterXg()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
					// Both branches pass the user's uid as the account, though the Android route
					// uses it only on one platform value.
					AndroidNative.RegisterGcm(Global.userData.uid.ToString());
				break;
			case RuntimePlatform.IPhonePlayer:
					IOSNative.RegisterXG(Global.userData.uid.ToString());
				break;
		}
	}

	/// <summary>
	/// Only Android can yield a language other than Unknown.
	/// </summary>
	public static SystemLanguage GetSystemLanguage()
	{
		SystemLanguage language = SystemLanguage.Unknown;
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				language = AndroidNative.GetSystemLanguage();
				break;
		}
		return language;
	}
	#endregion
}
