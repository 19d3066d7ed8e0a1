/*
 * Drives the quick-payment popup shown when the player lacks money or energy. Static Show or
 * MapMoneyNotEnough record what to sell and set isShow; the instance's Update sees the change and
 * opens the popup, then UpdateDisplayInfo fills it once pay data for the user's pay type is ready.
 * While the first-pay offer is on screen and not timed out, requests are diverted to it instead.
 * Buy hands the chosen pid to ShopController.Pay and re-enables its button on cancel or failure
 * events. Initialize must create root and popup before the static entry points run, and Logout
 * clears them.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIQuickPayment : MonoBehaviour
{
    /// <summary>
    /// Shared by all static entry points; set by Initialize and cleared on logout.
    /// </summary>
    private static GameObject root;
    private static Popup popup;

    private static ShopType _type;
    /// <summary>
    /// isShow is the state requested from static code, currentShow the one Update last applied; a
    /// mismatch makes Update call _Show or _Hide on the next frame.
    /// </summary>
    private static bool isShow;
    private static bool currentShow;

    public GameObject loading;
    public Button btn;
    public Text timeEnergy;
    public UpdatePayIcon updatePayIcon;
    public Sprite bgEnergy;
    public Sprite bgMoney;
    public Image bgInside;

    /// <summary>
    /// Found from the scene by the show methods; while set, Update writes its next-energy time into
    /// timeEnergy every frame.
    /// </summary>
    private WheelEnergy timeRemain;

    private string pid = string.Empty;

    /// <summary>
    /// _source labels reports ("map", "build" or "wheel"), _num is the money needed for choosing a
    /// pack, and _onClose runs only when the player closes through Hide.
    /// </summary>
    private static string _source;
    private static long _num;
    private static UnityAction _onClose;

    /// <summary>
    /// Asks Update to refresh the display once the popup is active; _Show sets it and Update clears
    /// it after starting the refresh.
    /// </summary>
    private static bool updateData = true;

    private int diamondCount;

    public static bool isActive
    {
        get { return isShow; }
    }

    /// <summary>
    /// With the first-pay offer open and not timed out, FirstPay is raised with skipType Money and
    /// nothing else is set; otherwise the popup opens as independent with the needed amount and
    /// source "map".
    /// </summary>
    public static void MapMoneyNotEnough(long money, UnityAction onClose = null)
    {
        if (FindObjectOfType<UIFirstPay>() != null && !UIFirstPay.isTimeOut)
        {
            UIFirstPay.source = "firstPay_build";
            EventCenter.Invoke("FirstPay", Utils.Hash("skipType", ShopType.Money));
            FirstPayReport();
            return;
        }
        if (root.GetComponent<UIQuickPayment>().timeRemain == null)
            if (FindObjectOfType<WheelEnergy>() != null)
            {
                root.GetComponent<UIQuickPayment>().timeRemain = FindObjectOfType<WheelEnergy>();
            }
        popup.independent = true;
        isShow = true;
        _onClose = onClose;
        _num = money;
        _source = "map";
        _type = ShopType.Money;
    }

    /// <summary>
    /// Same diversion as MapMoneyNotEnough except for Energy, and _source is still set on the
    /// diverted path: "build" for Money, "wheel" for any other type.
    /// </summary>
    public static void Show(ShopType type, UnityAction onClose = null, long money = 0)
    {
        if (FindObjectOfType<UIFirstPay>() != null && !UIFirstPay.isTimeOut && type != ShopType.Energy)
        {
            UIFirstPay.source = "firstPay_build";
            EventCenter.Invoke("FirstPay", Utils.Hash("skipType", type));
            FirstPayReport();
            _source = type == ShopType.Money ? "build" : "wheel";
            return;
        }
        if (root.GetComponent<UIQuickPayment>().timeRemain == null)
            if (FindObjectOfType<WheelEnergy>() != null)
            {
                root.GetComponent<UIQuickPayment>().timeRemain = FindObjectOfType<WheelEnergy>();
            }
        popup.independent = false;
        isShow = true;
        _type = type;
        _onClose = onClose;
        _num = money;
        _source = type == ShopType.Money ? "build" : "wheel";
    }


    private static void FirstPayReport()
    {
        WWWForm fields = new WWWForm();
        fields.AddField("type", "firstPay");
        fields.AddField("subType", "quick");
        HTTP.Submit("report/unity/", fields);
    }

    public static void CloseWithClean()
    {
        _onClose = null;
        EventCenter.Invoke("HideQuickPayment", null);
    }

    /// <summary>
    /// Also stores the source as PaymentData._saveSubType, which ShopController sends with orders.
    /// </summary>
    private static void ReportOpen()
    {
        WWWForm fields = new WWWForm();
        fields.AddField("type", "openQuickPay");
        fields.AddField("subType", _source);
        HTTP.Submit("report/unity", fields, null);
        PaymentData._saveSubType = _source;
    }

    /// <summary>
    /// The prefab is loaded only while root is null; the Logout listener is added on every call.
    /// </summary>
    public static IEnumerator Initialize()
    {
        if (root == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_QuickPayment");
            yield return request;
            root = Instantiate<GameObject>(request.asset as GameObject);
            root.name = "UI_QuickPayment";
            popup = root.GetComponentInChildren<Popup>();

            var rectT = root.GetComponent<RectTransform>();
            rectT.localScale = Vector3.one;
            rectT.anchoredPosition = Vector2.zero;
        }
        EventCenter.AddListener("Logout", OnLogout);
    }

    /// <summary>
    /// Drops the static references so the next Initialize builds a new popup.
    /// </summary>
    private static void OnLogout(object o)
    {
        root = null;
        popup = null;
        _onClose = null;
        _num = 0;
    }

    void Awake()
    {
        // The energy timer text shows only while islandId is 1 or less.
        timeEnergy.gameObject.SetActive(Global.islandData.islandId > 1 ? false : true);
    }

    void Update()
    {
        if (timeRemain != null)
        {
            timeEnergy.text = String.Format(Language.GetText("UI.shop.timeEnergy"), (object)timeRemain.formatNextTime());
        }

        if (isShow != currentShow)
        {
            currentShow = isShow;
            if (isShow)
            {
                loading.SetActive(false);
                _Show();
            }
            else
            {
                _Hide();
            }
        }

        // Refreshes once per show, and only after the popup is active.
        if (updateData && popup != null && popup.gameObject.activeSelf)
        {
            StartCoroutine(UpdateDisplayInfo());
            updateData = false;
        }
    }

    private IEnumerator UpdateDisplayInfo()
    {

        // Falls back to "official" when the saved pay type is missing from the available types.
        if (PaymentData.types == null || Array.IndexOf(PaymentData.types, Global.userData.payType) < 0)
        {
            Global.userData.payType = "official";
        }
        // Placeholders first, then the loading indicator stays until data for the pay type
        // arrives.
        WaitForLoad();
        loading.SetActive(true);
        while (!PaymentData.IsDataBack(Global.userData.payType))
        {
            yield return 0;
        }
        loading.SetActive(false);
        ShopListItem item = null;
        // Money picks a pack by the required amount; other types ask for an energy pack, passing
        // whether the pay type is official.
        if (_type == ShopType.Money)
        {
            item = PaymentData.GetItemByMoney4QuickPay(_num, Global.userData.payType);
        }
        else
        {
            item = PaymentData.NeedItemByTili(Global.userData.payType == "official");
        }
        Hashtable displayHt = new Hashtable();
        if (_type == ShopType.Money)
        {
            displayHt["moneyTitle"] = true;
            displayHt["moneyIcon_display"] = true;
            displayHt["moneyNum_display"] = true;
            displayHt["moneyTitle_display"] = true;

            displayHt["energyIcon_display"] = false;
            displayHt["energyNum_display"] = false;
            displayHt["energyTitle_display"] = false;

            // Rate is quickDis if above 1, else dis if above 1, else 1. E.g. quickDis 1.5 shows
            // "+50%", the old amount buyNum 1000 and the new amount 1500.
            var DiscountRate = item.quickDis > 1 ? item.quickDis : item.dis > 1 ? item.dis : 1;
            if (DiscountRate != 1)
            {
                displayHt["DisRate"] = string.Format("+{0}%", ((DiscountRate - 1) * 100).ToString());
                displayHt["oldMoney"] = Utils.FormatNum(item.buyNum);
                displayHt["oldMoney_display"] = true;
            }
            displayHt["DisRate_display"] = DiscountRate == 1 ? false : true;

            displayHt["moneyNum"] = Utils.FormatNum(Mathf.RoundToInt(item.buyNum * DiscountRate));
        }
        else
        {
            displayHt["energyTitle"] = true;
            displayHt["energyIcon_display"] = true;
            displayHt["energyNum_display"] = true;
            displayHt["energyTitle_display"] = true;

            displayHt["moneyIcon_display"] = false;
            displayHt["moneyNum_display"] = false;
            displayHt["moneyTitle_display"] = false;

            var DiscountRate = item.quickDis > 1 ? item.quickDis : item.dis > 1 ? item.dis : 1;
            if (DiscountRate != 1)
            {
                displayHt["DisRate"] = string.Format("+{0}%", ((DiscountRate - 1) * 100).ToString());
                displayHt["oldEnergy"] = "+" + item.buyNum.ToString();
                displayHt["oldEnergy_display"] = true;
            }
            displayHt["DisRate_display"] = DiscountRate == 1 ? false : true;

            displayHt["energyNum"] = "+" + Mathf.RoundToInt(item.buyNum * DiscountRate);
        }
        displayHt["diamond_display"] = false;
        displayHt["price"] = PaymentData.FormatPrice(item.price, Global.userData.payType);
        displayHt["diamond_display"] = Global.platform == Platform.Tencent;

        // The popup is activated for the broadcast and then set back, so its children receive the
        // data even while it is hidden.
        var popupActive = popup.gameObject.activeSelf;
        popup.gameObject.SetActive(true);
        BroadcastMessage("updateData", displayHt);
        popup.gameObject.SetActive(popupActive);

        // This pack's pid is what Buy later pays for.
        pid = item.pid;
        if (updatePayIcon == null)
        {
            updatePayIcon = GetComponentInChildren<UpdatePayIcon>();
        }
        updatePayIcon.UpdateIcon(Global.userData.payType);
    }

    /// <summary>
    /// 如果数据没有下载下来，就先显示空的占位数据
    /// </summary>
    private void WaitForLoad()
    {
        // Shows only the title and icon for the current type, with amounts, price and discount
        // hidden until the data arrives.
        Hashtable displayHt = new Hashtable();
        displayHt["moneyTitle"] = _type == ShopType.Money;
        displayHt["moneyTitle_display"] = _type == ShopType.Money;
        displayHt["moneyIcon_display"] = _type == ShopType.Money;
        displayHt["moneyNum_display"] = false;
        displayHt["oldMoney_display"] = false;

        displayHt["energyTitle"] = _type == ShopType.Energy;
        displayHt["energyTitle_display"] = _type == ShopType.Energy;
        displayHt["energyIcon_display"] = _type == ShopType.Energy;
        displayHt["energyNum_display"] = false;
        displayHt["oldEnergy_display"] = false;

        displayHt["balance_display"] = false;

        displayHt["diamond_display"] = false;
        displayHt["DisRate_display"] = false;
        displayHt["off_display"] = false;

        displayHt["offNum"] = string.Empty;
        displayHt["price"] = string.Empty;
        BroadcastMessage("updateData", displayHt);
    }

    /// <summary>
    /// The player's close: runs _onClose, which _Hide alone (used by HideQuickPayment and More)
    /// does not.
    /// </summary>
    public void Hide()
    {
        _Hide();
        if (_onClose != null) _onClose();
    }

    private void _Hide(object o = null)
    {
        // Both flags are reset so Update does not reopen it, and the listener added in _Show is
        // removed.
        isShow = false;
        currentShow = false;
        CoroutineProxy.Start(popup.Hide(false));
        EventCenter.RemoveListener("HideQuickPayment", _Hide);

        EventCenter.Invoke("CloseWindow", new BackInfo(name));
    }

    private void _Show()
    {
        // Registered so CloseWithClean can close it through HideQuickPayment; WindowChange passes
        // Hide as the close action.
        EventCenter.AddListener("HideQuickPayment", _Hide);
        updateData = true;
        CoroutineProxy.Start(popup.Show(false));
        bgInside.sprite = _type == ShopType.Money ? bgMoney : bgEnergy;
        btn.interactable = true;


        EventCenter.Invoke("WindowChange", new BackInfo(name) { close = Hide });
        ReportOpen();

        if (_type == ShopType.Money)
            timeEnergy.enabled = false;
        else timeEnergy.enabled = true;
    }

    /// <summary>
    /// 点击购买
    /// </summary>
    public void Buy()
    {
        // Cancel and failure events re-enable the button; after success it stays disabled until
        // the next _Show.
        EventCenter.AddListener("TransactionCanceled", BuyCancel);
        EventCenter.AddListener("TransactionFailed", BuyCancel);
        btn.interactable = false;
        // Marks the source as "quick", which makes UpdateProperty apply quickDis.
        PaymentData._saveSourceKey = "quick";
        PlayerPrefs.Save();
        ShopController.Pay(pid, Global.userData.payType, _type);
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


    /// <summary>
    /// Closes without running _onClose and opens the shop on tab 0 for Money, 1 otherwise.
    /// </summary>
    public void More()
    {
        _Hide();
        UIShop.Show(_type == ShopType.Money ? 0 : 1);
    }
}
