/*
 * Close button for the map window. On Awake it pulls itself inside the right edge of the root
 * canvas. Unless a guide is running, a click shows the map and raises CloseWindow with a
 * clean-list back info for "map".
 */
using UnityEngine;
using UnityEngine.UI;

public class MapClose : MonoBehaviour
{
    private Button _btnClose;
    private Button btnClose
    {
        get
        {
            if (_btnClose == null)
            {
                _btnClose = GetComponent<Button>();
            }
            return _btnClose;
        }
    }

    void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 pos = rt.anchoredPosition;

        // The button's right edge is x plus half its image width. When that edge passes half the
        // root width, x is set so the edge lands exactly on it; e.g. root width 640 and image
        // width 80 give x = 280.
        if (transform.root.transform.GetComponent<RectTransform>().sizeDelta.x / 2 <
            pos.x + GetComponent<Image>().preferredWidth / 2)
        {
            pos.x = (transform.root.GetComponent<RectTransform>().sizeDelta.x -
                GetComponent<Image>().preferredWidth) / 2.0f;
            rt.anchoredPosition = pos;
        }
    }

    void OnEnable()
    {
        transform.localScale = Vector3.one;
        btnClose.onClick.AddListener(OnCloseBtnClick);
    }
    void OnDisable()
    {
        // Pairs with the AddListener in OnEnable so each enable leaves one click handler.
        btnClose.onClick.RemoveAllListeners();
    }

    void OnCloseBtnClick()
    {
        if (UIMap.isGuiding == true)
        {
            return;
        }

        UIMap.Show();

        BackInfo backInfo = new BackInfo("map");
        backInfo.isCleanList = true;
        EventCenter.Invoke("CloseWindow", backInfo);
    }
}
