/*
 * Holds one wheel prize (slot index, icon, type and amount) and can turn it into a JSON object.
 */
using UnityEngine;
using LitJson;

public class OnlineReward
{
	public int index;
	public Sprite icon;
	public string type;
	public int num;

	/// <summary>
	/// Builds a one-key object from type and num, for example {"money":500}.
	/// </summary>
	public JsonData json
	{
		get 
		{ 
			JsonData json = new JsonData();
			json.SetJsonType(JsonType.Object);
			json[type] = num;	
			return json;
		}
	}
}
