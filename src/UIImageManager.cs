/*
 * Applies a Hashtable delivered as updateData. The attr key carries a Sprite for this Image and
 * attr+"_display" its enabled flag. Unless scale is set, the rect takes the sprite's pixel size.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIImageManager : MonoBehaviour
{
	public string attr;
	public bool scale;

	private void updateData(Hashtable data)
	{
		if (data.ContainsKey(attr + "_display")) {
			gameObject.GetComponent<Image>().enabled = (bool) data[attr + "_display"];
		}
		if (data.ContainsKey(attr)) {
			Sprite sp = (Sprite) data[attr];
			gameObject.GetComponent<Image>().sprite = sp;
			if(sp && !scale)
			{
                gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width,sp.rect.height );
			}
		}
    }
}
