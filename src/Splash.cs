/*
 * Shows the wheel_splash child for two seconds each time "WheelSplash" fires, first moving it to
 * the world position in the event's Hashtable if one is given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Splash : MonoBehaviour
{
    GameObject splash;

    void Awake()
    {
        splash = transform.FindChild("wheel_splash").gameObject;
        EventCenter.AddListener("WheelSplash", PlaySplash);
    }

    void PlaySplash(object o)
    {
        Hashtable ht = (Hashtable)o;
        if (ht.ContainsKey("position"))
        {
            Vector3 v = (Vector3)ht["position"];
            splash.transform.position = v;
        }
        // Cancels a pending hide, so a new trigger restarts the two-second timer.
        StopAllCoroutines();
        StartCoroutine(Play()); 
    }

    IEnumerator Play()
    {
        // Off for one frame so the child is re-enabled even if it is already showing.
        splash.SetActive(false);
        yield return 0;
        splash.SetActive(true);
        yield return new WaitForSeconds(2);
        splash.SetActive(false);
    }
}
