using Holoville.HOTween;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Z Anim
/// </summary>
public class ZAnim : MonoBehaviour
{
    //Z
    private Image[] zs;

    /// <summary>
    /// On enable
    /// </summary>
    void OnEnable()
    {
        //Get child image
        if (zs == null)
        {
            zs = GetComponentsInChildren<Image>();
        }

        //Start
        StopAllCoroutines();
        StartCoroutine(ZGap());
    }

    /// <summary>
    /// Z gap time
    /// </summary>
    /// <returns>Wait</returns>
    private IEnumerator ZGap()
    {
        //For first disable
        foreach (Image img in zs)
        {
            img.enabled = false;
        }

        //Z
        foreach (Image img in zs)
        {
            StartCoroutine(ZEnable(img));
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Z enable part
    /// </summary>
    /// <param name="img">Img</param>
    /// <returns>Wait</returns>
    private IEnumerator ZEnable(Image img)
    {
        img.enabled = true;
        yield return new WaitForSeconds(1.0f);
        img.enabled = false;
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(ZEnable(img));
    }

    /// <summary>
    /// On disable
    /// </summary>
    void OnDisable()
    {
        HOTween.Kill(transform);
    }
}
