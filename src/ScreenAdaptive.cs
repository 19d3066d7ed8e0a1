/*
 * On Awake, sets the CanvasScaler on the same object to match height on wide screens and width on
 * tall ones. Because of ExecuteInEditMode, this also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Technology UI适配工具
/// </summary>
[AddComponentMenu ("Brarolia/ScreenAdaptive")]
[ExecuteInEditMode]
public class ScreenAdaptive : MonoBehaviour
{
    private void Awake()
    {
        Adaptive ();
    }
    
    /// <summary>
    /// 获得屏幕分辨率
    /// </summary>
    public static Vector2 GetResolution()
    {
        Vector2 rs = new Vector2 (Screen.currentResolution.width,Screen.currentResolution.height);
        return rs;
    }
    
    public static bool IsWidescreen()
    {
        Vector2 rs = GetResolution ();
        // Height over width. 1920x1080 gives 0.5625, which counts as wide; 1080x1920 gives about
        // 1.78, which does not. Screen.currentResolution describes the display, not the game
        // window.
        float rate = rs.y / rs.x;
        if (rate <= 1.5f)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// UI自适应
    /// </summary>
    private void Adaptive ()
    {
        CanvasScaler cs = this.GetComponent <CanvasScaler> ();
        // Throws if the object has no CanvasScaler.
        cs.matchWidthOrHeight = (IsWidescreen())?1:0;
    }
}
