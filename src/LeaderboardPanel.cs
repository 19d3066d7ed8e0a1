/*
 * Singleton popup with two leaderboard tabs, world at index 0 and friends at index 1, each shown
 * by a VirtualList that pulls rows from a shared item pool. Initialize must run before Show, which
 * moves the camera, opens the popup and selects a tab. ChangeTab toggles the scroll views and
 * fills the chosen list once loading ends. RequestData fetches both lists, caches them and waits
 * until a tab switch has finished before pushing them into the views. UpdateSelfStars reorders the
 * cached rows locally when the player's star count changes between shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class LeaderboardPanel : MonoBehaviour
{
  /// <summary>
  /// Set by Initialize; Show and HidePanel both need it, and Show only logs an error when it is
  /// missing.
  /// </summary>
  private static LeaderboardPanel mInstance;

  public Popup popup;
  public InviteListItem inviteItem;
  public TabGroup tabGroup;
  public Button closeButton;
  public Button panelCloseButton;
  public GameObject titleText;
  public GameObject connectFBPanel;
  public GameObject loading;
  private GameObject itemPrefab;
  private ObjectPool itemPool;

  [SerializeField]
  public Sprite[] rankSprites = new Sprite[3];
  public ScrollRect[] scrollRects = new ScrollRect[2];
  public VirtualList[] lists = new VirtualList[2];

  /// <summary>
  /// True from the start of RequestData until the HTTP reply arrives; it blocks a second request
  /// and drives the loading spinner in ChangeTab.
  /// </summary>
  private bool isRequesting;
  private bool mVisbile;
  /// <summary>
  /// Starts false and drops during each tab switch; RequestData waits for it before filling lists.
  /// </summary>
  private bool canUpdateView;
  /// <summary>
  /// Time.time of the last successful fetch; zero means none has succeeded yet.
  /// </summary>
  private float requestTime;
  private int selfStars;
  /// <summary>
  /// World rows at index 0 and friend rows at index 1, in server order; null until a fetch
  /// succeeds.
  /// </summary>
  private LeaderboardData[][] datas;

  void Awake()
  {
    connectFBPanel.SetActive(false);
    loading.SetActive(false);

    popup.autoHide = Hide;
    popup.panelAutoActive = true;

    LeaderboardListItem.rankSprites = rankSprites;

    inviteItem.gameObject.SetActive(false);
    inviteItem.onInvite += OnInvite;

    tabGroup.onChanged += OnTabChanged;

    panelCloseButton.onClick.AddListener(Hide);
    closeButton.onClick.AddListener(BottomHide);

    // Separate request callbacks let RequestItem know which data set to read; both lists share one
    // release callback.
    lists[0].requestItem = RequestItem0;
    lists[0].releaseItem = ReleaseItem;

    lists[1].requestItem = RequestItem1;
    lists[1].releaseItem = ReleaseItem;
  }

  void Start()
  {
    StartCoroutine(RequestData());
    StartCoroutine(InitializeItem());

    // Without friend support both tab buttons are hidden and a plain title shows instead.
    tabGroup.buttons[0].gameObject.SetActive(Config.friendEnabled);
    tabGroup.buttons[1].gameObject.SetActive(Config.friendEnabled);
    titleText.SetActive(!Config.friendEnabled);
  }

  private IEnumerator InitializeItem()
  {
    if (itemPrefab == null)
    {
      ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/LeaderboardItem");
      yield return request;
      itemPrefab = request.asset as GameObject;
    }

    if (itemPool == null)
    {
      itemPool = new ObjectPool(itemPrefab, 60, false, 30);
    }
  }

  /// <summary>
  /// Loads and instantiates the panel prefab once; later calls do nothing while the instance
  /// exists.
  /// </summary>
  public static IEnumerator Initialize()
  {
    if (mInstance == null)
    {
      ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/LeaderboardPanel");
      yield return request;
      GameObject prefab = request.asset as GameObject;
      GameObject go = GameObject.Instantiate(prefab);
      mInstance = go.GetComponent<LeaderboardPanel>();
    }
  }

  public static void Show(int tabIndex = 0)
  {
    if (mInstance == null)
    {
      Debug.LogError("LeaderboardPanel is not initialized.");
      return;
    }
    CoroutineProxy.Start(mInstance.ShowInternal(tabIndex));
  }

  /// <summary>
  /// On the friend island only the tabs are deselected, without the HideFriendIsland event that
  /// Hide raises; elsewhere the full Hide runs.
  /// </summary>
  void BottomHide()
  {
    if (Global.camera.status == CameraStatus.FriendIsland)
    {
      HidePanel();
    }
    else
    {
      Hide();
    }
  }

  /// <summary>
  /// Raises HideFriendIsland even when no instance exists or the panel is already hidden.
  /// </summary>
  public static void Hide()
  {
    if (mInstance != null)
    {
      mInstance.HideInternal();
    }

    EventCenter.Invoke("HideFriendIsland");
  }

  public IEnumerator ShowInternal(int tabIndex)
  {
    // A second Show while visible is ignored.
    if (mVisbile)
    {
      yield break;
    }
    mVisbile = true;

    UpdateSelfStars();

    EventCenter.Invoke("MaskActive", true);
    yield return StartCoroutine(Global.camera.Play(CameraStatus.Play));
    EventCenter.Invoke("MaskActive", false);

    foreach (VirtualList list in lists)
    {
      list.ClearList();
    }

    // Retries the fetch if an earlier one failed and none is running.
    if (datas == null && !isRequesting)
    {
      StartCoroutine(RequestData());
    }

    StartCoroutine(popup.Show());

    Select(tabIndex);

    BackInfo info = new BackInfo(name);
    info.close = Hide;
    EventCenter.Invoke("WindowChange", info);
  }

  public void HideInternal()
  {
    // Hides only when visible and the camera is on the friend island or in Play; otherwise the
    // call is ignored and mVisbile stays true.
    if (!mVisbile || Global.camera.status != CameraStatus.FriendIsland && Global.camera.status != CameraStatus.Play)
    {
      return;
    }

    mVisbile = false;

    // With index -1, ChangeTab only hides the panel content and clears the lists.
    Select(-1);

    StartCoroutine(popup.Hide());
    // Queues a refresh after 1.5 s only if the last successful fetch was under 600 seconds ago.
    if (!isRequesting && requestTime > 0 && Time.time - requestTime < 600)
    {
      StartCoroutine(RequestData(1.5f));
    }

    BackInfo info = new BackInfo(name);
    EventCenter.Invoke("CloseWindow", info);
  }

  /// <summary>
  /// canUpdateView drops first so a finishing RequestData cannot fill lists mid-switch, and it
  /// turns true only after UpdateList has refilled the shown tab.
  /// </summary>
  private IEnumerator ChangeTab()
  {
    loading.SetActive(false);
    canUpdateView = false;
    yield return StartCoroutine(popup.HidePanel());
    foreach (VirtualList list in lists)
    {
      list.ClearList();
    }
    if (tabGroup.selectedIndex >= 0)
    {
      // Guests on the friend tab see the connect panel instead of any list.
      if (Global.isGuest && tabGroup.selectedIndex == 1)
      {
        scrollRects[0].gameObject.SetActive(false);
        scrollRects[1].gameObject.SetActive(false);
        connectFBPanel.SetActive(true);
      }
      else
      {
        scrollRects[0].gameObject.SetActive(tabGroup.selectedIndex == 0);
        scrollRects[1].gameObject.SetActive(tabGroup.selectedIndex == 1);
        connectFBPanel.SetActive(false);
      }

      // Both views jump to the top, so a new tab starts at rank 1.
      scrollRects[0].normalizedPosition = new Vector2(0, 1);
      scrollRects[1].normalizedPosition = new Vector2(0, 1);

      yield return 0;

      yield return StartCoroutine(popup.ShowPanel());

      // The spinner shows only while a request runs and the connect panel is hidden; RequestData
      // hides it when the reply arrives, which ends this wait loop.
      loading.SetActive(!connectFBPanel.gameObject.activeSelf && isRequesting);
      while (loading.activeInHierarchy)
      {
        yield return 0;
      }

      UpdateList(tabGroup.selectedIndex);
      canUpdateView = true;
    }
  }

  private void OnTabChanged(int tabIndex)
  {
    StartCoroutine(ChangeTab());
  }

  public void Select(int tabIndex)
  {
    tabGroup.selectedIndex = tabIndex;
  }

  /// <summary>
  /// Deselects the tabs without hiding the popup or raising an event; mInstance must exist.
  /// </summary>
  public static void HidePanel()
  {
    mInstance.Select(-1);
  }

  Transform RequestItem0(int index)
  {
    return RequestItem(0, index);
  }

  Transform RequestItem1(int index)
  {
    return RequestItem(1, index);
  }

  /// <summary>
  /// Called by a VirtualList for a visible index. On the friend tab the last index is the invite
  /// row: 20 friends give 21 items and index 20 returns inviteItem. Other indexes take a pooled row
  /// filled from datas, or null when that data is missing.
  /// </summary>
  Transform RequestItem(int tabIndex, int index)
  {
    if (tabIndex == 1 && index == lists[1].itemCount - 1)
    {
      inviteItem.gameObject.SetActive(true);
      return inviteItem.transform;
    }
    else if (datas != null && tabIndex >= 0)
    {
      LeaderboardData[] dataSet = datas[tabIndex];
      if (dataSet != null && dataSet.Length > index)
      {
        GameObject itemObj = itemPool.Retrive();
        LeaderboardListItem listItem = itemObj.GetComponent<LeaderboardListItem>();
        listItem.data = dataSet[index];
        return itemObj.transform;
      }
    }

    return null;
  }

  /// <summary>
  /// The invite row is hidden and put back under the friend list instead of being pooled; every
  /// other row returns to itemPool.
  /// </summary>
  void ReleaseItem(Transform item, int index)
  {
    if (item == inviteItem.transform)
    {
      item.gameObject.SetActive(false);
      item.SetParent(lists[1].transform);
    }
    else
    {
      itemPool.Recycle(item.gameObject);
    }
  }

  /// <summary>
  /// Waits for the game to reach Playing, then for the optional delay, before the HTTP call.
  /// </summary>
  IEnumerator RequestData(float delay = 0)
  {
    if (datas != null || isRequesting)
    {
      yield break;
    }
    isRequesting = true;

    while (Global.gameStatus != GameStatus.Playing)
    {
      yield return 0;
    }

    if (delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }

    HTTPOperation get = HTTP.Submit("rank/get/");
    yield return StartCoroutine(get);

    // Cleared before parsing, so a failed reply still allows a later retry.
    isRequesting = false;
    loading.SetActive(false);

    JsonData json = get.GetJsonData();
    // ret 0 means success; a missing ret reads as int.MinValue and counts as failure.
    if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
    {
      json = json["data"];

      datas = new LeaderboardData[2][];

      for (int i = 0; i < datas.Length; i++)
      {
        // Index 0 reads data.world.star.list and index 1 data.friend.star.list.
        JsonData worldOrFriend = json[i == 0 ? "world" : "friend"]["star"];
        JsonData listJson = worldOrFriend["list"];

        int count = listJson.Count;
        datas[i] = new LeaderboardData[count];

        for (int j = 0; j < count; j++)
        {
          LeaderboardData data = new LeaderboardData();
          data.Parse(listJson[j]);
          datas[i][j] = data;
        }
      }

      while (!canUpdateView)
        yield return 0;

      JsonData worldData = JsonUtils.GetJson(json, "world");
      JsonData selfStar = JsonUtils.GetJson(worldData, "star");

      Hashtable ht = new Hashtable();

      // The player's world rank: missing (-1) or above 10000 both show the TopGlobal1 text,
      // otherwise the formatted number.
      long ret = JsonUtils.GetLong(selfStar, "self", -1);

      if (ret == -1)
        ht.Add("rank", Language.GetText("Leaderboard.TopGlobal1"));
      else if (ret > 10000)
        ht.Add("rank", Language.GetText("Leaderboard.TopGlobal1"));
      else
        ht.Add("rank", Utils.FormatNum(ret));

      BroadcastMessage("updateData", ht);

      for (int i = 0; i < datas.Length; i++)
      {
        UpdateList(i);
      }

      requestTime = Time.time;
    }
    else if (popup.gameObject.activeSelf)
    {
      NetUtils.BadNetwork();
    }
  }

  /// <summary>
  /// Moves the player within each cached list after their stars change, with no server call; the
  /// friend list is skipped for guests or when friends are off.
  /// </summary>
  private void UpdateSelfStars()
  {
    if (datas != null && selfStars != Global.userData.stars)
    {
      // global, friend
      for (int i = 0; i < datas.Length; i++)
      {
        int selfIndex = -1, currIndex = -1;

        if ((Global.isGuest || !Config.friendEnabled) && i == 1)
        {
          continue;
        }

        // find current rank
        for (int j = 0; j < datas[i].Length; j++)
        {
          if (datas[i][j].uid == Global.userData.uid)
          {
            selfIndex = j;
            break;
          }
        }

        // find new rank
        for (int j = 0; j < datas[i].Length; j++)
        {
          if (Global.userData.stars >= datas[i][j].value)
          {
            currIndex = j;
            break;
          }
        }

        // current rank under new one..
        if (selfIndex >= 0 && currIndex > selfIndex)
        {
          currIndex--;
        }

        // local data
        if (selfIndex >= 0)
        {
          datas[i][selfIndex].value = Global.userData.stars;
        }

        // not on the list
        if (selfIndex == -1 && currIndex != -1)
        {
          // copy data from last item. VERY DIRTY HACK!
          LeaderboardData data = datas[i][datas[i].Length - 1];
          data.uid = Global.userData.uid;
          data.nick = Global.userData.nick;
          data.head = Global.userData.head;
          data.headUrl = Global.userData.headUrl;
          data.value = Global.userData.stars;
          selfIndex = datas[i].Length - 1;
        }

        // move rank
        if (selfIndex != -1 && currIndex != -1 && currIndex != selfIndex)
        {
          // Rising case: self at index 3 growing to 45 stars lands at index 1 with rank 2, while
          // old rows 1 and 2 shift down and gain one rank each.
          LeaderboardData selfData = datas[i][selfIndex].GetClone();
          selfData.rank = currIndex + 1;

          // array operate
          if (currIndex < selfIndex)
          {
            for (int j = selfIndex; j > currIndex; j--)
            {
              datas[i][j] = datas[i][j - 1];
              datas[i][j].rank++;
            }
          }
          else
          {
            for (int j = selfIndex; j < currIndex; j++)
            {
              datas[i][j] = datas[i][j + 1];
              datas[i][j].rank--;
            }
          }
          datas[i][currIndex] = selfData;

          if (!mVisbile && requestTime > 0)
          {
            UpdateList(i);
          }
        }
      }
      // Recorded even when no list changed, so the same count is not reprocessed.
      selfStars = Global.userData.stars;
    }
  }

  private void UpdateList(int index)
  {
    if (datas == null)
    {
      return;
    }

    // The friend list gets one extra item for the invite row.
    int itemCount = datas[index].Length + (index == 1 ? 1 : 0);

    lists[index].ClearList();
    lists[index].deactiveRelease = datas[index].Length > 40;
    lists[index].itemCount = itemCount;
  }

  private void OnInvite()
  {
    UIFriends.Show();
  }
}
