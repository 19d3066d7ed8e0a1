/*
 * Parses one leaderboard row, reading either stars or money as its value depending on type, and
 * can make a shallow copy of a row.
 */
using UnityEngine;
using LitJson;

public class LeaderboardItemType
{
	public const int LEVEL = 0;
	public const int GLOD = 1;
}

public class LeaderboardData
{
	public int type;
	public int uid;
	public string nick;
	public int head;
	public string headUrl;
	public int flag;
	public int value;
	public int rank;

    static string[] vlaueKeys = {"star", "money"};

	public void Parse(JsonData json, int type = LeaderboardItemType.LEVEL)
	{
		this.type = type;
		nick = Utils.ConvertText(JsonUtils.GetString(json, "name", string.Empty));
		head = JsonUtils.GetInt(json, "cur_pic", 0);
		headUrl = JsonUtils.GetString(json, "fbpic", string.Empty);
		flag = JsonUtils.GetInt(json, "cur_flag", 0);
		rank = JsonUtils.GetInt(json, "rank", 0);
		uid = JsonUtils.GetInt(json, "uid", 0);
		// type indexes vlaueKeys, so only 0 (star) and 1 (money) are valid.
		value = JsonUtils.GetInt(json, vlaueKeys[type], 0);

		if (type == LeaderboardItemType.LEVEL)
		{
			// Caps stars at the total obtainable. For example, 10 islands at 15 stars each limit a
			// reported 200 to 150.
			value = Mathf.Min(value, Global.userData.maxIslandId * Global.userData.starPreIsland);
		}
	}

    public LeaderboardData GetClone()
    {
        return this.MemberwiseClone() as LeaderboardData;
    }
}
