/*
 * Shows the shop header counters for the selected tab. Every tab change first hides all counters
 * and shows the diamond counter only on the Tencent platform, then turns on that tab's own
 * counters with fresh values. The money and diamond texts also update on their change events.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopTitles : MonoBehaviour {

	public GameObject money;
	private Text txtMoney;

	public GameObject spin;
	private Text txtSpin;

	public GameObject food;
	private Text txtFood;

	public GameObject wanted;
	private Text txtWanted;

	public GameObject diamond;
	private Text txtDiamond;

	void Awake () {
		txtMoney = money.GetComponentInChildren<Text> ();
		txtSpin = spin.GetComponentInChildren<Text> ();
		txtFood = food.GetComponentInChildren<Text> ();
		txtWanted = wanted.GetComponentInChildren<Text> ();
		txtDiamond = diamond.GetComponentInChildren<Text> ();
		EventCenter.AddListener ("MoneyChanged", OnMoneyChanged);
		EventCenter.AddListener ("DiamondChanged", OnDiamondChanged);
	}

	/// <summary>
	/// Updates the text even while the money counter is hidden.
	/// </summary>
	void OnMoneyChanged (object obj) {
		txtMoney.text = Utils.FormatNum (Global.userData.money);
	}

	void OnDiamondChanged (object obj) {
		txtDiamond.text = Utils.FormatNum (Global.tencentUserData.diamond);
	}

	/// <summary>
	/// Tab 3 shows only the diamond counter; an index outside 0 to 3 leaves the counters as they
	/// are.
	/// </summary>
	public void ChangeTab (int index) {
		switch (index) {
		case 1:
			ShowSpin ();
			break;
		case 0:
			ShowMoney ();
			break;
		case 2:
			ShowResources ();
			break;
		case 3:
			HideAllAndAotuShowDiamond ();
			break;
		default:
			break;
		}
	}

	void ShowSpin () {
		HideAllAndAotuShowDiamond ();
		spin.SetActive (true);
		txtSpin.text = Global.wheelData.energy.ToString ();
	}

	void ShowMoney () {
		HideAllAndAotuShowDiamond ();
		money.SetActive (true);
		txtMoney.text = Utils.FormatNum (Global.userData.money);
	}

	void ShowResources () {
		HideAllAndAotuShowDiamond ();
		food.SetActive (true);
		wanted.SetActive (true);
		txtFood.text = Utils.FormatNum (Pet.curFoodNum);
		txtWanted.text = Global.userData.wantedCount.ToString ();
	}

	void HideAllAndAotuShowDiamond () {
		spin.SetActive (false);
		money.SetActive (false);
		food.SetActive (false);
		wanted.SetActive (false);
		diamond.SetActive (Global.platform == Platform.Tencent);
	}
}
