/*
 * On start, replaces this object's Image sprite with the LocalizationSprite's sprite and resizes
 * the Image to native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelLocalizationText : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Image img = GetComponent<Image>();
		LocalizationSprite ls = GetComponent<LocalizationSprite>();
		img.sprite = ls.GetSprite();
		img.SetNativeSize();
	}
}
