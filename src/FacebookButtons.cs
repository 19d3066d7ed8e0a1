/*
 * Exposes the guest and Facebook buttons for LoginButtons to wire up, and drops their listeners
 * and references on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookButtons : MonoBehaviour
{

    public Button guestButton;
    public Button facebookButton;

    void OnDestroy()
    {
        guestButton.onClick.RemoveAllListeners();
        facebookButton.onClick.RemoveAllListeners();

        guestButton = null;
        facebookButton = null;
    }
}
