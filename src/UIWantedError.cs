/*
 * Shows a short-lived error popup with a message and an optional callback. Show loads the single
 * instance on first use; ShowPanel then displays the text for 2 seconds and hides itself. If the
 * back action OnBtnBackHide closes it first, the callback runs there instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWantedError : MonoBehaviour
{
    private static UIWantedError uiWantedError;
    private GameObject mask;
    private Popup popUp;
    private Action action = null;
    private bool closed = false;

    public static void Show(string content, Action callback = null)
    {
        if (uiWantedError == null)
        {
            CoroutineProxy.Start(Init(content, callback));
        }
        else
        {
            CoroutineProxy.Start(uiWantedError.ShowPanel(content, callback));
        }
    }

    private static IEnumerator Init(string content, Action callback)
    {
        var request = Resources.LoadAsync("Prefabs/UI/UI_WantedError");
        yield return request;
        var go = Instantiate(request.asset as GameObject);
        uiWantedError = go.GetComponent<UIWantedError>();

        // Expects the prefab's Popup among its children and the mask as its first child.
        uiWantedError.popUp = go.GetComponentInChildren<Popup>(); ;

        uiWantedError.mask = go.transform.GetChild(0).gameObject;

        CoroutineProxy.Start(uiWantedError.ShowPanel(content, callback));


        
    }

    private IEnumerator ShowPanel(string content, Action callback)
    {
        // Stored so that the back action can run the same callback.
        action = callback;
        closed = false;

        while (uiWantedError == null)
        {
            yield return 0;
        }

        BackInfo info = new BackInfo(name);
        info.close = OnBtnBackHide;
        EventCenter.Invoke("WindowChange", info);
        

        StartCoroutine(popUp.Show());
        mask.SetActive(true);

        GetComponentInChildren<Text>().text = content;

        transform.SetAsLastSibling();

        yield return new WaitForSeconds(2f);

        // The back action has already hidden the panel and run the callback, so nothing is left to
        // do.
        if (closed)
        {
            yield break;
        }

        mask.SetActive(false);

        EventCenter.Invoke("CloseWindow", info);

        StartCoroutine(popUp.Hide());

        if (callback != null)
        {
            callback();
        }

        callback = null;
    }

    private void OnBtnBackHide()
    {
        StartCoroutine(popUp.Hide());

        if (action != null)
        {
            action();
        }

        action = null;
        closed = true;
        mask.SetActive(false);

        var info = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", info);
    }
}
