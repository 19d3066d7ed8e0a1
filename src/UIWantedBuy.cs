/*
 * Shows a purchase popup for one wanted item and, when asked, spends it at once on a target
 * player. Show(uid, name) lazily loads the single instance, records the target and turns immediate
 * use on, while UIMessage opens it through ShowInternal with immediate use off. The currentType
 * setter keeps the pay icon and price in step, and Update locks the buy button until PaymentData
 * has the price. After a purchase, OnBuySuccess either runs UseWanted or closes and plays the
 * counter animation on UIMessage.
 */
using System.Collections;
using Holoville.HOTween;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIWantedBuy : MonoBehaviour
{
    public static UIWantedBuy mInstance;

    public Popup popup;
    public CanvasGroup mask;
    public GameObject loading;
    public Text priceText;
    public GameObject diamond;
    public Button buyButton;
    public UIWantedPayIcon payIcon;
    private ShopListItem item;

    bool isTypesBack = false;
    bool selectable = false;
    string wanteduid = string.Empty;
    string wantedName = string.Empty;

    private string mCurrentType = "official";

    public static IEnumerator Show(string uid, string tName)
    {
        if (mInstance == null)
        {
            yield return 0;
            var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_Buy");
            yield return request;
            var prefab = request.asset as GameObject;
            var go = Instantiate(prefab);
            mInstance = go.GetComponent<UIWantedBuy>();
        }

        yield return 0;
        mInstance.wanteduid = uid;
        mInstance.wantedName = tName;
        UIMessage.isUseImmediately = true;
        mInstance.ShowInternal();
    }

    private void Awake()
    {
        popup.independent = true;
        mask.gameObject.SetActive(false);
    }

    private void SetPrice(string type)
    {
        item = PaymentData.GetItemByTpye(type);
        priceText.text = PaymentData.FormatPrice(item.price, type);
        diamond.SetActive(Global.platform == Platform.Tencent);
    }

    public void ShowInternal()
    {
        currentType = Global.userData.payType;
        SetPrice(currentType);
        StartCoroutine(ShowMask());
        StartCoroutine(popup.Show());
        var info = new BackInfo(name);
        info.close = OnCloseClick;
        EventCenter.Invoke("WindowChange", info);
    }

    public void OnCloseClick()
    {
        HideMask();
        StartCoroutine(popup.Hide());
        var info = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", info);
    }

    public void OnBuyClick()
    {
        // Clicks made before the price data for the current pay type has arrived do nothing.
        if (!PaymentData.IsDataBack(currentType))
        {
            return;
        }

        ShopController.Pay(item.pid, Global.userData.payType, ShopType.Wanted, OnBuySuccess);
        Debug.Log("购买通缉令之后");
    }


    private void OnBuySuccess()
    {
        Debug.Log("购买通缉令成功 回调");

        // The local count goes up right away, before any use request is sent.
        Global.userData.SetWantedCount(Global.userData.wantedCount + 1, false);

        if (UIMessage.isUseImmediately)
        {
            StartCoroutine(UseWanted());
        }
        else
        {
            OnCloseClick();
            UIMessage.OnWantedBuy();
        }
    }

    /// <summary>
    /// Tries the use request up to three times while the loading overlay is up. On success it takes
    /// the server's tongjiling count, tells rows to leave the wanted look, closes, and opens the
    /// share popup 2.5 s after the effect starts. After three failed replies it closes and shows
    /// the bad-network notice.
    /// </summary>
    IEnumerator UseWanted()
    {
        EventCenter.Invoke("LoadingActive", true);
        int retryTimes = 3;

        while (retryTimes > 0)
        {
            WWWForm formData = new WWWForm();
            formData.AddField("puid", wanteduid);
            var operation = HTTP.Submit("tongji/use/", formData);
            yield return StartCoroutine(operation);
            UIBadman.canRequest = true;
            JsonData json = operation.GetJsonData();

            if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
            {
                Global.userData.wantedCount = JsonUtils.GetInt(json, "tongjiling", Global.userData.wantedCount);
                EventCenter.Invoke("MessageBackToNormal", wanteduid);
                OnCloseClick();
                EventCenter.Invoke("LoadingActive", false);
                WantedEffect.PlayAddEffect();
                yield return new WaitForSeconds(2.5f);
                StartCoroutine(UIWantedShare.Show(wantedName));
                Debug.Log("使用通缉令成功");
                yield break;
            }

            --retryTimes;
        }

        if (retryTimes == 0)
        {
            OnCloseClick();
            NetUtils.BadNetwork();
            WantedEffect.PlayAddEffect();
        }

        EventCenter.Invoke("LoadingActive", false);
    }

    private void Update()
    {
        if (popup.gameObject.activeSelf &&
            (PaymentData.types == null || PaymentData.types.Length == 0 || !PaymentData.IsDataBack(currentType)))
        {
            loading.SetActive(true);
            buyButton.interactable = false;
        }
        else
        {
            loading.SetActive(false);
            buyButton.interactable = true;
        }
    }

    /// <summary>
    /// Setting the type also updates the icon and re-reads the price, so the single assignment in
    /// ShowInternal prepares both.
    /// </summary>
    private string currentType
    {
        get { return mCurrentType; }
        set
        {
            mCurrentType = value;
            payIcon.SetType(value);
            SetPrice(value);
        }
    }

    /// <summary>
    /// Waits for the popup to become active, then fades the mask in over 0.3 s.
    /// </summary>
    IEnumerator ShowMask()
    {
        while (!popup.gameObject.activeInHierarchy)
        {
            yield return 0;
        }

        mask.gameObject.SetActive(true);
        HOTween.To(mask, 0.3f, new TweenParms().Prop("alpha", 1));
    }

    /// <summary>
    /// Fades the mask out over 0.3 s and deactivates it when the tween completes.
    /// </summary>
    public void HideMask()
    {
        HOTween.To(mask, 0.3f, new TweenParms().Prop("alpha", 0).OnComplete(Deactive));
    }

    void Deactive()
    {
        mask.gameObject.SetActive(false);
    }
}
