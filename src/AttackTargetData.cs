/*
 * Fills one attack-target record from server JSON in three different shapes, one method per shape.
 * None of the methods sets type or tab, so those are never read from JSON here.
 */
using LitJson;

public class AttackTargetData
{
	public int type;
	public int uid;
	public string srcname;
	public int srcuid;
	public string nick;
	public int head;
	public string headUrl;
	public int flag;
	public int level;
	public int attackCount;
	public long stealMoney;
	public bool isShowEmpty;
	public int rank;
    public int tab;
	
	/// <summary>
	/// A missing key keeps the field's current value, so repeated calls merge partial updates onto
	/// one instance. The JSON key "cur_flag" feeds flag, while the separate key "flag" drives
	/// isShowEmpty.
	/// </summary>
	public void Parse(JsonData json)
	{
		uid = JsonUtils.GetInt(json, "uid", uid);
		nick = Utils.ConvertText(JsonUtils.GetString(json, "name", nick));
		head = JsonUtils.GetInt(json, "cur_pic", head);
		headUrl = JsonUtils.GetString(json, "fbpic", headUrl);
		flag = JsonUtils.GetInt(json, "cur_flag", flag);
		attackCount = JsonUtils.GetInt(json, "attack", attackCount);
		level = JsonUtils.GetInt(json, "star", level);
		// An absent "flag" defaults to 1, so isShowEmpty is true only when the server sends flag
		// 0.
		isShowEmpty = JsonUtils.GetInt(json, "flag", 1) == 0;
		stealMoney = JsonUtils.GetLong(json, "stealMoney", stealMoney);
		srcuid = JsonUtils.GetInt(json, "srcuid", srcuid);
		srcname = JsonUtils.GetString(json, "srcname", srcname);
	}

	public void ParseFromWheel(JsonData json)
	{
		uid = JsonUtils.GetInt(json, "uid", uid);
		nick = Utils.ConvertText(JsonUtils.GetString(json, "name", nick));
		head = JsonUtils.GetInt(json, "cur_pic", head);
		headUrl = JsonUtils.GetString(json, "fbpic", headUrl);
		flag = JsonUtils.GetInt(json, "cur_flag", flag);
		// Here the star level comes from a nested "planet" object rather than the top level.
		level = JsonUtils.GetInt(JsonUtils.GetJson(json, "planet"), "star", level);
	}

    /// <summary>
    /// Unlike the other parsers, a missing key resets its field to zero or empty, and the name is
    /// not passed through Utils.ConvertText.
    /// </summary>
    public void ParseFromBadGuys(JsonData json)
    {
        uid = JsonUtils.GetInt(json, "uid", 0);
        nick = JsonUtils.GetString(json, "name", string.Empty);
        head = JsonUtils.GetInt(json, "head", 0);
        headUrl = JsonUtils.GetString(json, "cur_pic", string.Empty);
        level = JsonUtils.GetInt(json, "star", 0);
        rank = JsonUtils.GetInt(json, "rank", 0);
        attackCount = JsonUtils.GetInt(json, "attack", 0);
    }
}
