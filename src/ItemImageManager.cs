/*
 * On an updateData message, clears the Image material when the attr flag is true and applies the
 * shared sketch material when the flag is false or absent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemImageManager : MonoBehaviour {

	public string attr = "active";

	void updateData( Hashtable data)	{
		
		Image img = gameObject.GetComponent<Image>();
		
		if(img != null)	{
			
			if(data.ContainsKey(attr))	{
				
				if((bool)data[attr])	{
					img.material = null;
				}
				else	{
					img.material = UIIslandUpgrade.buildSketch;
				}
			}
			else	{			
				img.material = UIIslandUpgrade.buildSketch;
			}
		}
	}
}
