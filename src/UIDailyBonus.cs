/*
 * Holds the daily login reward popup as a static singleton. Initialize must run first because it
 * loads the popup and its item pool, and InitData and Show both rely on them. InitData fetches the
 * claimed count, the rewarded flag and the reward list, and parses the list into datas. Show waits
 * for datas, makes sure the camera is in the Play state, then shows the popup and fills a virtual
 * list whose items are drawn from the pool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class UIDailyBonus : MonoBehaviour
{
	public GameObject _connectFB;
	public GameObject _doubleTips;
	public GameObject _container;
	public Transform list;
	public GameObject effect;

	private static UIDailyBonus uiDaily = null;

	private VirtualList virtualList;
	private Hashtable[] datas;
	private ObjectPool itemPool;
	private static int rewardCount;
	private static Popup popup;
	public static bool rewarded;

	public static bool CanGetReward()
	{
		// Rewards are claimable only after the popup exists and data has loaded, and while today's
		// reward is not yet claimed.
		return uiDaily != null && uiDaily.datas != null && !rewarded;
	}

	void Awake()
	{
		EventCenter.AddListener("Logout", OnLogout);
		virtualList = list.GetComponentInChildren<VirtualList>();
		virtualList.requestItem = RequestItem;
	}

	Transform RequestItem (int index)
	{
		var obj = itemPool.Retrive();
		// Days before rewardCount show a hook and the day equal to it shows the claim button until
		// rewarded; with count 3 and not rewarded, days 0 to 2 are hooked and day 3 has the
		// button.
		obj.GetComponent<UIDailyBonusItem>().Parse(datas[index], index, rewardCount > index, !rewarded && rewardCount == index);
		return obj.transform;
	}

	/// <summary>
	/// Resets the static reward state so the next login fetches and shows fresh values.
	/// </summary>
	static void OnLogout(object o)
	{
		EventCenter.RemoveListener("Logout", OnLogout);
		rewardCount = 0;
		popup = null;
		rewarded = false;
	}

	public static void InitData()
	{
		HTTP.Submit("dailybonus/get", new WWWForm(), delegate (JsonData ret)
		{
			if (JsonUtils.GetInt(ret, "ret") == 0)
			{
				var data = JsonUtils.GetJson(ret, "data");
				rewardCount = JsonUtils.GetInt(data, "count", 0);
				rewarded = JsonUtils.GetInt(data, "isReward", 0) > 0;
				var rewardList = JsonUtils.GetArray(data, "rewardList");
				uiDaily.Parse(rewardList);
				UpdateNotice();
			}
		});
	}

	public static IEnumerator Initialize()
	{
		var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_DailyBonus");
		yield return request;
		uiDaily = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIDailyBonus>();
		uiDaily.name = "UI_DailyBonus";
		popup = uiDaily.transform.FindChild("Container").GetComponent<Popup>();

		request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_DailyBonusItem");
		yield return request;
		// Pool built from the item prefab; 7 also matches the item count above which SetItemDelay
		// enables vertical scrolling.
		uiDaily.itemPool = new ObjectPool(request.asset as GameObject, 10, true, 7);
	}

	void Parse(JsonData[] list)
	{
		datas = new Hashtable[list.Length];
		for (int i = 0; i < datas.Length; i ++)
		{
			// Each entry is expected to be an object with a single key naming the reward; arrays
			// leave an empty table in datas.
			if (list[i].IsArray) { datas[i] = new Hashtable(); continue; }
			foreach (var key in list[i].Keys)
			{
				// Only the first key is kept: an entry {key: {num, img}} becomes a table mapping
				// key to a table of num and img, with num defaulting to 0 and img to empty.
				datas[i] = Utils.Hash(key, Utils.Hash(
					"num", JsonUtils.GetLong(list[i][key], "num", 0),
					"img", JsonUtils.GetString(list[i][key], "img", string.Empty)
				));
				break;
			}
		}
	}

	/// <summary>
	/// Waits for the camera to report Play, then removes itself and opens the popup just as _Show
	/// does when the camera is already playing.
	/// </summary>
	void CamerToPlay (object o)
	{
		// The event payload arrives boxed as an int and is unboxed before the enum cast.
		CameraStatus status = (CameraStatus)(int)o;
		switch (status)
		{
			case CameraStatus.Play:
				EventCenter.RemoveListener("CameraStatus", CamerToPlay);
				EventCenter.Invoke("MaskActive", false);
				if (popup != null)
				{
					StartCoroutine(popup.Show());
					StartCoroutine(SetItemDelay());
					BackInfo info = new BackInfo(name);
					info.close = Hide;
					EventCenter.Invoke("WindowChange", info);
				}
				break;
		}
	}

	void Start ()
	{
		_connectFB.SetActive (Global.isGuest);
		_doubleTips.SetActive (!Global.isGuest);
	}

	public IEnumerator PlayEffect ()
	{
		yield return StartCoroutine (Global.camera.Play (CameraStatus.Play));
		Destroy (Instantiate (effect), 3);
	}

	public static void UpdateNotice ()
	{
		EventCenter.Invoke("UpdateNoticeNum", null);
		if (ActivityCenter.mInstance != null) {
			Hashtable table = Utils.Hash ("id", "loginReward","done",!CanGetReward(),"claim",CanGetReward());
			EventCenter.Invoke ("ActivitiesUpdate", table);
		}
	}

	public static void Show()
	{
		CoroutineProxy.Start(uiDaily._Show());
	}

	IEnumerator _Show()
	{
		// Returns any items still shown to the pool before the list is filled again.
		virtualList.ClearList();
		itemPool.Recycle();
		if (datas == null)
		{
			InitData();
			// Polls each frame until the InitData response has parsed the list.
			while (datas == null)
				yield return 0;
		}

		if (Global.camera.status != CameraStatus.Play)
		{
			// When the camera is not in Play, a mask is shown and the popup opens later through
			// CamerToPlay.
			EventCenter.Invoke("MaskActive", true);
			EventCenter.AddListener("CameraStatus", CamerToPlay);
			EventCenter.Invoke("Play", null);
		}
		else
		{
			CoroutineProxy.Start(popup.Show());
			StartCoroutine(SetItemDelay());
			BackInfo info = new BackInfo(name);
			info.close = Hide;
			EventCenter.Invoke("WindowChange", info);
		}
	}

	IEnumerator SetItemDelay (float time = 0.3f)
	{
		yield return new WaitForSeconds(time);
		// Setting the count makes the virtual list request items through RequestItem after the
		// popup's opening delay.
		virtualList.itemCount = datas.Length;
		virtualList.GetComponent<ScrollRect>().vertical = datas.Length > 7;
    }

	public void Hide()
	{
		StartCoroutine(popup.Hide());
		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);
	}

	public void ConnectFB()
	{
		EventCenter.Invoke("BindAccount", 1);
	}
}
