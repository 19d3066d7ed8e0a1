/*
 * Holds one friend's free-spin exchange state parsed from JSON. Its get and send flags fire their
 * callback once and then clear.
 */
using System;
using LitJson;

public class FreeSpinsData
{
	public int uid;
	public string name;
	public int cur_pic;
	public int cur_flag;
	public string fbpic;
	
	private int _get;
	private int _send;
	public bool isGot = false;
	
	public Action OnGetSpins;
	public Action OnSendSpins;
	
	public int get
	{
		get
		{
			return _get;
		}
		// The assigned value is ignored. If the stored flag is 1 and a handler exists, the handler
		// fires; the flag then drops to 0 and isGot is set, so a second assignment fires nothing.
		set
		{
			if(OnGetSpins!=null&&get==1)
				OnGetSpins();
			_get=0;
			isGot = true;
		}
	}
	
	public int send
	{
		get
		{
			return _send;
		}
		// Follows the same pattern as get, but leaves isGot alone.
		set
		{
			if(OnSendSpins!=null&&send==1)
				OnSendSpins();
			_send=0;
		}
	}

	public string platformUid;

	public void Parse(JsonData json)
	{
		uid = JsonUtils.GetInt(json, "uid", 0);
		name = Utils.ConvertText(JsonUtils.GetString(json, "name", string.Empty));
		cur_pic = JsonUtils.GetInt(json, "cur_pic", 0);
		cur_flag = JsonUtils.GetInt(json, "cur_flag", 0);
		fbpic = JsonUtils.GetString(json, "fbpic", string.Empty);
		_get = JsonUtils.GetInt(json, "get", 0);
		_send = JsonUtils.GetInt(json, "send", 0);
		platformUid = JsonUtils.GetString(json, "siteuid", string.Empty);
		// Reset so a reused instance starts unclaimed.
		isGot = false;
	}
	/// <summary>
	/// Subtracting a delegate from itself removes its whole invocation list, so each loop leaves
	/// its event null.
	/// </summary>
	public void CleanEvent(){
		while(OnGetSpins != null){
			OnGetSpins-=OnGetSpins;
		}
		while(OnSendSpins != null){
			OnSendSpins -= OnSendSpins;
		}
	}
}
