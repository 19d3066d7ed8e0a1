/*
 * Scrolling list of islands on the map. Init loads the island prefab and builds a pool sized to
 * the highest island id plus one. Awake scales the viewport and item width by screen width over
 * 640 and hooks the virtual list's request and release callbacks. Awake reads islandItem, so Init
 * must have loaded the prefab first. Items for islands below the current one subscribe their
 * dao.Parse to FullOfGold, so FullGold and Claim reach every such item; released items
 * unsubscribe. Show and Hide slide the background in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapPanel : MonoBehaviour
{
    public UIMap uiMap;

    public RectTransform background;
    public RectTransform scrollView;
    public VirtualList virtualList;
    GameObject _islandItem;
    /// <summary>
    /// The first read resizes the prefab to 360 times zoom wide and caches the unlock sprite from
    /// its dao; later reads return it unchanged. E.g. a 720-wide root gives zoom 1.125 and items
    /// 405 wide.
    /// </summary>
    GameObject islandItem
    {
        get
        {
            if (!this.isItemResetSize)
            {
                this._islandItem.GetComponent<LayoutElement>().preferredWidth = zoom * 360f;
                var rt = this._islandItem.GetComponent<RectTransform>();
                var size = rt.sizeDelta;
                rt.sizeDelta = new Vector2(zoom * 360f, size.y);
                this.imgUnlock = this._islandItem.GetComponent<IslandItem>().dao.dao.sprite;
                isItemResetSize = true;
            }
            return _islandItem;
        }
    }
    ObjectPool itemPool;

    Sprite imgUnlock;
    public event Action<bool> FullOfGold;
    /// <summary>
    /// Items currently subscribed to FullOfGold; OnEnable re-adds them after OnDisable empties the
    /// event.
    /// </summary>
    private readonly List<IslandItem> subscribedItems = new List<IslandItem>();

    /// <summary>
    /// Root width divided by 640, set in ResetSize.
    /// </summary>
    public float zoom;
    /// <summary>
    /// bg image size
    /// </summary>
    private Vector2 bgSize;
    private bool isItemResetSize;

    #region Prepare

    public IEnumerator Init()
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Map/IslandItem");
        yield return request;
        this._islandItem = request.asset as GameObject;
        // Pool size maxIslandId + 1 matches the virtualList.itemCount that Show sets.
        itemPool = new ObjectPool(this._islandItem, Global.userData.maxIslandId + 1, false, 5);
    }

    void Awake()
    {
        ResetSize();
        virtualList.itemMaxWidth = this.islandItem.GetComponent<LayoutElement>().preferredWidth;
        virtualList.requestItem = new ReqeustItem(RequestItem);
        virtualList.releaseItem = new ReleaseItem(ReleaseItem);

        bgSize = new Vector2(transform.root.GetComponent<RectTransform>().sizeDelta.x + 57f, 0);

        // A new island clears the list, so items are requested again with current data.
        EventCenter.AddListener<object>("NewIsland", CleanVirtualList);
    }

    private void ResetSize()
    {
        // The viewport's horizontal insets are multiplied by zoom so they scale with the root
        // width.
        zoom = (transform.root as RectTransform).sizeDelta.x / 640f;

        RectTransform rt = GetComponentInChildren<ScrollRect>().viewport;
        Vector2 offsetMin = rt.offsetMin;
        offsetMin.x = offsetMin.x * zoom;
        rt.offsetMin = offsetMin;
        Vector2 offsetMax = rt.offsetMax;
        offsetMax.x = offsetMax.x * zoom;
        rt.offsetMax = offsetMax;
    }

    void CleanVirtualList(object obj)
    {
        virtualList.ClearList();
    }
    #endregion

    #region virtual list

    /// <summary>
    /// List indices are 0-based; after the increment, index is the 1-based island id, so
    /// uiMap.datas[index - 1] holds this island's data. Owned islands below the current id get
    /// data, canDig and a FullOfGold subscription. The current island uses the parameterless Parse,
    /// and higher ones get only their number and the cached unlock sprite. E.g. with islandId 3,
    /// list index 1 is owned island 2.
    /// </summary>
    Transform RequestItem(int index)
    {
        index++;
        GameObject item = itemPool.Retrive();
        if (index < Global.islandData.islandId)
        {
            IslandItem islandItem = item.GetComponent<IslandItem>();
            islandItem.Parse(uiMap.datas[index - 1], uiMap.canDig);
            FullOfGold += islandItem.dao.Parse;
            subscribedItems.Add(islandItem);
        }
        if (index == Global.islandData.islandId)
        {
            item.GetComponent<IslandItem>().Parse();
        }
        if (index > Global.islandData.islandId)
        {
            IslandItem islandItem = item.GetComponent<IslandItem>();
            islandItem.Parse(index);
            islandItem.dao.dao.sprite = imgUnlock;
        }

        return item.transform;
    }

    /// <summary>
    /// Undoes RequestItem: it clears the earn text, releases the item, unsubscribes it and returns
    /// it to the pool. Removing a handler that was never added, as for islands at or above the
    /// current one, leaves a C# event unchanged.
    /// </summary>
    void ReleaseItem(Transform item, int index)
    {
        IslandItem islandItem = item.GetComponent<IslandItem>();
        islandItem.earnSpeed.text = string.Empty;
        islandItem.Release();
        FullOfGold -= islandItem.dao.Parse;
        subscribedItems.Remove(islandItem);
        itemPool.Recycle(item.gameObject);
    }

    void OnEnable()
    {
        foreach (IslandItem subscribed in subscribedItems)
        {
            FullOfGold += subscribed.dao.Parse;
        }
    }

    /// <summary>
    /// Each pass subtracts the whole invocation list, leaving the event null. This also drops
    /// handlers added by other scripts such as MapScroll, while subscribedItems keeps the island
    /// items for OnEnable.
    /// </summary>
    void OnDisable()
    {
        while (FullOfGold != null)
        {
            FullOfGold -= FullOfGold;
        }
    }

    #endregion

    #region Ui animate

    /// <summary>
    /// Parks the background at x = -690 and waits frame by frame for config and data. On the first
    /// show it sets the item count, waits a frame, then builds MapScroll's snap positions. Setting
    /// showID jumps to the current island before the 0.6-second slide, delayed 0.1 seconds, runs.
    /// </summary>
    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        background.anchoredPosition = new Vector2(-690, 0f);
        while (uiMap.configData == null || uiMap.datas == null)
        {
            yield return 0;
        }

        MapScroll ms = scrollView.GetComponent<MapScroll>();
        if (virtualList.itemCount == 0)
        {
            virtualList.itemCount = Global.userData.maxIslandId + 1;
            yield return 0;

            ms.InitSize(virtualList.itemCount);
        }

        ms.showID = Global.islandData.islandId;

        AudioPlayer.Play("ScrollOpen.mp3");

        Tweener tweener = HOTween.To(background, 0.6f, new TweenParms()
                            .Prop("anchoredPosition", Vector2.zero)
                            .Delay(0.1f)
        );

        yield return StartCoroutine(tweener.WaitForCompletion());
    }

    /// <summary>
    /// After the slide out, the decorations and the here marker go back under the scroll view, the
    /// panel deactivates and Global.isPopup is cleared.
    /// </summary>
    public IEnumerator Hide()
    {
        AudioPlayer.Play("ScrollOpen.mp3");

        Tweener tweener = HOTween.To(background, 0.6f, new TweenParms()
                            .Prop("anchoredPosition", new Vector2(-690f, 0))
                            .Delay(0.1f)
        );

        yield return StartCoroutine(tweener.WaitForCompletion());

        scrollView.GetComponent<MapScroll>().ResetParent(true);
        gameObject.SetActive(false);
        Global.isPopup = false;
    }
    #endregion

    #region Action

    /// <summary>
    /// FullGold sends true and Claim sends false to every handler; with none subscribed, nothing
    /// happens.
    /// </summary>
    public void FullGold()
    {
        if (FullOfGold != null)
        {
            FullOfGold.Invoke(true);
        }
    }

    public void Claim()
    {
        if (FullOfGold != null)
        {
            FullOfGold.Invoke(false);
        }
    }

    #endregion
}
