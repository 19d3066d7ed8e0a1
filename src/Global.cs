/*
 * Holds game-wide state in static fields: loaded islands, player data, asset tables, server
 * addresses and UI visibility flags, which other classes read and write. The camera, canvas and
 * event system are looked up in the scene on first access and cached. Reset restores every field
 * it lists to its starting value, so the next access searches the scene again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Global
{
	public static IslandData islandData = new IslandData();

	public static Island selfIsland;

	public static Island friendIsland;

	public static Island attackIsland;

	public static Island[] stealIslands;

	public static PetIsland petIsland;

	public static GameAssets assets;

	public static Dictionary<int, Sprite> maps;

	public static StatisticsData tj;

	public static string CgiBaseUrl;

	public static string CdnUrl;

	public static string AssetBaseUrl;

	public static string FeedUrl;

	public static bool topRightVisible = false;

	public static bool topLeftVisible = false;

	public static bool buildButtonVisible = true;

	public static bool activityVisible = true;

	private static GameCamera mCamera;

	private static GameCanvas mCanvas;

	private static EventSystem mEventSystem;

	public static GameStatus gameStatus = GameStatus.Login;

	public static UserData userData = new UserData();

	public static TencentUserData tencentUserData = new TencentUserData();

	public static WheelData wheelData = new WheelData();

	public static float seaPlaneY = -4.03f;

	private static bool mIsPopup;

	public static int autoLoginType = LoginType.None;

	public static int loginType = LoginType.None;

	public static Platform platform = Platform.Ixnelix;

	public static GameCamera camera
	{
		get
		{
			// Cached until Reset, or until the cached object is destroyed and compares equal to
			// null; then the scene is searched again.
			if (mCamera == null)
			{
				mCamera = UnityEngine.Object.FindObjectOfType<GameCamera>();
			}
			return mCamera;
		}
		set
		{
			mCamera = value;
		}
	}

	public static GameCanvas canvas
	{
		get
		{
			if (mCanvas == null)
			{
				mCanvas = UnityEngine.Object.FindObjectOfType<GameCanvas>();
			}
			return mCanvas;
		}
		set
		{
			mCanvas = value;
		}
	}

	public static EventSystem eventSystem
	{
		get
		{
			if (mEventSystem == null)
			{
				mEventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
			}
			return mEventSystem;
		}
	}

	public static bool isPopup
	{
		get
		{
			// Reads as true while any mask or loading overlay is counted active, whatever mIsPopup
			// holds; the setter only changes mIsPopup.
			if (CanvasMask.activeTimes <= 0 && GameLoading.activeTimes <= 0)
			{
				return mIsPopup;
			}
			return true;
		}
		set
		{
			mIsPopup = value;
		}
	}

	public static bool isGuest => loginType == LoginType.Guest;

	public static void Reset()
	{
		userData = new UserData();
		wheelData = new WheelData();
		islandData = new IslandData();
		loginType = LoginType.None;
		gameStatus = GameStatus.Login;
		mIsPopup = false;
		CanvasMask.activeTimes = 0;
		GameLoading.activeTimes = 0;
		selfIsland = null;
		friendIsland = null;
		attackIsland = null;
		stealIslands = null;
		petIsland = null;
		assets = null;
		mCamera = null;
		mCanvas = null;
		mEventSystem = null;
		maps = null;
		topRightVisible = false;
		topLeftVisible = false;
		buildButtonVisible = true;
		activityVisible = true;
	}

	public static Sprite GetHead(int head)
	{
		// Head ids are one-based, so 1 maps to heads[0]. Ids past the end fall back to heads[0],
		// and ids of zero or less, or an empty array, give null.
		if (head <= 0 || assets.heads.Length <= 0)
		{
			return null;
		}
		if (head > assets.heads.Length)
		{
			return assets.heads[0];
		}
		return assets.heads[head - 1];
	}
}
