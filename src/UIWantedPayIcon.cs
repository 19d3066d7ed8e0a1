/*
 * Sets its Image to the shop sprite for a payment type and resizes it to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWantedPayIcon : MonoBehaviour
{
	public void SetType(string type)
	{
        // "official" maps to "android" on Android and to "ios" on every other platform; any other
        // type is used unchanged.
        string newType = type == "official" ? Application.platform == RuntimePlatform.Android ? "android" : "ios" : type;

        Image image = GetComponent<Image>();
        image.sprite = Global.assets.shopSprites.getSprite(newType);
		image.SetNativeSize();
	}
}
