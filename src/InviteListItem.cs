/*
 * Forwards the invite button's click to the onInvite callback, attaching its listener on enable
 * and removing it on disable so repeated enabling never adds duplicate listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InviteListItem : MonoBehaviour
{
	public UnityAction onInvite;
	public Button inviteButton;

	void OnEnable ()
	{
		inviteButton.onClick.AddListener (OnInvite);
	}

	void OnDisable ()
	{
		inviteButton.onClick.RemoveListener (OnInvite);
	}

	void OnInvite ()
	{
		if (onInvite != null) {
			onInvite();
		}
	}
}
