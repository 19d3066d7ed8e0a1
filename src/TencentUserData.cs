/*
 * Holds the fields of a YSDK login result as read-only properties. The JSON constructor reads each
 * key through JsonUtils, so a missing key gives an empty string, 0 or false. diamond is not read
 * from the JSON and is the only settable value. Its setter raises DiamondChanged only when the
 * value actually changes, so listeners can stay in sync with the balance.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using LitJson;

public class TencentUserData{

    /// <summary>
    /// Unlike the JSON constructor, this leaves every string null rather than empty and every
    /// number at zero.
    /// </summary>
    public TencentUserData()
    {
		
    }

	public TencentUserData(JsonData json)
	{
		_accessToken = JsonUtils.GetString(json, "accessToken", string.Empty);
		_payToken = JsonUtils.GetString(json, "payToken", string.Empty);
		_pf = JsonUtils.GetString(json, "pf", string.Empty);
		_pfKey = JsonUtils.GetString(json, "pfKey", string.Empty);
		// TencentDelegate.Login decides success from this value; a missing key gives 0.
		_flag = JsonUtils.GetInt(json, "flag", 0);
		_platform = JsonUtils.GetInt(json, "platform", 0);
		_nick_name = JsonUtils.GetString(json, "nick_name", string.Empty);
		_open_id = JsonUtils.GetString(json, "open_id", string.Empty);
        _userId = JsonUtils.GetString(json, "userId", string.Empty);
		_gender = JsonUtils.GetString(json, "gender", string.Empty);
		_picture_small = JsonUtils.GetString(json, "picture_small", string.Empty);
		_picture_middle = JsonUtils.GetString(json, "picture_middle", string.Empty);
		_picture_large = JsonUtils.GetString(json, "picture_large", string.Empty);
		_provice = JsonUtils.GetString(json, "provice", string.Empty);
		_city = JsonUtils.GetString(json, "city", string.Empty);
		_country = JsonUtils.GetString(json, "country", string.Empty);
		// Booleans default to false when the key is absent.
		_is_yellow_vip = JsonUtils.GetBool(json, "is_yellow_vip", false);
		_is_yellow_year_vip = JsonUtils.GetBool(json, "is_yellow_year_vip", false);
		_yellow_vip_level = JsonUtils.GetInt(json, "yellow_vip_level", 0);
		_is_yellow_high_vip = JsonUtils.GetBool(json, "is_yellow_high_vip", false);
	}

	private string _accessToken;
	public string accessToken{ get {return _accessToken;}}

	private string _payToken;
	public string payToken{ get {return _payToken;}}

	private string _pf;
	public string pf{ get {return _pf;}}

	private string _pfKey;
	public string pfKey{ get {return _pfKey;}}

	private int _flag;
	public int flag{ get {return _flag;}}

	private int _platform;
	public int platform{ get {return _platform;}}

	private string _nick_name;
	public string nick_name{ get {return _nick_name;}}

	private string _open_id;
	public string open_id{ get {return _open_id;}}

	private string _userId;
	public string userId{ get {return _userId;}}

	private string _gender;
	public string gender{ get {return _gender;}}

	private string _picture_small;
	public string picture_small{ get {return _picture_small;}}

	private string _picture_middle;
	public string picture_middle{ get {return _picture_middle;}}

	private string _picture_large;
	public string picture_large{ get {return _picture_large;}}

	private string _provice;
	public string provice{ get {return _provice;}}

	private string _city;
	public string city{ get {return _city;}}

	private string _country;
	public string country{ get {return _country;}}

	private bool _is_yellow_vip;
	public bool is_yellow_vip{ get {return _is_yellow_vip;}}

	private bool _is_yellow_year_vip;
	public bool is_yellow_year_vip{ get {return _is_yellow_year_vip;}}

	private int _yellow_vip_level;
	public int yellow_vip_level{ get {return _yellow_vip_level;}}

	private bool _is_yellow_high_vip;
	public bool is_yellow_high_vip{ get {return _is_yellow_high_vip;}}

	/// <summary>
	/// Starts at 0, because the JSON constructor does not set it.
	/// </summary>
	private int _diamond;
	public int diamond {
		get {
			return _diamond;
		}
		set {
			// Setting the same value raises no event. For example, 5 to 5 stays silent, while 5 to
			// 7 sends DiamondChanged with 7.
			if (_diamond == value)
			{
				return;
			}
			_diamond = value;
			EventCenter.Invoke("DiamondChanged", _diamond);
		}
	}
}
