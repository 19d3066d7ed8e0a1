/*
 * Opens a quick-buy popup for pet food: Show displays it with a mask, reports the opening over
 * HTTP and registers a back action, while UpdatePrice waits for payment data and fills in the
 * price. Pay starts a purchase of the chosen item and listens for cancel or failure so the buy
 * button can be used again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIPetQuickPayment : MonoBehaviour
{
	private static UIPetQuickPayment uiQuick;
	private Popup popUp;

	public Text price;
	public GameObject balance;
	public Text diamondBalance;
	public GameObject diamondIcon;
	public Button btn;
	public Text tip;
	public GameObject loading;
	public GameObject mask;

	private ShopListItem item;
	private UpdatePayIcon updatePayIcon;

	void Awake()
	{
		uiQuick = this;
		popUp = GetComponentInChildren<Popup>();
		popUp.independent = true;
		mask.SetActive(false);
		tip.text = string.Format("{0}:+600", Language.GetText("UI.Pet.desc.energy"));
		balance.SetActive(false);
		diamondIcon.SetActive(false);
	}

	public static void Show()
	{
		if (uiQuick.popUp.gameObject.activeInHierarchy) { return; }
		uiQuick.mask.SetActive(true);
		CoroutineProxy.Start(uiQuick.popUp.Show(false));
		CoroutineProxy.Start(uiQuick.UpdatePrice());
		Report();
		BackInfo info = new BackInfo(uiQuick.name);
		info.close = uiQuick.Hide;
		EventCenter.Invoke("WindowChange", info);
	}

	private static void Report()
	{
		WWWForm form = new WWWForm();
		form.AddField("type", "openQuickPay");
		form.AddField("subType", "food");
		HTTP.Submit("report/unity/", form);
	}

	IEnumerator UpdatePrice()
	{
		// A pay type missing from the known list, or no list at all, falls back to "official".
		if(PaymentData.types == null || System.Array.IndexOf(PaymentData.types, Global.userData.payType) < 0)
		{
			Global.userData.payType = "official";
		}
		balance.SetActive(Global.platform == Platform.Tencent);
		loading.SetActive(true);
		// The button stays disabled until price data for the pay type arrives.
		btn.interactable = false;
		while (!PaymentData.IsDataBack(Global.userData.payType))
		{
			yield return 0;
		}
		loading.SetActive(false);
		btn.interactable = true;
		// Uses only the first key of the pet's items; with no matching item the popup closes.
		foreach (string itemName in Pet.currentPet.items.Keys) {
			item = PaymentData.NeedFeedItem(itemName);
			break;
		}
		if (item == null) { Hide();  yield break; }
		price.text = PaymentData.FormatPrice(item.price, Global.userData.payType);
		diamondIcon.SetActive(Global.platform == Platform.Tencent);
		if (updatePayIcon == null)
		{
			updatePayIcon = GetComponentInChildren<UpdatePayIcon>();
		}
		updatePayIcon.UpdateIcon(Global.userData.payType);
	}

	public static void _Hide()
	{
		// Static entry that does nothing when no instance exists.
		if(uiQuick == null) { return; }
		uiQuick.Hide();
	}

	public void Hide()
	{
		StartCoroutine(popUp.Hide(false));
		uiQuick.mask.SetActive(false);
		BackInfo info = new BackInfo(uiQuick.name);
		EventCenter.Invoke("CloseWindow", info);
	}

	public void Pay()
	{
		// Cancel and failure both re-enable the button and then unsubscribe both handlers.
		EventCenter.AddListener("TransactionCanceled", BuyCancel);
		EventCenter.AddListener("TransactionFailed", BuyCancel);
		btn.interactable = false;
		// The purchase source is set and persisted before the shop call.
		PaymentData._saveSourceKey = "quick";
		PlayerPrefs.Save();
		ShopController.Pay(item.pid, Global.userData.payType, ShopType.Feed);
	}

	private void BuyCancel(object o = null)
	{
		btn.interactable = true;
		RemoveDeliveryListener();
	}

	private void RemoveDeliveryListener(object o = null)
	{
		EventCenter.RemoveListener("TransactionCanceled", BuyCancel);
		EventCenter.RemoveListener("TransactionFailed", BuyCancel);
	}
	
}
