using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using HoloUtils;
using ObjectPoolNS;

/// <summary>
/// The lucky wheel window: loads items, runs the spin animation, and hands over to the reward
/// window.
/// </summary>
public class UIOnline : MonoBehaviour
{
	private static UIOnline uiOnline;
	private Popup popUp;
	[SerializeField]
	private Text leftCount;
	[SerializeField]
	private Text tip;
	[SerializeField]
	private Button lottery;
	[SerializeField]
	private Sprite green;
	[SerializeField]
	private Sprite gray;
	[SerializeField]
	private UIOnlineShine shine;
	private RectTransform box;
	private ObjectPool pool;
	private Transform[] itemPos;
	private bool isItemsCreated = false;
	private bool isFocusMoving = false;
	public GameObject loading; 

	private int index = 1;
	private int target = -1;

	public static IEnumerator Initialize()
	{
		// Only one instance is built; Logout clears it so the next login builds it again.
		if (uiOnline != null) { yield break; }
		ResourceRequest request = Resources.LoadAsync("Prefabs/UI/UI_Online");
		yield return request;
		uiOnline = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIOnline>();
		
		request = Resources.LoadAsync("Prefabs/UI/UI_OnlineItem");
		yield return request;
		// The pool holds the slot prefabs placed under each child of the box.
		uiOnline.pool = new ObjectPool(request.asset as GameObject, 14, true, 12);
		yield return CoroutineProxy.Start(UIOnlineReward.Initialize());
		CoroutineProxy.Start(UIOnlineDes.Initialize());
		yield return new WaitForSeconds(0.5f);
	}

	void Awake()
	{
		EventCenter.AddListener("Logout", OnLogout);
		popUp = GetComponentInChildren<Popup>();
		box = transform.FindChild("Container/box").GetComponent<RectTransform>();
		itemPos = new Transform[box.childCount];
		for (int i = 0; i < itemPos.Length; i++)
		{
			itemPos[i] = box.GetChild(i);
		}
        loading.SetActive(false);

		lottery.onClick.AddListener(Lottery);
	}

	void OnLogout(object obj)
	{
		uiOnline = null;
	}

	public static void Show() { uiOnline._Show(); }
	void _Show()
	{
		var backInfo = new BackInfo(name);
		backInfo.close = Hide;
		EventCenter.Invoke("WindowChange" , backInfo);
		if (!isItemsCreated)
		{
            // Returns any items already taken from the pool before creating them again.
            pool.Recycle();
            loading.SetActive(true);
			StartCoroutine(CreatItems());
		}
		else
		{
			ChangeTextAndBtnStatus();
		}
		StartCoroutine(popUp.Show(false));
		shine.isBright = false;
		// Opening the window clears the activity's claim marker.
		var hash = Utils.Hash("id", "olTime", "claim", false, "done", false);
		EventCenter.Invoke("ActivitiesUpdate", hash);
	}
	
	public static void Hide() { uiOnline._Hide(); }
	public void _Hide()
	{
		// The window cannot be closed while a spin is running.
		if (isFocusMoving) { return; }
		var backInfo = new BackInfo(name);
		EventCenter.Invoke("CloseWindow" , backInfo);
		StartCoroutine(popUp.Hide(false));
	}

	IEnumerator CreatItems()
	{
		// Starts a load if none has completed yet, then waits for it.
		if (!OnlineData.isDataBack) { OnlineData.Init(); }
		while (!OnlineData.isDataBack) { yield return 0; }

		for (int i = 0; i < itemPos.Length; i++)
		{
			var go = pool.Retrive();
			// Needs at least as many prize entries as slot positions in the box.
			go.GetComponent<UIOnlineItem>().Parse(OnlineData.data[i]);
			go.transform.SetParent(box.GetChild(i));
			go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			go.transform.localScale = Vector3.one;
		}

		isItemsCreated = true;
		ChangeTextAndBtnStatus();
        loading.SetActive(false);
	}
	
	public static void UpdateView()
	{
		if (uiOnline != null)
			uiOnline.ChangeTextAndBtnStatus();
	}

	void ChangeTextAndBtnStatus()
	{
		leftCount.text = string.Format(Language.GetText("UI.Online.leftCount"), OnlineData.leftCount);
		lottery.GetComponent<Image>().sprite = OnlineData.leftCount > 0 ? green : gray;
		lottery.interactable = OnlineData.leftCount > 0;
		Outline outLine = lottery.GetComponentInChildren<Outline>();
		if (outLine != null)
        {
			// Green outline when spins remain, grey otherwise.
			outLine.effectColor =  OnlineData.leftCount > 0 ? new Color32(70, 124, 19, 255) : new Color32(128, 128, 128, 255);
        }
		tip.gameObject.SetActive(OnlineData.leftCount <= 0);
		string text = OnlineData.needTili.ToString();
		// Energy counts of ten or less are shown in red.
		if (OnlineData.needTili <= 10)
		{
			text = string.Format("<color=#ff2a00>{0}</color>", text);
		}
		tip.text = string.Format(Language.GetText("UI.Online.NeedTili"), text);
	}

	public void ShowDes()
	{
		UIOnlineDes.Show();
	}

	public void Lottery()
	{
		if (OnlineData.leftCount <= 0 || isFocusMoving) { return; }
		isFocusMoving = true;
		StartCoroutine(Request());
		// The request and the animation run side by side; the animation cannot stop until the
		// request sets target.
		StartCoroutine(FocusMove());
	}

	IEnumerator Request()
	{
		float startTime = Time.time;
		// Counts are lowered before the reply so the button turns off at once; a failed reply
		// restores them.
		OnlineData.leftCount--;
		OnlineData.needTili--;
		target = -1;
		ChangeTextAndBtnStatus();

		WWWForm form = new WWWForm();
		form.AddField("id", "olTime");
		HTTPOperation operation = HTTP.Submit("action/reward/", form);
		yield return StartCoroutine(operation);
		var json = operation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) 
		{ 
			NetUtils.BadNetwork(); 
			OnlineData.leftCount++;
			OnlineData.needTili++;
			ChangeTextAndBtnStatus();
			leftCount.text = OnlineData.leftCount.ToString();
			isFocusMoving = false;
			// Also stops FocusMove, which would otherwise spin forever with target at -1.
			StopAllCoroutines();
			box.BroadcastMessage("Focus", false);
			shine.isBright = false;
			yield break; 
		}

		// If the reply takes more than 8 seconds the result is used at once; otherwise it waits a
		// further 8 seconds, so a spin lasts at least about 8 seconds.
		yield return new WaitForSeconds(Time.time - startTime > 8f ? 0 : 8f);
		target = JsonUtils.GetInt(json, "rewardIndex", 1);
		OnlineData.SetReward(target);
	}

	IEnumerator FocusMove()
	{
		shine.isBright = true;
		box.BroadcastMessage("LosingFocus");
		yield return new WaitForSeconds(1f); 
		float waitTime = 0.52f;
		box.BroadcastMessage("UpdateState", index);
		// Speeds up by 0.06 seconds per step, from 0.52 to about 0.04, and keeps spinning fast
		// until the server's target arrives.
		while (target == -1 || waitTime > 0.04f)
		{
			yield return StartCoroutine(WaitAndMove2Next(waitTime));
			waitTime = waitTime > 0.04f ? waitTime - 0.06f : 0.04f;
		}

		// Then slows by 0.03 seconds per step and stops only on the target once the delay has
		// reached 0.3 seconds, which gives at least nine slowing steps.
		while (index != target || waitTime < 0.3f)
		{
			yield return StartCoroutine(WaitAndMove2Next(waitTime));
			waitTime += 0.03f;
		}
		isFocusMoving = false;
		target = -1;
		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 1.5f));
		OnMoveEnd();
	}
	IEnumerator WaitAndMove2Next(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Slot indices run from 1 to the slot count and wrap around.
		index = index == itemPos.Length ? 1 : index + 1;
		box.BroadcastMessage("UpdateState", index);
	}

	void Update()
	{
#if UNITY_EDITOR
		 if (Input.GetKeyDown(KeyCode.Space))
         {
             isFocusMoving = false; 
             target = 7;
         }
#endif
	}

    void OnMoveEnd()
    {
        // The last spin closes the wheel and shows the reward with no mask, and Hide then grants
        // it through UserProperty.
        if (OnlineData.leftCount <= 0)
        {
            Hide();
            UIOnlineReward.Show(false);
        }
        else
        {
            UIOnlineReward.Show(true);
        }
    }
}
