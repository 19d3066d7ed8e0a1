/*
 * A payment-type button showing an icon: clicking it reports its type, and a matching type
 * disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayTypeBtn :  MonoBehaviour {

	private string payType;
	private Image icon;

	private void Awake(){
		icon = transform.FindChild("Icon").GetComponent<Image>();
		GetComponent<Button> ().onClick.AddListener (OnBtnClick);
	}

	public void InitData(Sprite sp,string payType){
		icon.sprite = sp;
		icon.SetNativeSize ();
		this.payType = payType;
	}

	private void OnBtnClick(){
		// SendMessageUpwards also reaches this object, so the clicked button disables itself.
		SendMessageUpwards ("OnTypeChange", payType);
	}

	public void OnTypeChange(string payType){
		GetComponent<Button> ().interactable = !this.payType.Equals (payType);
	}
}
