/*
 * Runs the standalone bad-guys popup, which is created from a prefab by Initialize only when
 * friends are disabled. Show kicks off a BadGuysModel refresh, plays the camera, opens the popup
 * and waits for the model before sizing the list. Clicking a row visits that player's island and
 * turns the header into their profile. Hide closes the popup and restores the empty state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BadGuysPanel : MonoBehaviour
{
    private static BadGuysPanel mInstance;
    public Popup popup;
    public Button closeButton;
    public Button panelCloseButton;
    public VirtualList virtualList;
    public GameObject empty;
    public GameObject loading;
    public GameObject icon;
    public GameObject headContainer;
    public Text nick;
    public Text level;
    public ImgUtils head;

    private GameObject itemPrefab;
    private ObjectPool itemPool;
    private bool canUpdateView;
    private float requestTime;

    /// <summary>
    /// Loads and creates the panel at most once, and only when Config.friendEnabled is false; Show
    /// needs this to have run first.
    /// </summary>
    public static IEnumerator Initialize()
    {
        if (mInstance == null && !Config.friendEnabled)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/BadGuysPanel");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            mInstance = go.GetComponent<BadGuysPanel>();
        }
    }

    void Awake()
    {
        virtualList.requestItem = new ReqeustItem(RequestItem);
        virtualList.releaseItem = new ReleaseItem(ReleaseItem);
        panelCloseButton.onClick.AddListener(Hide);
        closeButton.onClick.AddListener(BottomHide);
        Reset();
        // Sets the static click callback shared by all BadGuysItem rows.
        BadGuysItem.onItemClick = OnItemClick;
    }

    void Start()
    {
        StartCoroutine(InitializeItem());
    }

    IEnumerator InitializeItem()
    {
        if (itemPrefab == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/BadGuysItem");
            yield return request;
            itemPrefab = request.asset as GameObject;
        }

        if (itemPool == null)
        {
            itemPool = new ObjectPool(itemPrefab, 30, false, 5);
        }
    }

    public static void Show()
    {
        if (mInstance == null)
        {
            Debug.LogError("BadGuysPanel is not initialized.");
            return;
        }

        CoroutineProxy.Start(mInstance.ShowInternal());
    }

    /// <summary>
    /// On a friend's island the bottom close button only folds the list panel; anywhere else it
    /// closes the whole popup.
    /// </summary>
    void BottomHide()
    {
        if (Global.camera.status == CameraStatus.FriendIsland)
        {
            StartCoroutine(popup.HidePanel());
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Sends "HideFriendIsland" even when the panel was never created.
    /// </summary>
    public static void Hide()
    {
        if (mInstance != null)
        {
            CoroutineProxy.Start(mInstance.HideInternal());
        }
        EventCenter.Invoke("HideFriendIsland", null);
    }

    IEnumerator ShowInternal()
    {
        if (popup.visible)
        {
            yield break;
        }

        // The refresh starts before the camera move so that the fetch overlaps the animation.
        if (BadGuysModel.Instance.needRefresh)
        {
            StartCoroutine(BadGuysModel.Instance.ReqeustData());
        }

        EventCenter.Invoke("MaskActive", true);
        yield return StartCoroutine(Global.camera.Play(CameraStatus.Play, 0));
        EventCenter.Invoke("MaskActive", false);

        yield return StartCoroutine(popup.Show(true));
        BackInfo info = new BackInfo(name);
        info.close = Hide;
        EventCenter.Invoke("WindowChange", info);

        // The spinner shows at least until this check, then stays up while the model is still
        // requesting.
        loading.gameObject.SetActive(true);
        while (BadGuysModel.Instance.requesting)
        {
            yield return null;
        }
        loading.gameObject.SetActive(false);

        if (BadGuysModel.Instance.datas == null || BadGuysModel.Instance.datas.Length == 0)
        {
            empty.SetActive(true);
            virtualList.gameObject.SetActive(false);
        }
        else
        {
            empty.SetActive(false);
            virtualList.gameObject.SetActive(true);
            virtualList.itemCount = BadGuysModel.Instance.datas.Length;
        }
    }

    IEnumerator HideInternal()
    {
        if (!popup.visible)
        {
            yield break;
        }

        yield return StartCoroutine(popup.Hide(true));
        Reset();
        BackInfo info = new BackInfo(name);
        EventCenter.Invoke("CloseWindow", info);
    }

    /// <summary>
    /// Returns to the initial state, with the icon showing instead of a player head and the list
    /// hidden and empty.
    /// </summary>
    void Reset()
    {
        icon.SetActive(true);
        headContainer.SetActive(false);
        loading.SetActive(false);
        empty.SetActive(false);
        virtualList.gameObject.SetActive(false);
        virtualList.itemCount = 0;
    }

    /// <summary>
    /// Announces the player's uid with "ToFriendIsland", folds the list panel and swaps the icon
    /// for that player's nick, level and head.
    /// </summary>
    void OnItemClick(AttackTargetData data)
    {
        EventCenter.Invoke("ToFriendIsland", data.uid);
        StartCoroutine(popup.HidePanel());
        headContainer.SetActive(true);
        icon.SetActive(false);
        nick.text = data.nick;
        level.text = data.level.ToString();
        head.updateData(Utils.Hash("head", data.head > 0 ? "head/" + data.head : data.headUrl));
    }

    Transform RequestItem(int index)
    {
        AttackTargetData[] datas = BadGuysModel.Instance.datas;
        // Returns null for an index past the model's data or when there is no data at all.
        if (datas != null && datas.Length > index)
        {
            GameObject go = itemPool.Retrive();
            BadGuysItem item = go.GetComponent<BadGuysItem>();
            item.data = datas[index];
            return go.transform;
        }
        return null;
    }

    void ReleaseItem(Transform item, int index)
    {
        itemPool.Recycle(item.gameObject);
    }
}
