/*
 * Packs its type, param, own GameObject and name into a Hashtable and sends it upward as a
 * clickDelegate message to whichever ancestor handles it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ClickDelegate : MonoBehaviour {

	public string type;
	public string param = string.Empty;

	public void click() {
		Hashtable ht = new Hashtable();
		ht["type"] = type;
		ht["targetName"] = gameObject.name;
		ht["target"] = gameObject;
		ht["param"] = param;
		SendMessageUpwards("clickDelegate", ht);
	}
}
