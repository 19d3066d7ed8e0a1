/*
 * Fills one shop row from a ShopListItem and starts a purchase for its product id when its button
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UIShopListItem : MonoBehaviour {

	public Image icon;

	public GameObject original;
	private Text txtOriginal;

	public GameObject send;
	private Text txtSendOld;
	private Text txtSendNew;

	public GameObject flag;
	private Text txtFlag;

	public Text price;

	public GameObject diamondIcon;

	public Button btn;

	private string pid;

	public ShopType type;

	void Awake () {
		txtOriginal = original.GetComponent<Text> ();
		txtSendNew = send.transform.GetChild (0).GetComponent<Text> ();
		txtSendOld = send.transform.GetChild (1).GetComponent<Text> ();
		txtFlag = flag.GetComponentInChildren<Text> ();
	}

	void Start () {
		btn.onClick.AddListener (OnBtnCLick);
	}

	public void OnBtnCLick () {
		PaymentData._saveSourceKey = "store";
		PlayerPrefs.Save ();
		// Guest players buying a Wanted item are sent to the connect prompt instead of paying.
		if (type == ShopType.Wanted && Global.isGuest) {
			StartCoroutine (UIWantedConnectFB.Show ());
			return;
		}
		ShopController.Pay (pid, UIShop.payType, type, null);
	}

	public void InitData (ShopListItem item, Sprite sp) {
		pid = item.pid;
		icon.sprite = sp;
		icon.SetNativeSize ();
		original.SetActive (item.dis <= 1);
		send.SetActive (item.dis > 1);
		flag.SetActive (item.dis > 1);
		if (item.dis > 1) {
			txtSendOld.text = PaymentData.GetItemDesc (item);
			// A dis above 1 is a bonus: with buyNum 500 and dis 1.2, the new amount is 500 * 120 /
			// 100 = 600 and the flag reads "+20%".
			txtSendNew.text = PaymentData.GetItemDesc (item.buyType, item.buyNum * Mathf.RoundToInt(item.dis * 100) / 100);
			txtFlag.text = string.Format ("+{0}%", Mathf.RoundToInt ((item.dis - 1) * 100));
		} else {
			txtOriginal.text = PaymentData.GetItemDesc (item);
		}
		// Stored for OnBtnCLick and read by UIShopItemBtn; the price is formatted for the shop's
		// current pay type.
		type = item.buyType;
		price.text = PaymentData.FormatPrice ( item.price, UIShop.payType);
		diamondIcon.SetActive (false);
	}
}
