/*
 * Sets this object's Text, or failing that its TextMesh, from the attr key of a Hashtable
 * delivered as updateData, and toggles visibility from attr+"_display".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITextManager : MonoBehaviour
{
	public string attr;
	public string languageAttr;

	private void updateData(Hashtable data)
	{
		Text text = gameObject.GetComponent<Text>();
		if(text){
			//UI Text
			if (data.ContainsKey(attr)) {
				// An empty languageAttr shows the raw value; otherwise the value fills the
				// localized format string.
				text.text = (languageAttr.Length == 0 ? data[attr].ToString() : Utils.Format(Language.GetText(languageAttr), data[attr]));
			}
			if (data.ContainsKey(attr + "_display")) {
				text.enabled = (bool) data[attr + "_display"];
			}
		}else{
			if (data.ContainsKey(attr)) {
				TextMesh textMesh = gameObject.GetComponent<TextMesh>();
				if(textMesh){
					textMesh.text = (languageAttr.Length == 0 ? data[attr].ToString() : string.Format(Language.GetText(languageAttr),data[attr]));
				}
			}
			if (data.ContainsKey(attr + "_display")) {
				// Without a Text component, visibility goes through the MeshRenderer.
				MeshRenderer rdr = gameObject.GetComponent<MeshRenderer>();
				if(rdr){
					rdr.enabled = (bool) data[attr + "_display"];
				}
			}
		}
			


	}
}
