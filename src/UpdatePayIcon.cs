/*
 * Sets the pay icon for a pay type. The three bluePay sms types get their own sprites; any other
 * type gets the ios sprite on iPhone and the android sprite elsewhere. The image is then resized
 * to its sprite.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UpdatePayIcon : MonoBehaviour {

	public Sprite androidPay;
	public Sprite sms_id;
	public Sprite sms_vn;
	public Sprite sms_th;
	public Sprite ios;
	public Image currentIcon;
	public void UpdateIcon(string payType) {
		switch (payType) {
		case "bluePay.sms_id":
			currentIcon.sprite = sms_id;
			break;
		case "bluePay.sms_vn":
			currentIcon.sprite = sms_vn;
			break;
		case "bluePay.sms_th":
			currentIcon.sprite = sms_th;
			break;
		default:
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				currentIcon.sprite = ios;
			} else if (Application.platform == RuntimePlatform.Android) {
				currentIcon.sprite = androidPay;
			} else {
				currentIcon.sprite = androidPay;
			}
			break;
		}
		currentIcon.SetNativeSize ();
	}
}
