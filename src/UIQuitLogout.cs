using UnityEngine;

/// <summary>
/// UI退出登录
/// </summary>
public class UIQuitLogout : MonoBehaviour
{
    /// <summary>
    /// 退出游戏
    /// </summary>
    void OnEnable()
    {
        if (Global.gameStatus == GameStatus.Loading)
        {
            Destroy(gameObject);
        }
    }
}
