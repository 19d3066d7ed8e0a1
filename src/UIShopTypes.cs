/*
 * Forwards a pay-type change to every OnTypeChange receiver here or below, none required.
 */
using UnityEngine;

public class UIShopTypes : MonoBehaviour {

	public void ChangeBuyType (string payType) {
		BroadcastMessage ("OnTypeChange", payType, SendMessageOptions.DontRequireReceiver);
	}
}
