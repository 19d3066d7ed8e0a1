/*
 * Wraps YSDK login and payment and copies login data into a form. Login parses the result JSON
 * into TencentUserData and stores it in Global only when the flag equals FlagSucc. On any other
 * flag it reports failure, with true meaning the user cancelled.
 */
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
        YSDKApi.Login((int)loginType, (string result) =>
        {
            Debug.Log("[TencentDelegate] Login: " + result);
            TencentUserData data = new TencentUserData(JsonMapper.ToObject(result));
            if (data.flag != YSDKApi.FlagSucc)
            {
                // On failure Global.tencentUserData is left unchanged.
                fail(data.flag == YSDKApi.FlagUserCancel);
                return;
            }
            Global.tencentUserData = data;
            success(data);
        });
    }

    public static void Pay(int saveValue, bool isCanChange, UnityAction<bool> callback)
    {
        // Only result 0 counts as success; cancel, error and an invalid token all give false.
        YSDKApi.Pay(saveValue, isCanChange, (int result) => callback(result == TencentPayResult.Success));
    }

    public static void AddFields(TencentUserData data,  WWWForm form)
    {
        form.AddField("openid", data.open_id);
        form.AddField("access_token", data.accessToken);
        form.AddField("pf", data.pf);
        form.AddField("pfKey", data.pfKey);
        form.AddField("payToken", data.payToken);
        form.AddField("name", data.nick_name);
    }

    #endregion
}

/// <summary>
/// Result codes of YSDKApi.Pay; only Success is checked in this code.
/// </summary>
public class TencentPayResult
{
    public const int Success = 0;		// 支付成功
    public const int Cancel = -1;		// 支付取消
    public const int Error = -2;		// 支付出错（最常见为余额不足,请求参数错误）具体信息参考error对象
    public const int TokenInvalid = -3;	// token失效
}
