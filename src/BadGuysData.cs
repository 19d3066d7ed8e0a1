using LitJson;

/// <summary>
/// One row of the bounty list (tongji/list/): a player, how often they attacked, and the bounty
/// status the row's button shows (1 open, 2 and 3 closed). wantedMe marks the player's own entry.
/// </summary>
public class BadGuysData
{
	public string uid;
	public string nick;
	public int head;
	public string headUrl;
	public int attack;
	public int status;
	public bool wantedMe;

	// Same field names as AttackTargetData.ParseFromBadGuys reads from this list.
	public void Parse(JsonData json)
	{
		uid = JsonUtils.GetString(json, "uid", string.Empty);
		nick = JsonUtils.GetString(json, "name", string.Empty);
		head = JsonUtils.GetInt(json, "head", 0);
		headUrl = JsonUtils.GetString(json, "cur_pic", string.Empty);
		attack = JsonUtils.GetInt(json, "attack", 0);
		status = JsonUtils.GetInt(json, "status", 0);
	}
}
