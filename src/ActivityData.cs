/*
 * One activity entry parsed from JSON. The keys "go", "stay", "done" and "expire" fill action,
 * permanent, isDone and remainTime, with any nonzero number meaning true. canClaim is set only by
 * later updates.
 */
using UnityEngine;
using LitJson;

public class ActivityData
{
	public string id;
	public string name;
	public string action;
	public bool permanent;
	public bool isDone;
	public bool canClaim;
	public int remainTime;
	
	public ActivityData() { 
	}
	
	public void Parse(JsonData json)
	{
		id = JsonUtils.GetString(json, "id", string.Empty);
		name = JsonUtils.GetString(json, "name", string.Empty);
		action = JsonUtils.GetString(json, "go", string.Empty);
		permanent = JsonUtils.GetInt(json, "stay", 0) == 0 ? false : true;
		isDone = JsonUtils.GetInt(json, "done", 0) == 0 ? false : true;
		remainTime = JsonUtils.GetInt(json, "expire", 0);

		// The "olTime" entry also passes the same JSON to OnlineData.SetContent on a coroutine.
		if(id.Equals("olTime"))
		{
			CoroutineProxy.Start (OnlineData.SetContent (json));
		}
	}
}
