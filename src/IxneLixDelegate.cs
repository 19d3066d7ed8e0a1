/*
 * Drives the Ixnelix SDK lifecycle: install, account session, express login, payment helper
 * startup, and sending the fpid to the game server. It also publishes product data and purchase
 * results through EventCenter. Start orders the steps. It installs if needed, waits until loading
 * ends and OnOpenSession sets isSessionOpened, and logs in. It then waits for Playing and for
 * OnLoginSuccess to fill fpid, reports user info, and submits the fpid. Failed install, login,
 * payment init and fpid submission each retry after their own delay, which grows by 1.5x up to 30
 * seconds and is reset on logout.
 */
using Ixnelix;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// FP delegate
/// </summary>
public class IxneLixDelegate : MonoBehaviour, IxnelixAccount.IDelegate, IxnelixPayment.IDelegate, IxnelixSdk.IDelegate
{
    /// <summary>
    /// Upper bound, in seconds, for every retry delay.
    /// </summary>
    private const float maxRetryDelay = 30;
    /// <summary>
    /// Each operation keeps its own delay, so repeated failures of one do not slow the retries of
    /// another.
    /// </summary>
    private float initializeRetryDelay;
    private float loginRetryDelay;
    private float setIxnelixIdRetryDelay;
    private float paymentInitializeRetryDelay;

    /// <summary>
    /// Set from outside to request product data. Update delivers the data and clears the flag.
    /// </summary>
    public static bool queryedPayment = false;     // 是否正在查询虚拟商品

    /// <summary>
    /// Set only by OnOpenSession; Start polls it before logging in.
    /// </summary>
    private bool isSessionOpened;
    /// <summary>
    /// Filled by OnLoginSuccess; Start polls it and SetIxnelixId submits it.
    /// </summary>
    private string fpid;
    /// <summary>
    /// A JSON array built when payment init succeeds; it is delivered again for each query.
    /// </summary>
    private JsonData paymentData;

    #region IxneLix delegate

    /// <summary>
    /// On installation failed
    /// </summary>
    /// <param name="error">Error</param>
	void IxnelixSdk.IDelegate.OnSdkInstallError(IxnelixError error)
    {
        LogError("OnSdkInstallError:" + error.ErrorMsg);
        // Retries the install. After a reset to 2, the delays run 3, 4.5, 6.75, 10.125 and so on,
        // until they hit 30.
        DelayCall(IxnelixSdk.Instance.Install, GetRetryDelay(ref initializeRetryDelay));
    }

    /// <summary>
    /// On installation success
    /// </summary>
    /// <param name="config">Config</param>
    void IxnelixSdk.IDelegate.OnSdkInstallSuccess(string config)
    {
        Log("OnSdkInstallSuccess:" + config);

        //IxneLix账户SDK
        IxnelixAccount.Instance.SetDelegate(this);
        // Payment results reach this object only on the Ixnelix platform.
        if (Global.platform == Platform.Ixnelix)
        {
            IxnelixPayment.Instance.SetDelegate(this);
        }
        // Opening the session leads to OnOpenSession, which releases Start's first wait.
        IxnelixAccount.Instance.OpenSession();
    }

    /// <summary>
    /// 处理回话打开回调
    /// </summary>
    /// <param name="isLoggedIn">已经登录？</param>
    void IxnelixAccount.IDelegate.OnOpenSession(bool isLoggedIn)
    {
        Log("OnOpenSession:" + isLoggedIn);
        isSessionOpened = true;
    }

    /// <summary>
    /// 处理登录错误回调
    /// </summary>
    /// <param name="error">错误</param>
    void IxnelixAccount.IDelegate.OnLoginError(IxnelixError error)
    {
        LogError("OnLoginError:" + error.ErrorMsg);
        // A retry does nothing if a login has succeeded in the meantime, because Login checks
        // IsUserLoggedIn.
        DelayCall(Login, GetRetryDelay(ref loginRetryDelay));
    }

    /// <summary>
    /// 处理登录成功回调
    /// </summary>
    /// <param name="session">Session</param>
    void IxnelixAccount.IDelegate.OnLoginSuccess(IxnelixSession session)
    {
        Log("OnLoginSuccess");
        // The helper's result comes back through OnInitializeSuccess or OnInitializeError.
        IxnelixPayment.Instance.StartHelper();
        // A non-empty fpid releases Start's second wait.
        fpid = session.Fpid;
    }

    /// <summary>
    /// 处理登出回调
    /// </summary>
	void IxnelixAccount.IDelegate.OnLogout()
    {
        Log("OnLogout");
    }

    /// <summary>
    /// 处理账户解绑定失败回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnUnbindAccountError(IxnelixError error)
    {
        LogError("OnUnbindAccountError");
    }

    /// <summary>
    /// 处理账户解绑定成功回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnUnbindAccountSuccess(IxnelixSession session)
    {
        Log("OnUnbindAccountSuccess");
    }

    /// <summary>
    /// 处理重置密码错误回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnResetPasswordError(IxnelixError error)
    {
        LogError("OnResetPasswordError");
    }

    /// <summary>
    /// 处理重置密码成功回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnResetPasswordSuccess(string fpid)
    {
        Log("OnResetPasswordSuccess");
    }

    /// <summary>
    /// 处理支付初始化失败回调
    /// </summary>
    /// <param name="error">Error.</param>
    void IxnelixPayment.IDelegate.OnInitializeError(IxnelixError error)
    {
        LogError("Payment OnInitializeError:" + error.ErrorMsg);
        // Retries payment init using its own backoff.
        DelayCall(IxnelixPayment.Instance.StartHelper, GetRetryDelay(ref paymentInitializeRetryDelay));
    }

    /// <summary>
    /// 处理支付初始化成功回调
	/// </summary>
    /// <param name="products">Products.</param>
    void IxnelixPayment.IDelegate.OnInitializeSuccess(List<IxnelixProduct> products)
    {
        Log("Payment OnInitializeSuccess");
        if (products != null)
        {
            Log("Products Count:" + products.Count);

            //Build json
            paymentData = new JsonData();
            // Setting the Array type means an empty product list still yields an empty array
            // rather than an untyped value.
            paymentData.SetJsonType(JsonType.Array);
            foreach (IxnelixProduct product in products)
            {
                //JSON
                JsonData json = new JsonData();
                // Key names differ by platform: sku, price and title on Android;
                // productIdentifier, localizedTitle and localizedPrice elsewhere.
                if (Application.platform == RuntimePlatform.Android)
                {
                    json["sku"] = product.GetProductId();
                    json["price"] = product.GetFormattedPrice();
                    json["title"] = product.GetTitle();
                }
                else
                {
                    json["productIdentifier"] = product.GetProductId();
                    json["localizedTitle"] = product.GetTitle();
                    json["localizedPrice"] = product.GetFormattedPrice();
                }
                paymentData.Add(json);
            }
        }
        else
        {
            // paymentData keeps its previous value, so Update delivers nothing if it was never
            // set.
            Log("products is null.");
        }
    }

    /// <summary>
    /// 处理购物失败回调
    /// </summary>
    /// <param name="error">Error.</param>
    void IxnelixPayment.IDelegate.OnPurchaseError(IxnelixError error)
    {
        LogError("Payment OnPurchaseError:" + error.ErrorMsg);

        JsonData json = new JsonData();
        // A failure carries only success = 0, with no product id.
        json["success"] = 0;
        EventCenter.Invoke("IxnelixPaymentResult", json);
    }

    /// <summary>
    /// 处理购物成功回调
    /// </summary>
    /// <param name="productId">Product id.></param>
    /// <param name="throughCargo">Through cargo.</param>
    void IxnelixPayment.IDelegate.OnPurchaseSuccess(string productId, string throughCargo)
    {
        Log("Payment OnPurchaseSuccess " + productId + "," + throughCargo);

        JsonData json = new JsonData();
        // A success carries the product id as pid and the through-cargo string as extra.
        json["success"] = 1;
        json["pid"] = productId;
        json["extra"] = throughCargo;
        EventCenter.Invoke("IxnelixPaymentResult", json);
    }

    /// <summary>
    /// 处理账户绑定失败回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnBindAccountError(IxnelixError error)
    {
        LogError("OnBindAccountError:" + error.ErrorMsg);
    }

    /// <summary>
    /// 处理账户绑定成功回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnBindAccountSuccess(IxnelixSession session)
    {
        Log("OnBindAccountSuccess");
    }

    /// <summary>
    /// 处理登录中心关闭回调
    /// </summary>
    void IxnelixAccount.IDelegate.OnCloseUserCenter()
    {
        Log("OnCloseUserCenter");
    }
    #endregion

    #region Unity

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        //Init
        gameObject.AddComponent<IxnelixSdk>();
        // Keeps this object, and the IxnelixSdk component added above, across scene loads.
        DontDestroyOnLoad(gameObject);
        // Every retry delay starts at 2 seconds.
        ResetRetryDelay();
    }

    /// <summary>
    /// Start
    /// </summary>
    IEnumerator Start()
    {
        //Install
        if (!IxnelixSdk.Instance.IsSdkInstalled())
        {
            // The install result arrives in OnSdkInstallSuccess or OnSdkInstallError.
            IxnelixSdk.Instance.SetDelegate(this);
            IxnelixSdk.Instance.Install();
            Log("Initialize SDK");
        }

        //Wait for success
        while (Global.gameStatus == GameStatus.Loading || !isSessionOpened)
        {
            // Checked once per frame; loading must have ended and the session must be open.
            yield return 0;
        }

        //Login
        Login();

        //Wait for fpid
        while (Global.gameStatus != GameStatus.Playing || string.IsNullOrEmpty(fpid))
        {
            // Waits until the game is Playing and fpid is known, because the user info logged next
            // and the submitted fpid need both.
            yield return 0;
        }

        //Log update
        IxnelixSdk.Instance.LogUserInfoUpdate(Language.CurrentLanguage, Global.userData.uid.ToString(), Global.userData.nick, Global.userData.stars.ToString(), "0", Global.userData.payer);

        //Set ixnelix id
        StartCoroutine(SetIxnelixId());
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        //查询道具返回
        if (Global.gameStatus == GameStatus.Playing && queryedPayment && paymentData != null)
        {
            // The flag is cleared only after a delivery. If paymentData is still null, the request
            // stays pending and is served once the data arrives during play.
            Log("Payment ProductInfoBack.");
            EventCenter.Invoke("ProductInfoBack", paymentData);

            //结束查询
            queryedPayment = false;
        }
    }

    /// <summary>
    /// 启用时被调用
    /// </summary>
    void OnEnable()
    {
        EventCenter.AddListener("Logout", OnLogout);
    }

    /// <summary>
    /// 禁用时被调用
    /// </summary>
    void OnDisable()
    {
        EventCenter.RemoveListener("Logout", OnLogout);
    }
    #endregion

    #region Utils

    /// <summary>
    /// 购买
    /// </summary>
    /// <param name="pid">Pid</param>
    /// <param name="orderId">Order id</param>
    public static void Buy(string pid, string orderId)
    {
        // The outcome arrives later as an IxnelixPaymentResult event from OnPurchaseSuccess or
        // OnPurchaseError.
        IxnelixPayment.Instance.Buy(pid, orderId);
    }

    /// <summary>
    /// 显示反馈
    /// </summary>
    public static void ShowFeedback()
    {
        IxnelixHelpshift.Instance.ShowFAQs();
    }

    /// <summary>
    /// 登录
    /// </summary>
    private void Login()
    {
        //Check login
        if (!IxnelixAccount.Instance.IsUserLoggedIn())
        {
            // Uses the express account type, and does nothing when a user is already logged in.
            IxnelixAccount.Instance.Login(IxnelixAccountType.FPAccountTypeExpress);
        }
    }

    /// <summary>
    /// 设置Ixnelix id
    /// </summary>
    private IEnumerator SetIxnelixId()
    {
        //Form
        WWWForm form = new WWWForm();
        form.AddField("fpid", fpid);

        //Submit fpid
        HTTPOperation operation = HTTP.Submit("ixneLix/set/", form);
        // Waits for the HTTP request to finish before reading its JSON.
        yield return StartCoroutine(operation);

        //检查结果
        JsonData json = operation.GetJsonData();
        // A missing ret reads as int.MinValue, so only an explicit 0 counts as success. There is
        // no limit on the number of retries.
        if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0)
        {
            //设置失败，延迟后再试
            yield return new WaitForSeconds(GetRetryDelay(ref setIxnelixIdRetryDelay));
            // A new coroutine is started for each attempt, and each one waits longer than the
            // last.
            StartCoroutine(SetIxnelixId());
        }
    }

    /// <summary>
    /// On logout
    /// </summary>
    void OnLogout(object args)
    {
        // Only the delays and the query flag are reset; fpid and isSessionOpened keep their
        // values.
        ResetRetryDelay();
        queryedPayment = false;
    }

    private void ResetRetryDelay()
    {
        const int delay = 2;
        initializeRetryDelay = delay;
        paymentInitializeRetryDelay = delay;
        loginRetryDelay = delay;
        setIxnelixIdRetryDelay = delay;
    }

    private float GetRetryDelay(ref float delay)
    {
        // Grows by 1.5x and caps at maxRetryDelay. From 2: 3, 4.5, 6.75, 10.125, 15.19, 22.78,
        // then 34.17, which is capped to 30.
        delay = Mathf.Min(delay * 1.5f, maxRetryDelay);
        return delay;
    }

    private void DelayCall(UnityAction action, float delay)
    {
        Log("Delay:" + delay);
        StartCoroutine(DelayCallInternal(action, delay));
    }

    private IEnumerator DelayCallInternal(UnityAction action, float delay)
    {
        // The delay only starts counting after loading ends, so no retry fires during loading.
        while (Global.gameStatus == GameStatus.Loading)
        {
            yield return 0;
        }
        yield return new WaitForSeconds(delay);
        action();
    }

    private static void Log(string message)
    {
        Debug.Log(string.Format("[{0}] {1}", typeof(IxneLixDelegate).Name, message));
    }

    private static void LogError(string message)
    {
        Debug.LogError(string.Format("[{0}] {1}", typeof(IxneLixDelegate).Name, message));
    }

    #endregion
}
