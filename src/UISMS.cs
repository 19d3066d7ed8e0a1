/*
 * Shows a single, lazily created SMS payment tip popup and reports whether the player confirmed
 * it. Show loads the prefab on first use, fills the tip text and registers OnBtnClose with the
 * WindowChange event; callers then read isOK and isActive.
 */
using UnityEngine;

using System.Security.Cryptography;
using UnityEngine.UI;
using LitJson;


public class UISMS : MonoBehaviour {

	public static bool isOK
	{
		get 
		{
			if (uiSMS == null)
			{
				return false;
			}
			return uiSMS.isClickOK;
		}
	}

	private static UISMS uiSMS;

	public static bool isActive
	{
		get 
		{
			if (uiSMS == null)
			{
				return false;
			}
			return uiSMS.mask.activeInHierarchy;
		}
	}

	public static void Show (ShopListItem item, string payType) {
		if (uiSMS == null) 
		{
			Init ();		
		}
		CoroutineProxy.Start (uiSMS.popUp.Show (false));
		uiSMS.transform.SetAsLastSibling ();
		uiSMS.isClickOK = false;
		uiSMS.mask.SetActive (true);
		uiSMS.GetComponentInChildren<Text> ().text = BluePayBackCode.GetSMSTip (item, payType);
		BackInfo info = new BackInfo (uiSMS.name);
		info.close = uiSMS.OnBtnClose;
		EventCenter.Invoke ("WindowChange", info);
	}


	private Popup popUp;
	private bool isClickOK;
	private GameObject mask;

	void Awake () {
		uiSMS = this;
		popUp = GetComponentInChildren<Popup> ();
	}

	private static void Init () {
		GameObject obj = Resources.Load<GameObject> ("Prefabs/UI/UI_SMS");
		Instantiate (obj);
		// Instantiate runs the new instance's Awake, which assigns uiSMS, so uiSMS can be used
		// here; the mask is its first child.
		uiSMS.mask = uiSMS.transform.GetChild (0).gameObject;
	}

	public void OnBtnOK()  {
		OnBtnClose ();
		// Set after OnBtnClose because that method clears the flag; in the other order isOK would
		// stay false.
		isClickOK = true;
	}

	public void OnBtnClose() {
		StartCoroutine (popUp.Hide(false));
		uiSMS.mask.SetActive (false);
		isClickOK = false;
		BackInfo info = new BackInfo(uiSMS.name);
		EventCenter.Invoke("CloseWindow", info);
	}

}
