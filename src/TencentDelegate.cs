using YSDK;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.Events;

public class TencentDelegate : MonoBehaviour
{
    #region Login
    /// <summary>
    /// 登录
    /// </summary>
    public static void Login(TencentLoginType loginType, UnityAction<TencentUserData> success, UnityAction<bool> fail)
    {
    }

    public static void Pay(int saveValue, bool isCanChange, UnityAction<bool> callback)
    {

    }

    public static void AddFields(TencentUserData data,  WWWForm form)
    {
    }

    #endregion
}

public class TencentPayResult
{
    public const int Success = 0;		// 支付成功
    public const int Cancel = -1;		// 支付取消
    public const int Error = -2;		// 支付出错（最常见为余额不足,请求参数错误）具体信息参考error对象
    public const int TokenInvalid = -3;	// token失效
}
