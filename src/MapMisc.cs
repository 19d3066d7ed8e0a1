/*
 * Map popup that, on enable, waits until the map's config and island data exist. It then shows the
 * lock panel when the current island id is below the config's open level, and the unlock panel
 * otherwise. Auto-hide closes the window and shows the map; disabling stops the wait and hides
 * both panels.
 */
using UnityEngine;
using System.Collections;

public class MapMisc : MonoBehaviour
{
    public UIMap uiMap;
    public Lock panelLock;
    public Unlock panelUnlock;

    void Awake()
    {
        GetComponent<Popup>().autoHide = OnAutoHide;
    }

    void OnAutoHide()
    {
        BackInfo back = new BackInfo(name);
        back.isCleanList = true;
        EventCenter.Invoke("CloseWindow", back);
        UIMap.Show();
    }

    void OnEnable()
    {
        StartCoroutine(ShowPanel());
    }

    IEnumerator ShowPanel()
    {
        while (uiMap.configData == null || uiMap.datas == null)
        {
            // Checks again once per frame until both are loaded.
            yield return 0;
        }

        if (Global.islandData.islandId < uiMap.configData.open)
        {
            this.panelLock.gameObject.SetActive(true);

        }
        else
        {
            this.panelUnlock.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();

        panelLock.gameObject.SetActive(false);
        panelUnlock.gameObject.SetActive(false);
    }

}
