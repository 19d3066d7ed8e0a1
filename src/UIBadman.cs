/*
 * Runs a single panel with two ranked lists of player entries, week and total. Initialize loads
 * and creates the one instance; the static Show and Hide act through it, and Show waits for the
 * camera to reach Play with the mask raised. Data comes from one HTTP request and is parsed into
 * two arrays that feed two virtual lists, whose rows come from an object pool. A tab change hides
 * the panel body, swaps the visible list, waits for any request still running, then rebuilds the
 * selected list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIBadman : MonoBehaviour
{
	private static UIBadman mInstance;
	private UIWantedBuy wantedBuy;

	[SerializeField]
	public ScrollRect[] scrollRects = new ScrollRect[2];
	public VirtualList[] lists = new VirtualList[2];
	public Popup popup;
	public TabGroup tabGroup;
	public GameObject loading;
	public Button panelCloseButton;
	public Text wantedCount;
	public GameObject icon;
	public Button closeBtn;
	public GameObject empty;
	/// <summary>
	/// Static; Awake sets it back to true, and so does RequestData once the 30-second window has
	/// passed.
	/// </summary>
	public static bool canRequest = true;
	private GameObject itemPrefab;
	private ObjectPool itemPool;
	private bool isRequesting;
	private bool mVisible;
	private bool canUpdateView;
	/// <summary>
	/// -1 means there has been no successful request yet, which lets the next request through.
	/// </summary>
	private float requestTime = -1;
	/// <summary>
	/// Index 0 holds the week entries and 1 the total entries, matching the tab indices, lists and
	/// scroll views.
	/// </summary>
	private BadGuysData[][] datas;

	private IEnumerator InitializeItem()
	{
		if (itemPrefab == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_BadmanItem");
			yield return request;
			itemPrefab = request.asset as GameObject;
		}

		if (itemPool == null)
		{
			itemPool = new ObjectPool(itemPrefab, 60, false, 30);
		}
	}

	public static IEnumerator Initialize()
	{
		if (mInstance == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Badman");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = Instantiate(prefab);
			mInstance = go.GetComponent<UIBadman>();
		}
	}

	private void Awake()
	{
		empty.SetActive(false);
		canRequest = true;
		icon.SetActive(true);
		loading.SetActive(false);
		popup.panelAutoActive = true;
		tabGroup.onChanged += OnTabChanged;
		panelCloseButton.onClick.AddListener(UIBadman.Hide);
		closeBtn.onClick.AddListener(UIBadman.Hide);
		// Each list gets a request callback bound to its own tab index, and both share one release
		// that recycles rows into the pool.
		lists[0].requestItem = RequestItem0;
		lists[0].releaseItem = ReleaseItem;
		lists[1].requestItem = RequestItem1;
		lists[1].releaseItem = ReleaseItem;
		EventCenter.AddListener("OnWantedCountChange", onWantedCountChange);
	}

	private void Start()
	{
		StartCoroutine(RequestData());
		StartCoroutine(InitializeItem());
		tabGroup.buttons[0].gameObject.SetActive(true);
		tabGroup.buttons[1].gameObject.SetActive(true);
	}

	public static void Show(int tabIndex = 0)
	{
		if (mInstance == null)
		{
			Debug.LogError("BadmanPanel is not initialized.", null);
			return;
		}
		CoroutineProxy.Start(mInstance.ShowInternal(tabIndex));
	}
	public IEnumerator ShowInternal(int tabIndex)
	{
		// mVisible is set before the camera wait, so repeat Show calls during that wait are
		// ignored as well.
		if (mVisible)
		{
			yield break;
		}
		mVisible = true;
		EventCenter.Invoke("MaskActive", true);
		yield return(StartCoroutine(Global.camera.Play(CameraStatus.Play)));
		EventCenter.Invoke("MaskActive", false);

		foreach (VirtualList list in lists)
		{
			list.ClearList();
		}
		StartCoroutine(RequestData());
		StartCoroutine(popup.Show());
		Select(tabIndex);

		// Registers the window through "WindowChange" with Hide as its close action; HideInternal
		// raises "CloseWindow" under the same name.
		BackInfo info = new BackInfo(name);
		info.close = UIBadman.Hide;
		EventCenter.Invoke("WindowChange", info);
	}

	public static void Hide()
	{
		if (mInstance != null)
		{
			mInstance.HideInternal();
		}
	}
	public void HideInternal()
	{
		// Hiding is refused unless the panel is visible and the camera status is FriendIsland or
		// Play.
		if (!mVisible || (Global.camera.status != CameraStatus.FriendIsland && Global.camera.status != CameraStatus.Play))
		{
			return;
		}
		mVisible = false;

		// A tab index of -1 makes ChangeTab clear both lists without showing either again.
		Select(-1);
		StartCoroutine(popup.Hide());

		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);
	}

	public void Select(int tabIndex)
	{
		tabGroup.selectedIndex = tabIndex;
	}

	private void OnTabChanged(int tabIndex)
	{
		StartCoroutine(ChangeTab());
	}

	private IEnumerator ChangeTab()
	{
		loading.SetActive(false);
		// Clearing canUpdateView holds back RequestData's final refresh until this tab switch has
		// rebuilt its list.
		canUpdateView = false;

		yield return StartCoroutine(popup.HidePanel());

		foreach (VirtualList list in lists)
		{
			list.ClearList();
		}

        //Tab隐藏有时會出現動畫
        //影響滑動
        //开关 两个list
        if (tabGroup.selectedIndex >= 0)
        {
            // Only the selected list's scroll view stays active, and both scroll back to the top.
            scrollRects[0].gameObject.SetActive(tabGroup.selectedIndex == 0);
            scrollRects[1].gameObject.SetActive(tabGroup.selectedIndex == 1);
            scrollRects[0].normalizedPosition = new Vector2(0, 1);
            scrollRects[1].normalizedPosition = new Vector2(0, 1);
            yield return 0;
            yield return StartCoroutine(popup.ShowPanel());
            // The loading marker reflects a running request, and the loop waits until RequestData
            // turns it off.
            loading.SetActive(isRequesting);
            while (loading.activeInHierarchy)
            {
                yield return 0;
            }
            UpdateList(tabGroup.selectedIndex);

            canUpdateView = true;
        }
    }

	private Transform RequestItem0(int index)
	{
		return RequestItem(0, index);
	}

	private Transform RequestItem1(int index)
	{
		return RequestItem(1, index);
	}

	/// <summary>
	/// Returns a pooled row filled with the entry at index, or null when no data is loaded, the tab
	/// is negative or the index is past the end.
	/// </summary>
	private Transform RequestItem(int tabIndex, int index)
	{
		if (datas != null && tabIndex >= 0)
		{
			BadGuysData[] data = datas[tabIndex];
			if (data != null && data.Length > index)
			{
				GameObject item = itemPool.Retrive();
				BadmanListItem listItem = item.GetComponent<BadmanListItem>();
				listItem.data = data[index];
				return item.transform;
			}
		}
		return null;
	}

	private void ReleaseItem(Transform item, int index)
	{
		itemPool.Recycle(item.gameObject);
	}

	private IEnumerator RequestData()
	{
		// Example: a success at 100s blocks further requests until 130s; before any success,
		// requestTime stays -1 and requests are allowed.
		if (requestTime < 0 || Time.time - requestTime > 30)
		{
			canRequest = true;
		}
		if (isRequesting || !canRequest)
		{
			yield break;
		}

		empty.SetActive(false);

		isRequesting = true;
		canRequest = false;
		while (Global.gameStatus != GameStatus.Playing)
		{
			yield return 0;
		}
		// The request is sent only once the game status reaches Playing.
		HTTPOperation httpOperation = HTTP.Submit("tongji/list/");
		yield return(StartCoroutine(httpOperation));
		isRequesting = false;
		loading.SetActive(false);

		LitJson.JsonData json = httpOperation.GetJsonData();
		// ret 0 means success; any other value reports a bad network and leaves datas as it was.
		if (JsonUtils.GetInt(json, "ret") == 0)
		{
			requestTime = Time.time;
			json = JsonUtils.GetJson(json, "data");
			wantedCount.text = JsonUtils.GetInt(json, "tongjiling", 0).ToString();

			datas = new BadGuysData[2][];
			LitJson.JsonData beitongji = JsonUtils.GetJson(json, "beitongji");
			json = JsonUtils.GetJson(json, "list");
			for (int i = 0; i < datas.Length; i++)
			{
				LitJson.JsonData listJson = JsonUtils.GetJson(json, i == 0 ? "week" : "total");

				// When the response has a beitongji entry, it goes first in the week array and is
				// marked wantedMe, so 5 listed entries give 6 rows.
				if (i == 0 && beitongji != null)
				{
					datas[i] = new BadGuysData[listJson.Count + 1];
					for (int j = 0; j < datas[i].Length; j++)
					{
						BadGuysData data = new BadGuysData();
						if (j == 0)
						{
							data.Parse(beitongji);
							data.wantedMe = true;
						}
						else
						{
							data.Parse(listJson[j - 1]);
						}
						datas[i][j] = data;
					}
				}
				else
				{
					datas[i] = new BadGuysData[listJson.Count];
					for (int j = 0; j < datas[i].Length; j++)
					{
						BadGuysData data = new BadGuysData();
						data.Parse(listJson[j]);
						datas[i][j] = data;
					}
				}
			}
		}
		else
		{
			NetUtils.BadNetwork();
		}
		// Runs after success or failure: waits for canUpdateView, then refreshes both lists, or
		// neither if no data has ever loaded.
		while (!canUpdateView)
		{
			yield return 0;
		}
		for (int i = 0; datas != null && i < datas.Length; i++)
		{
			UpdateList(i);
		}
	}

	public void ClickWantedCountBtn()
	{
	    StartCoroutine(OnWantedButtonDelegete());
	}

	private IEnumerator OnWantedButtonDelegete()
	{
	    // Guests get the Facebook-connect prompt; other players get the shared UIWantedBuy, which
	    // is created from its prefab and stored in UIWantedBuy.mInstance the first time.
	    if (Global.isGuest)
	    {
	        StartCoroutine(UIWantedConnectFB.Show());
	    }
	    else
	    {
            wantedBuy = UIWantedBuy.mInstance;
            if (wantedBuy == null)
            {
                yield return 0;
                ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_Buy");
                yield return request;
                GameObject prefab = request.asset as GameObject;
                GameObject go = Instantiate(prefab);
                wantedBuy = go.GetComponent<UIWantedBuy>();
                UIWantedBuy.mInstance = wantedBuy;
            }
            wantedBuy.ShowInternal();
	    }
	}

	private void UpdateList(int index)
    {
        if (datas == null)
        {
            return;
        }

		// The empty marker is turned on here and turned off again only in Awake or when
		// RequestData starts a new request.
		if (datas[index].Length == 0)
		{
		    empty.SetActive(true);
		}

		int tmp = datas[index].Length;

		lists[index].ClearList();
		lists[index].deactiveRelease = datas[index].Length > 40;
        //当列表数量剧增时会出现问题，可能是NGUI的缓存池抽风
        //所以切换时销毁已有对象
		lists[index].itemCount = tmp;
	}

	void onWantedCountChange(object obj)
    {
        if (mInstance == null)
        {
            return;
        }
        // The shown count is taken from Global.userData, not from the list response.
        wantedCount.text = Global.userData.wantedCount.ToString();
    }
}
