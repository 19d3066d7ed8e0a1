/*
 * One wheel slot: an id, a type string and a long amount.
 */
using UnityEngine;

public class WheelItem
{
	public int id;
	public string type;
	public long value;
	
	public WheelItem(int id, string type, long value){
		this.id = id;
		this.type = type;
		this.value = value;
	}
}
