/*
 * Switches the popup title between the Facebook-connect heading and the spins heading, showing
 * only one of the two at a time.
 */
using UnityEngine;

public class UIFriendsHead : MonoBehaviour {

	public GameObject TitleFb;
	public GameObject TitleSpins;

	public void ShowFB(){
		TitleFb.SetActive(true);
		TitleSpins.SetActive(false);
	}

	public void ShowSpins(){
		TitleFb.SetActive(false);
		TitleSpins.SetActive(true);
	}

}
