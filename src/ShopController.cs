/*
 * Runs a purchase from request to reward. Pay stores the product, pay type, shop type and success
 * callback in static fields, then Request picks a route by editor, platform and pay type.
 * Store-billing routes create a server order, hand it to a native SDK, and finish in Delivery or
 * IxnelixPaymentResult when EventCenter relays the SDK result. SMS and cash-card routes run as
 * coroutines that wait on their dialogs before awaiting the order response, and an SDK success
 * code leads to QueryOrder polling the server. Each success branch ends in OnPaySuccess, which
 * isPaySuccessed limits to once per Pay call and which credits the item from the stored fields, so
 * a new Pay overwrites any purchase still in flight.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 处理所有计费相关的逻辑，包括蓝付、安卓内购等的调用
/// </summary>
public class ShopController
{
    /// <summary>
    /// The "paying" tip shown by the card and SMS coroutines; static, so it holds the last one
    /// shown, and failure branches, QueryOrder and OnPaySuccess hide it.
    /// </summary>
    public static TopTip topTip;

    /// <summary>
    /// Server order id from the latest successful order response; QueryOrder sends it, so it must
    /// be set before polling starts.
    /// </summary>
    private static string mOrderId = string.Empty;

    /// <summary>
    /// The running card or SMS coroutine; Request stops it before starting another, so only one
    /// dialog flow runs at a time.
    /// </summary>
    private static Coroutine coroutine;
    /// <summary>
    /// Arguments of the last Pay call: UpdateProperty reads them to find the item to credit,
    /// OnPaySuccess saves mPayType as the user's pay type, and BluePayCallback passes mPayType to
    /// QueryOrder.
    /// </summary>
    private static string mPayType;
    private static string mPid;
    private static ShopType mBuyType;
    /// <summary>
    /// Reset by Pay and set by OnPaySuccess; QueryOrder and BluePayCallback check it so a purchase
    /// is credited once.
    /// </summary>
    private static bool isPaySuccessed;

    /// <summary>
    /// Optional action run last in OnPaySuccess; each Pay replaces it, with null when none is
    /// given.
    /// </summary>
    private static UnityAction successCallback;

    /// <summary>
    /// 统一发起购买请求
    /// </summary>
    public static void Pay(string pid, string payType, ShopType buyType = ShopType.Pay, UnityAction success = null)
    {
        // Stored before routing because the success handlers run later from callbacks and read
        // these fields, not the arguments.
        mPid = pid;
        mPayType = payType;
        mBuyType = buyType;
        successCallback = success;
        // Cleared so the once-only guard in OnPaySuccess applies per purchase; without it a second
        // purchase would never be credited.
        isPaySuccessed = false;
        Request(pid, payType, buyType);

    }

    /// <summary>
    /// 发起交易请求，按照不同的情况调用
    /// </summary>
    private static void Request(string pid, string payType, ShopType buyType = ShopType.Pay)
    {
        // In the editor no payment happens; EditorTest credits the item at once.
        if (Utils.IsUnityEditor())
        {
            EditorTest(pid);
            return;
        }
        // Platform.Ixnelix ignores payType and always uses its own order endpoint.
        if (Global.platform == Platform.Ixnelix)
        {
            PayIxnelix(pid);
        }
        else
        {
            // Exact match only: the literal "official" uses store billing, every other value goes
            // to the SMS or cash-card branches.
            if (payType.Equals("official"))
            {
                PayOfficial(pid);
                return;
            }

            // A pay type containing "sms" is swapped for the first entry of PaymentData.types that
            // contains "sms"; if none does, the caller's value is kept.
            if (payType.Contains("sms"))
            {
                foreach (var type in PaymentData.types)
                {
                    if (type.Contains("sms"))
                    {
                        payType = type;
                        break;
                    }
                }
                // Stop the previous coroutine first so two dialogs never wait at once, then track
                // the new one in the static field.
                if (coroutine != null) CoroutineProxy.Stop(coroutine);
                coroutine = CoroutineProxy.Start(PayBluePaySMS(pid, payType, buyType));
                return;
            }

            // Any remaining pay type is handled as a cash card.
            if (coroutine != null) CoroutineProxy.Stop(coroutine);
            coroutine = CoroutineProxy.Start(PayBluePayCashCard(pid, payType, buyType));
        }
    }

    private static void PayOfficial(string pid)
    {
        ShopListItem item = PaymentData.GetItemByPid(pid);

        // A Diamond item on Platform.Tencent goes to TencentDelegate.Pay with buyNum as the amount
        // and returns without a server order.
        if (Global.platform == Platform.Tencent && item != null && item.buyType == ShopType.Diamond)
        {
            TencentDelegate.Pay((int)item.buyNum, false, (bool isSuccess) =>
            {
                if (isSuccess)
                {
                }
            });
            return;
        }

        // The loading overlay goes up before the order request; OnPaySuccess and the order-failure
        // branch of the Android route take it down.
        EventCenter.Invoke("LoadingActive", true);
        WWWForm form = new WWWForm();
        form.AddField("pid", pid);
        // src and subType record where the purchase started (UIQuickPayment.Buy sets src,
        // ReportOpen sets subType) and travel with each order.
        form.AddField("src", PaymentData._saveSourceKey);
        form.AddField("subType", PaymentData._saveSubType);
        if (Utils.IsAndroid())
        {
            // On Platform.Tencent the server settles the purchase: ret 0 counts as success, and
            // the cached diamond count is taken from the response's balance, falling back to the
            // cached count minus buyNum.
            if (Global.platform == Platform.Tencent)
            {
                form.AddField("pf", Global.tencentUserData.pf);
                form.AddField("pfKey", Global.tencentUserData.pfKey);
                form.AddField("payToken", Global.tencentUserData.payToken);
                HTTP.Submit("tencentPay/buy", form, (JsonData json) =>
                {
                    if (JsonUtils.GetInt(json, "ret") != 0) return;
                    OnPaySuccess();
                    Global.tencentUserData.diamond = JsonUtils.GetInt(json, "balance", Global.tencentUserData.diamond - (int)item.buyNum);
                });
            }
            else
            {
                // The server must answer ret 0 with an orderId before the native purchase starts;
                // Delivery is registered first so the PaymentDelivery event relaying the SDK
                // result reaches it.
                HTTP.Submit("androidPay/order/", form, (JsonData ret) =>
                {
                    if (JsonUtils.GetInt(ret, "ret") == 0 && ret.Keys.Contains("orderId"))
                    {
                        EventCenter.AddListener("PaymentDelivery", Delivery);
                        mOrderId = JsonUtils.GetString(ret, "orderId");
                        Hashtable ht = new Hashtable();
                        ht.Add("orderId", mOrderId);
                        ht.Add("sku", pid);
                        AndroidNative.PayGoogle(ht);
                    }
                    else
                    {
                        EventCenter.Invoke("LoadingActive", false);
                    }
                });
            }
        }
        else if (Utils.IsIPhone())
        {
            // The iOS route registers Delivery and starts the native purchase straight away,
            // without waiting for the order response.
            EventCenter.AddListener("PaymentDelivery", Delivery);
            HTTP.Submit("iosPay/order", form, (JsonData ret) =>
            {
            });
            IOSNative.Buy(pid);
        }
    }

    /// <summary>
    /// Ixnelix平台用充值入口
    /// </summary>
    private static void PayIxnelix(string pid)
    {
        EventCenter.Invoke("LoadingActive", true);
        WWWForm form = new WWWForm();
        form.AddField("pid", pid);
        form.AddField("src", PaymentData._saveSourceKey);
        // Only ret 0 with an orderId adds the result listener and starts the SDK; mOrderId is kept
        // for QueryOrder after the SDK reports success.
        HTTP.Submit("ixneLix/order/", form, (JsonData ret) =>
        {
            if (JsonUtils.GetInt(ret, "ret") == 0 && ret.Keys.Contains("orderId"))
            {
                EventCenter.AddListener("IxnelixPaymentResult", IxnelixPaymentResult);
                mOrderId = JsonUtils.GetString(ret, "orderId");
                IxneLixDelegate.Buy(pid, mOrderId);
            }
            else
            {
                EventCenter.Invoke("LoadingActive", false);
            }

        });
    }

    #region 蓝付短信及点卡支付

    /// <summary>
    /// 调起蓝付SMS付款
    /// </summary>
    private static IEnumerator PayBluePaySMS(string pid, string payType, ShopType buyType)
    {
        // The order operation is created before the dialog opens, but the coroutine only awaits it
        // after the player confirms.
        WWWForm form = new WWWForm();
        form.AddField("type", payType);
        form.AddField("pid", pid);
        form.AddField("buyType", (int)buyType);
        form.AddField("src", PaymentData._saveSourceKey);
        form.AddField("subType", PaymentData._saveSubType);

        // Wanted and Feed items also send subItem, taken from the item matching pid, pay type and
        // shop type.
        switch (buyType)
        {
            case ShopType.Wanted:
            case ShopType.Feed:
                ShopListItem item = PaymentData.GetItem(pid, payType, buyType);
                form.AddField("subItem", item.subItem);
                break;
        }

        HTTPOperation operation = HTTP.Submit("bluePay/order/", form);
        UISMS.Show(PaymentData.GetItem(pid, payType, buyType), payType);
        // Polls each frame until the dialog closes; without confirmation the coroutine ends before
        // showing loading or reading the order.
        while (UISMS.isActive)
        {
            yield return 0;
        }

        if (!UISMS.isOK)
        {
            yield break;
        }

        EventCenter.Invoke("LoadingActive", true);
        // The tip stays on screen until a failure branch, QueryOrder or OnPaySuccess hides it.
        string tip = BluePayBackCode.GetPayingText();
        topTip = TopTip.ShowForever(tip);

        yield return CoroutineProxy.Start(operation);

        JsonData ret = operation.GetJsonData();
        // With ret 0 and an orderId, Android passes the SMS payment to the native layer with the
        // item's price plus the currency and SMS id for this pay type; this coroutine does not
        // wait for the payment result, and other platforms do nothing further.
        if (JsonUtils.GetInt(ret, "ret") == 0 && ret.Keys.Contains("orderId"))
        {
            mOrderId = JsonUtils.GetString(ret, "orderId");
            if (Utils.IsAndroid())
            {
                Hashtable ht = new Hashtable();
                ht.Add("transactionId", mOrderId);
                ht.Add("currency", PaymentData.GetCurrency(payType));
                ht.Add("price", PaymentData.GetItemByPid(pid).price);
                ht.Add("smsId", PaymentData.GetsmsID(payType));
                ht.Add("propsName", "");
                ht.Add("isShowDialog", false);
                AndroidNative.PayMSM(ht);
            }
        }
        else
        {
            // Any other response shows the network error and undoes the loading overlay and tip.
            NetUtils.BadNetwork();
            EventCenter.Invoke("LoadingActive", false);
            topTip.Hide();
        }
        coroutine = null;
    }

    /// <summary>
    /// 调起蓝付点卡支付
    /// </summary>
    private static IEnumerator PayBluePayCashCard(string pid, string payType, ShopType buyType)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", payType);
        form.AddField("pid", pid);
        form.AddField("buyType", (int)buyType);
        form.AddField("src", PaymentData._saveSourceKey);
        form.AddField("subType", PaymentData._saveSubType);

        switch (buyType)
        {
            case ShopType.Wanted:
            case ShopType.Feed:
                ShopListItem item = PaymentData.GetItem(pid, payType, buyType);
                form.AddField("subItem", item.subItem);
                break;
        }
        // ResetInfo clears earlier input so the wait below is not ended by a previous purchase's
        // completed state.
        HTTPOperation operation = HTTP.Submit("bluePay/order/", form);
        UIVerification.ResetInfo();
        UIVerification.Show(payType);
        // Waits until the verification dialog reports input complete; a null txtInput ends the
        // coroutine before loading is shown.
        while (!UIVerification.isInputComplete)
        {
            yield return 0;
        }

        if (UIVerification.txtInput == null)
        {
            yield break;
        }

        EventCenter.Invoke("LoadingActive", true);
        string tip = BluePayBackCode.GetPayingText();
        topTip = TopTip.ShowForever(tip);

        yield return CoroutineProxy.Start(operation);


        JsonData ret = operation.GetJsonData();
        // A non-zero ret clears the dialog input and undoes the loading overlay and tip.
        if (JsonUtils.GetInt(ret, "ret") != 0)
        {
            NetUtils.BadNetwork();
            UIVerification.ResetInfo();
            EventCenter.Invoke("LoadingActive", false);
            topTip.Hide();
            yield break;
        }
        // The entered card details become the native request, extended with user id, order id and
        // publisher, where payType is uppercased and its "BLUEPAY." prefix becomes "PUBLISHER_",
        // e.g. "bluepay.card" gives "PUBLISHER_CARD".
        Hashtable ht = UIVerification.txtInput;
        if (Utils.IsAndroid())
        {
            UIVerification.ResetInfo();
            ht.Add("customId", Global.userData.uid.ToString());
            ht.Add("transactionId", JsonUtils.GetString(ret, "orderId"));
            ht.Add("propsName", "");
            payType = payType.ToUpper();
            payType = payType.Replace("BLUEPAY.", "PUBLISHER_");
            ht.Add("publisher", payType);
            AndroidNative.PayCashCard(ht);
        }
        coroutine = null;
    }

    #endregion

    #region 处理支付接口回调

    /// <summary>
    /// 安卓内购、IOS内购支付相关js回调命令
    /// </summary>
    private static void Delivery(object obj)
    {
        // Removed first so each registered purchase is handled once; a null payload then simply
        // returns.
        EventCenter.RemoveListener("PaymentDelivery", Delivery);
        JsonData aobj = (JsonData)obj;
        if (aobj == null) return;
        string Receipt = string.Empty;
        string signature = string.Empty;
        string pid = string.Empty;
        string key = string.Empty;
        // Android needs originalJson and signature, iOS needs Receipt; if one is empty it is
        // reported to report/info and delivery stops without clearing loading or finishing the
        // transaction.
        if (Utils.IsAndroid())
        {
            Receipt = JsonUtils.GetString(aobj, "originalJson");
            signature = JsonUtils.GetString(aobj, "signature");
            pid = JsonUtils.GetString(aobj, "sku");
            if (Receipt.Length == 0 || signature.Length == 0)
            {
                WWWForm form = new WWWForm();
                form.AddField("tag", "AndroidDelivery");
                form.AddField("rawData", aobj.ToJson());
                form.AddField("msg", "receipt empty");
                HTTP.Submit("report/info", form, (JsonData reportRet) =>
                {
                });
                return;
            }
        }
        else if (Utils.IsIPhone())
        {
            Receipt = JsonUtils.GetString(aobj, "Receipt");
            key = JsonUtils.GetString(aobj, "key");
            if (Receipt.Length == 0)
            {
                WWWForm form = new WWWForm();
                form.AddField("tag", "IOSDelivery");
                form.AddField("msg", "receipt empty");
                HTTP.Submit("report/info", form, (JsonData reportRet) =>
                {
                });
                return;
            }
        }

        // The receipt goes to the platform's delivery endpoint; on other platforms url stays
        // empty.
        WWWForm fields = new WWWForm();
        fields.AddField("receipt", Receipt);
        fields.AddField("src", PaymentData._saveSourceKey);
        fields.AddField("subType", PaymentData._saveSubType);
        string url = string.Empty;
        if (Utils.IsAndroid())
        {
            fields.AddField("signature", signature);
            url = "androidPay/delivery/";
        }
        else if (Utils.IsIPhone())
        {
            url = "iosPay/delivery/";
        }

        HTTP.Submit(url, fields, (JsonData json) =>
        {
            // Any response carrying ret first finishes the native transaction, by sku on Android
            // and by key on iOS, whatever its value; then ret 0 or 1 credits the purchase and any
            // other value shows a network error. A response without ret changes nothing.
            if (json != null && json.Keys.Contains("ret"))
            {
                if (Utils.IsAndroid())
                {
                    AndroidNative.FinishTransaction(pid);
                }
                else if (Utils.IsIPhone())
                {
                    IOSNative.FinishTransaction(key);
                }

                int ret = (int)json["ret"];
                switch (ret)
                {
                    case 0:
                    case 1:
                        OnPaySuccess();
                        break;
                    case -2:
                    case -1:
                    default:
                        NetUtils.BadNetwork();
                        EventCenter.Invoke("LoadingActive", false);
                        break;
                }
            }

        });
    }

    /// <summary>
    /// 处理Ixnelix SDK支付结果
    /// </summary>
    private static void IxnelixPaymentResult(object o)
    {
        // A success value above 0 confirms the order on the server through QueryOrder with the
        // fixed type "ixnelix"; otherwise loading is cleared and TransactionFailed is raised,
        // which UIQuickPayment.Buy listens for to re-enable its button.
        EventCenter.RemoveListener("IxnelixPaymentResult", IxnelixPaymentResult);
        JsonData result = o as JsonData;
        int success = JsonUtils.GetInt(result, "success", 0);
        if (success > 0)
        {
            CoroutineProxy.Start(QueryOrder("ixnelix"));
        }
        else
        {
            EventCenter.Invoke("LoadingActive", false);
            EventCenter.Invoke("TransactionFailed", null);
        } 
    }

    /// <summary>
    /// 蓝付结果回调
    /// </summary>
    /// <param name="backCode">蓝付返回码</param>
    public static void BluePayCallback(string backCode)
    {
        // Code 200 before any success starts QueryOrder with the stored pay type; any other code,
        // or 200 after success, only shows that code's tip.
        int code = System.Convert.ToInt32(backCode);
        Debug.Log(string.Format("【Blue Pay Back Code {0}】", code));
        if (code == 200 && !isPaySuccessed)
        {
            CoroutineProxy.Start(QueryOrder(mPayType));
        }
        else
        {
            BluePayBackCode.ShowTip(code);
        }
    }

    #endregion

    /// <summary>
    /// 需要查询订单的情况
    /// </summary>
    public static IEnumerator QueryOrder(string payType)
    {
        // Up to five queries, each followed by a wait that starts at 3 s and grows by 1.2 times:
        // 3, 3.6, 4.32, 5.18 and 6.22 s, about 22 s in all.
        int retryTimes = 5;
        float delay = 3;
        // The decrement happens on every check: after five passes it sees 0 and leaves -1, while a
        // success or break exit leaves 0 or more, so the tail shows the network error only when
        // all queries ran out.
        while (retryTimes-- > 0 && !isPaySuccessed)
        {
            WWWForm form = new WWWForm();
            form.AddField("payType", payType);
            form.AddField("orderId", mOrderId);
            HTTPOperation operation = HTTP.Submit("paycenter/query/", form);
            CoroutineProxy.Start(operation);
            // Waits for the response, stopping early if another path has already succeeded.
            while (!operation.isDone && !isPaySuccessed)
            {
                yield return 0;
            }
            if (!isPaySuccessed)
            {
                // 3是没查到，可重试
                // 1是查到但未处理。可重试
                // 2是查到且以处理，交易成功。不重试。
                JsonData json = operation.GetJsonData();
                // ret 2 means settled, so the purchase is credited and polling ends; 1 and 3
                // retry, and a missing ret reads as 0 and also retries.
                if (JsonUtils.GetInt(json, "ret", 0) == 2)
                {
                    OnPaySuccess();
                    break;
                }
                float startTime = Time.time;
                while (Time.time - startTime < delay && !isPaySuccessed)
                {
                    yield return 0;
                }
                delay *= 1.2f;
            }
        }
        // Any exit without success clears loading and the tip; only exhausted retries add the
        // network error.
        if (!isPaySuccessed && retryTimes < 0)
        {
            NetUtils.BadNetwork();
        }
        if (!isPaySuccessed)
        {
            EventCenter.Invoke("LoadingActive", false);
            if (topTip != null)
            {
                topTip.Hide();
            }
        }
    }

    /// <summary>
    /// The early return makes crediting happen once until the next Pay resets the flag, so a late
    /// QueryOrder or repeated delivery cannot credit twice.
    /// </summary>
    public static void OnPaySuccess()
    {
        if (isPaySuccessed) return;
        isPaySuccessed = true;
        EventCenter.Invoke("LoadingActive", false);
        if (topTip != null) topTip.Hide();
        // Crediting runs before windows close and before the pay type and callback are handled.
        UpdateProperty();
        // Non-official pay types show the code 200 tip; official purchases show none.
        if (mPayType != "official")
        {
            BluePayBackCode.ShowTip(200);
        }

        UIShop._Hide();
        UIQuickPayment.CloseWithClean();
        UIPetQuickPayment._Hide();
        UIMap.ShowOrHide(false);

        UIFirstPay.OnSuccess();
        // Saved as the user's pay type; UIQuickPayment uses it as the default while it is still in
        // PaymentData.types.
        Global.userData.payType = mPayType;
        if (successCallback != null) successCallback();
    }

    private static void UpdateProperty()
    {
        // Official purchases find the item by pid alone, others by pid, pay type and shop type.
        ShopListItem item;
        if (mPayType == "official")
        {
            item = PaymentData.GetItemByPid(mPid);
        }
        else
        {
            item = PaymentData.GetItem(mPid, mPayType, mBuyType);
        }
        float dis;
        // Bonus multiplier by source: "quick" uses quickDis when above 1, else dis; "store" uses
        // dis; any other source gets 1. E.g. buyNum 1000 with quickDis 1.25 from "quick" credits
        // 1250.
        switch (PaymentData._saveSourceKey)
        {
            case "quick":
                dis = item.quickDis > 1 ? item.quickDis : item.dis;
                break;
            case "store":
                dis = item.dis;
                break;
            default:
                dis = 1;
                break;
        }
        // Money and Energy scale buyNum, Wanted and Feed scale itemNum, FirstPay adds buyMoney and
        // buyTili unscaled; other types credit nothing here.
        switch (item.buyType)
        {
            case ShopType.Money:
                UserProperty.AddMoney(Mathf.RoundToInt(item.buyNum * dis), UserPropertyType.Pay);
                break;
            case ShopType.Energy:
                UserProperty.AddEnergy(Mathf.RoundToInt(item.buyNum * dis), UserPropertyType.Pay);
                break;
            case ShopType.Wanted:
                UserProperty.AddWantedCount(Mathf.RoundToInt(item.itemNum * dis), UserPropertyType.Pay);
                break;
            case ShopType.Feed:
                JsonData json = new JsonData();
                json.SetJsonType(JsonType.Object);
                // Feed is delivered as a petFeedTili object through Pet.ReceiveItemWithEffect.
                json["petFeedTili"] = Mathf.RoundToInt(item.itemNum * dis);
                Pet.ReceiveItemWithEffect(json, true);
                break;
            case ShopType.FirstPay:
                UserProperty.AddMoneyAndEnergy(item.buyMoney, item.buyTili, UserPropertyType.Pay);
                break;
        }
    }

    /// <summary>
    /// Editor情况下的支付测试，肯定成功
    /// </summary>
    private static void EditorTest(string pid)
    {
        OnPaySuccess();
    }
}

/// <summary>
/// Sends buyItem to this GameObject and its ancestors, passing the GameObject's name as the
/// argument.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public void buy()
    {
        SendMessageUpwards("buyItem", gameObject.name);
    }
}

/// <summary>
/// A purchasable entry: buyNum and itemNum are base amounts that UpdateProperty multiplies by dis
/// or quickDis, price is formatted for display, and pid identifies the item in orders.
/// </summary>
public class ShopListItem
{
    /// <summary> 按钮图片  </summary>
    public string image;
    /// <summary> 购买类型：银币，宝石，枪，饲料  </summary>
    public ShopType buyType;
    /// <summary> 实际购买量  </summary>
    public long buyNum;

    /// <summary>
    /// Only FirstPay items use these, credited together without a multiplier.
    /// </summary>
    public long buyMoney;
    public int buyTili;
    /// <summary> 子章节  </summary>
    public string subItem;
    /// <summary> 商品数量  </summary>
    public int itemNum;
    /// <summary> 商品ID  </summary>
    public string pid;
    /// <summary> 价格  </summary>
    public string price;
    /// <summary> 折扣  </summary>
    public float dis;
    /// <summary>
    /// Multiplier for purchases from the quick window; used only when above 1, otherwise dis
    /// applies.
    /// </summary>
    public float quickDis;
}
