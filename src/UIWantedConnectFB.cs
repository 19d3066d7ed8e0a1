/*
 * Asks a guest to connect an account before using wanted features. Show loads the single instance
 * on first call, ShowInternal registers OnNotNowClick as the back action, and the connect button
 * raises BindAccount with 1.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class UIWantedConnectFB : MonoBehaviour
{
    private static UIWantedConnectFB mInstance;
    public Popup popup;
    public FadeImage mask;

    public static IEnumerator Show()
    {
        if(mInstance == null)
        {
            yield return 0;
            var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_ConnectFB");
            yield return request;
            var prefab = request.asset as GameObject;
            var go = Instantiate(prefab);
            mInstance = go.GetComponent<UIWantedConnectFB>();
        }
        yield return 0;
        mInstance.ShowInternal();
    }

    private void ShowInternal()
    {
        mask.FadeIn();
        StartCoroutine(popup.Show());
        var info = new BackInfo(name);
        info.close = OnNotNowClick;
        EventCenter.Invoke("WindowChange", info);
    }

    /// <summary>
    /// Also runs as the back action registered in ShowInternal.
    /// </summary>
    public void OnNotNowClick()
    {
        mask.FadeOut();
        StartCoroutine(popup.Hide());
        var info = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", info);
    }

    public void OnConnectClick()
    {
        EventCenter.Invoke("BindAccount", 1);
    }
}
