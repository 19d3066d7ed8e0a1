/*
 * On updateData, a true attr flag gives the Text an outline and font size 20; otherwise any
 * outline is disabled and the size goes back to 18.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PriceStyleManager : MonoBehaviour {
	
	public string attr = "buy";
	
	void updateData( Hashtable data)	{

		Outline outline = gameObject.GetComponent<Outline>();

		if(data.ContainsKey(attr) && (bool)data[attr])	{

			// The outline is created once with a fixed colour and offset, and after that it is
			// only switched on or off.
			if(outline == null)
			{
				outline = gameObject.AddComponent<Outline>();
				Color32 color = new Color32(0x6d,0x38,0x04,0xff);	
				outline.effectColor = color;	
				outline.effectDistance = new Vector2(1.5f,-1.5f);
			}	
			else
			{
				outline.enabled = true;
			}
			GetComponent<Text>().fontSize = 20;
		}
		else	
		{
			//remove outline
			if(outline != null)	
			{
				outline.enabled = false;
			}
			GetComponent<Text>().fontSize = 18;

		}
	}
	
}
