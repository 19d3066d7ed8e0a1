using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class LineUserData
{
    public string uid;

    public string nick;

    public string headUrl;

    public string email = "empty@line.com";

    public string accessToken;
}

/// <summary>
/// Line代理
/// </summary>
public class LineDelegate
{
    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="success">成功回调</param>
    /// <param name="fail">失败回调</param>
    public static void Login(UnityAction<LineUserData> success, UnityAction fail)
    {
    }

}
