/*
 * Keeps the lucky wheel's prize list and counters in one lazily created static instance, and the
 * static properties return null, 0 or false until that instance exists. Init creates the instance
 * and starts a coroutine that posts to "action/detail/". When the reply has a ret of 0, it creates
 * the list and fills it through Parse, which also raises the activity update and refreshes the
 * wheel window. isDataBack turns true as soon as the list exists, so callers poll it to wait for
 * the load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class OnlineData
{
	private static OnlineData onlindData;
	private List<OnlineReward> datas;
	private int count;
	private int tili;
	private string time;
	/// <summary>
	/// Stays -1 until SetReward runs, so reward is null before the first spin result.
	/// </summary>
	private int rewardIndex = -1;
	
	public static List<OnlineReward> data { get { return onlindData == null ? null : onlindData.datas; } }
	public static int leftCount { get { return onlindData == null ? 0 : onlindData.count; } set { if (onlindData == null) { return; } onlindData.count = value; } }
	/// <summary>
	/// Setting needTili to 0 reloads the data from the server through Init.
	/// </summary>
	public static int needTili { get { return onlindData == null ? 0 : onlindData.tili; } set { if (onlindData == null) { return; } onlindData.tili = value; if (value == 0) { Init(); } } }
	public static string onlineTime { get { return onlindData == null ? null : onlindData.time; } }
	public static OnlineReward reward { get { return onlindData == null || onlindData.rewardIndex < 0 ? null : data[onlindData.rewardIndex]; } }
	public static bool isDataBack { get { return onlindData == null ? false : onlindData.datas != null; } }

	public static void SetReward(int index)
	{
		if (onlindData == null) { return; }
		// Server indices start at 1: SetReward(3) makes reward return data[2], and SetReward(0)
		// stores -1, so reward becomes null.
		onlindData.rewardIndex = index - 1;
	}

	public static void Init()
	{
		if (onlindData == null) { onlindData = new OnlineData(); }
		// A second call reuses the instance and starts another request; the list is replaced only
		// when a reply has ret 0.
		CoroutineProxy.Start(onlindData.init());
	}

	IEnumerator init()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", "olTime");
		HTTPOperation operation = HTTP.Submit("action/detail/", form);
		yield return CoroutineProxy.Start(operation);
		JsonData json = operation.GetJsonData();
		// On a failed reply datas keeps its old value, so isDataBack stays false if nothing has
		// loaded yet.
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) { yield break; }

		datas = new List<OnlineReward>();
		json = JsonUtils.GetJson(json, "data");
		Parse(json);
	}

	void Parse(JsonData json)
	{
		JsonData rewardArr = JsonUtils.GetJson(json, "rewardArr");
		JsonData picArr = JsonUtils.GetJson(json, "pic");
		string reward_pic;
		foreach (string key in rewardArr.Keys)
		{
			OnlineReward data = new OnlineReward();
			// Each key of rewardArr is a numeric slot index, and the same key looks up the prize's
			// sprite name in pic.
			data.index = Convert.ToInt32(key);
			reward_pic = JsonUtils.GetString(picArr, key, string.Empty);
			data.icon = Global.assets.shopSprites.getSprite(reward_pic);
			string reward_type = JsonUtils.GetString(rewardArr, key, string.Empty);
			string[] reward = reward_type.Split(',');
			// Three-part values use the second and third parts, others the first two, so
			// "x,money,500" and "money,500" both give type money and num 500.
			if (reward.Length == 3)
			{
				data.type = reward[1];
				data.num = Convert.ToInt32(reward[2]);
			}
			else
			{
				data.type = reward[0];
				data.num = Convert.ToInt32(reward[1]);
			}
			datas.Add(data);
		}

		json = JsonUtils.GetJson(json, "userData");
		// leftCount goes through the static setter, but tili is set on the field directly, so this
		// never triggers the reload that needTili = 0 does.
		leftCount = JsonUtils.GetInt(json, "leftCount", 0);
		tili = JsonUtils.GetInt(json, "needTili", 0);

		var hash = Utils.Hash("id", "olTime", "claim", leftCount > 0, "done", false);
		EventCenter.Invoke("ActivitiesUpdate", hash);
		UIOnline.UpdateView();
	}

	public static IEnumerator SetContent(JsonData json)
	{
		// Waits frame by frame until Init has created the instance, so this can be started before
		// Init.
		while (onlindData == null) { yield return 0; }
		onlindData.time = JsonUtils.GetString(json, "content", string.Empty);
	}
}
