/*
 * Collects card details for pay types that need them. Show marks input complete at once for sms
 * types, "official" or types without a currency, and otherwise opens the form. Callers poll
 * isInputComplete and then read txtInput, which holds "cardNo" and "serialNo". Initialize must
 * have created the instance before a type that needs the form is shown.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class UIVerification : MonoBehaviour {

	private static UIVerification uiVerification = null;

	public static bool isInputComplete
	{
		get {return _isInputComplete;}
	}

	public static Hashtable txtInput
	{
		get {return _txtInput;}
	}

	public static IEnumerator Initialize () {
		if (uiVerification != null) {
			yield break;
		}
		ResourceRequest request = Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_Verification");
		yield return request;
		uiVerification = (Instantiate (request.asset as GameObject) as GameObject).GetComponent<UIVerification> ();
	}

	public static void Show (string payType) {
		if (payType.Contains ("sms") || payType.Equals ("official")) {
			_isInputComplete = true;
			return;
		}

		string currency = PaymentData.GetCurrency (payType);
		if (currency == null) {
			_isInputComplete = true;
			return;
		}
		BackInfo info = new BackInfo (uiVerification.name);
		info.close = uiVerification.Close;
		EventCenter.Invoke ("WindowChange", info);
		CoroutineProxy.Start (uiVerification.popUp.Show (false));
		uiVerification.mask.SetActive (true);
		foreach (GameObject go in uiVerification.inputs) {
			go.GetComponent<InputField>().text = string.Empty;
		}
		string payLower = payType.ToLower ();
		// Pay type names are matched by lowercase substring. A name in neither list keeps the
		// second field's visibility and requirement from the previous showing.
		if (payLower.Contains ("truemoney") || payLower.Contains ("12call") || payLower.Contains ("telkomsel") || payLower.Contains ("happy")) {
			uiVerification.inputs[1].SetActive(false);
			uiVerification.isShow2Input = false;
		} 
		if (payLower.Contains ("viettel") || payLower.Contains("vinafone") || payLower.Contains("vtc") || payLower.Contains("unipin") || payLower.Contains("mobifone")) {
			uiVerification.inputs[1].SetActive(true);
			uiVerification.isShow2Input = true;
		}
	}

	public GameObject[] inputs;
	public VerticalLayoutGroup layoutGroup;
	public Popup popUp;

	private GameObject mask;
	private bool isShow2Input;

	private static bool _isInputComplete;
	private static Hashtable _txtInput;

	void Awake () {
		popUp.transform.FindChild ("BG/Close").GetComponent<Button> ().onClick.AddListener (Close);
		popUp.transform.FindChild ("BG/Layout/OK").GetComponent<Button> ().onClick.AddListener (OnClickOK);
		mask = transform.FindChild ("Mask").gameObject;
		mask.SetActive (false);
	}

	void Close () {
		StartCoroutine (popUp.Hide (false));
		mask.SetActive (false);
		ResetInfo ();
		BackInfo info = new BackInfo(uiVerification.name);
		EventCenter.Invoke("CloseWindow", info);
	}

	void OnClickOK () {
		// Close calls ResetInfo first, so a missing card number, or a missing serial number when
		// two fields are shown, leaves input incomplete and txtInput null.
		Close ();
		string cardNo = inputs [0].GetComponent<InputField> ().text;
		if (string.IsNullOrEmpty (cardNo)) { return;}

		string sNo = inputs [1].GetComponent<InputField> ().text;
		if (isShow2Input && string.IsNullOrEmpty (sNo)) { return;}

		_isInputComplete = true;
		_txtInput = new Hashtable ();
		_txtInput.Add ("cardNo", cardNo);
		// With one field shown, serialNo holds the hidden field's text, which Show cleared to
		// empty.
		_txtInput.Add ("serialNo", sNo);
	}

	/// <summary>
	/// Also used by Close, so dismissing the form leaves input incomplete.
	/// </summary>
	public static void ResetInfo () {
		_isInputComplete = false;
		_txtInput = null;
	}
}
