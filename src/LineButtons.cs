/*
 * Holds the guest and Line buttons and clears both click listener lists on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineButtons : MonoBehaviour
{
	public Button guestButton;
	public Button lineButton;

	void OnDestroy()
	{
		guestButton.onClick.RemoveAllListeners();
		lineButton.onClick.RemoveAllListeners();
	}
}
