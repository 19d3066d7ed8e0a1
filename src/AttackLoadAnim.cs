/*
 * Swaps a player info view for a loading indicator and back, by setting the head group's alpha and
 * toggling the nick and loading children found in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackLoadAnim : MonoBehaviour {
	CanvasGroup head;
	GameObject nick;
	GameObject loading;
	
	void Start () {
		head = transform.Find ("HeadContainer").GetComponent<CanvasGroup> ();
		nick = transform.Find ("Nick").gameObject;
		loading = transform.Find ("Loading").gameObject;
	}

	public void OnShowInfo() {
		head.alpha = 1;
		nick.SetActive (true);
		loading.SetActive (false);
	}

	public void OnHideInfo() {
		head.alpha = 0;
		nick.SetActive (false);
		loading.SetActive (true);
	}
}
