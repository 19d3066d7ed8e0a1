/*
 * Tracks one map island's level and gold and raises change events when the public setters alter
 * them. Parse writes the backing fields directly, so loading data fires no events.
 */
using System;
using UnityEngine;
using LitJson;

public class MapIslandData
{
	private int _id;
	
	private int _level;
	
	public event Action<int> LevelChange;
	
	private int _gold;
	
	public event Action<int> GoldChange;
	
	public int id
	{
		get
		{
			return _id;
		}
	}

	public int level
	{
		get
		{
			return _level;
		}
		set {
			// The check runs before clamping to 0–5, and the event receives the value as assigned.
			if(_level == value) return;
			_level = Mathf.Clamp(value,0,5);
			if(LevelChange!=null)LevelChange(value);
		}
	}
	
	public int gold
	{
		get
		{
			return _gold;
		}
		set
		{
			if(_gold == value)return;
			_gold = value;
			if(GoldChange!=null)GoldChange(value);
		}
	}
	
	public void Parse(int id, JsonData json)
	{
		_id = id;
		_level = JsonUtils.GetInt(json,"level",0);
		_gold = JsonUtils.GetInt(json,"gold",0);
	}
	
	public void Parse(int id)
	{
		_id = id;
		_level = 0;
		_gold = 0;
	}
}
