/*
 * Holds one steal result parsed from JSON. Missing keys fall back to false, zero or an empty
 * string, and the name passes through Utils.ConvertText.
 */
using LitJson;

public class StealData
{
	public bool cashKing;
	public long money;
	public string name;
	public int flag;
	public int head;
	public string platformHeadURL;
	
	public void Parse(JsonData json)
	{
		cashKing = JsonUtils.GetBool(json, "king", false);
		money = JsonUtils.GetLong(json, "money", 0L);
		name = Utils.ConvertText(JsonUtils.GetString(json, "name", string.Empty));
		flag = JsonUtils.GetInt(json, "cur_flag", 0);
		head = JsonUtils.GetInt(json, "cur_pic", 0);
		platformHeadURL = JsonUtils.GetString(json, "fbpic", string.Empty);
	}
}
