/*
 * Runs the feedback chat. On show it fetches up to 30 recent messages and lists them oldest first
 * in pooled bubbles, one pool per message type. A submitted message is posted and then echoed with
 * a local acknowledgement. Commond holds three debug switches whose state persists in PlayerPrefs
 * and whose tool objects survive scene loads; typed commands toggle them instead of submitting.
 * The requesting flag blocks a second submit until the current post ends, and InitNotice is a
 * separate startup check for a staff reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class FeedbackPanel : MonoBehaviour
{
	public class Commond
	{
		/// <summary>
		/// Each tool object is created at most once and kept across scenes. Null means it has not
		/// been created yet or has been destroyed.
		/// </summary>
		private static GameObject FPSGo;
		private static GameObject LanguageGo;
		private static GameObject LoggerGo;

		public static string FPS = "@FPS";
		public static string Language = "@LANG";
		public static string Logger = "@LOG";

		/// <summary>
		/// -1 means the PlayerPrefs value has not been read yet; 0 and 1 mean off and on.
		/// </summary>
		private static int mShowFPS = -1;
		private static int mShowLanguage = -1;
		private static int mShowLogger = -1;

		/// <summary>
		/// Recreates the enabled tools from the saved switches and skips any that already exist.
		/// </summary>
		public static void Initialize()
		{
			if (showFPS && FPSGo == null)
			{
				FPSGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/FPSDisplay"));
				GameObject.DontDestroyOnLoad(FPSGo);
			}
			if (showLanguage && LanguageGo == null)
			{
				LanguageGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/LanguageSelector"));
				GameObject.DontDestroyOnLoad(LanguageGo);
			}
			if (showLogger && LoggerGo == null)
			{
				LoggerGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/Logger"));
				GameObject.DontDestroyOnLoad(LoggerGo);
			}
		}

		public static void OnFPS()
		{
			// Only FPS toggles: a second @FPS turns it off and destroys the display, while the
			// language and logger commands only switch their tools on.
			showFPS = !showFPS;
			if (showFPS && FPSGo == null)
			{
				FPSGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/FPSDisplay"));
				GameObject.DontDestroyOnLoad(FPSGo);
			}
			else if (!showFPS && FPSGo != null)
			{
				GameObject.Destroy(FPSGo);
			}
		}

		public static bool showFPS
		{
			get
			{
				if (mShowFPS == -1)
				{
					mShowFPS = PlayerPrefs.GetInt("Debug.FPS", 0);
				}
				return mShowFPS != 0;
			}
			set
			{
				// Equal values return early, so PlayerPrefs is written and saved only when the
				// value really changes.
				if (showFPS == value) return;
				mShowFPS = value ? 1 : 0;
				PlayerPrefs.SetInt("Debug.FPS", mShowFPS);
				PlayerPrefs.Save();
			}
		}

		public static void OnLanguage()
		{
			// Once on, the language selector stays on, because no code here switches it off.
			showLanguage = true;
			if (LanguageGo == null)
			{
				LanguageGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/LanguageSelector"));
				GameObject.DontDestroyOnLoad(LanguageGo);
			}
		}

		public static bool showLanguage
		{
			get
			{
				if (mShowLanguage == -1)
				{
					mShowLanguage = PlayerPrefs.GetInt("Debug.LanguageSelector", 0);
				}
				return mShowLanguage != 0;
			}
			set
			{
				if (showLanguage == value) return;
				mShowLanguage = value ? 1 : 0;
				PlayerPrefs.SetInt("Debug.LanguageSelector", mShowLanguage);
				PlayerPrefs.Save();
			}
		}

		public static void OnLogger()
		{
			showLogger = true;
			if (LoggerGo == null)
			{
				LoggerGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Common/Logger"));
				GameObject.DontDestroyOnLoad(LoggerGo);
			}
		}

		public static bool showLogger
		{
			get
			{
				if (mShowLogger == -1)
				{
					mShowLogger = PlayerPrefs.GetInt("Debug.Logger", 0);
				}
				return mShowLogger != 0;
			}
			set
			{
				if (showLogger == value) return;
				mShowLogger = value ? 1 : 0;
				PlayerPrefs.SetInt("Debug.Logger", mShowLogger);
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Caps both the fetched history size and the capacity of each item pool.
	/// </summary>
	private const int maxCount = 30;

	private static FeedbackPanel mInstance;
	/// <summary>
	/// Static, so the pools are shared by later instances. Index 0 holds user items and index 1
	/// holds admin items, matching FeedbackType.
	/// </summary>
	private static ObjectPool[] itemPools;

	public Popup popup;
	public ScrollRect scrollRect;
	public InputField inputField;
	public CanvasGroup inputCanvasGroup;
	public Button submitButton;
	public Button closeButton;
	public GameObject loading;
	private string lastSubmitText;
	private List<FeedbackListItem> items = new List<FeedbackListItem>();

	private bool requesting;

	private void Awake()
	{
		submitButton.onClick.AddListener(OnSubmit);
		closeButton.onClick.AddListener(OnClose);
		popup.autoHide = this.HideInternal;
	}

	public static IEnumerator Show()
	{
		if (mInstance == null)
		{
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/FeedbackPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<FeedbackPanel>();

			// Pools are built only alongside the first panel instance, and each one preloads its
			// item prefab asynchronously.
			if (itemPools == null)
			{
				itemPools = new ObjectPool[2];
				string[] prefabNames = new string[2] {
					"Prefabs/UI/FeedbackUserListItem",
					"Prefabs/UI/FeedbackAdminListItem"
				};
				for (int i = 0; i < 2; ++i)
				{
					request = Resources.LoadAsync<GameObject>(prefabNames[i]);
					yield return request;
					prefab = request.asset as GameObject;
					itemPools[i] = new ObjectPool(prefab, maxCount, true, 10);
					yield return 0;
				}
			}
		}
		yield return 0;
		mInstance.ShowInternal();
	}

	public void ShowInternal()
	{
		StartCoroutine(popup.Show(true));
		StartCoroutine(UpdateList());
		BackInfo backInfo = new BackInfo(this.name);
		backInfo.close = this.OnClose;
		EventCenter.Invoke("WindowChange", backInfo);
	}

	public void HideInternal()
	{
		// Items go back to their pools before the popup hides, so the next show starts from an
		// empty list.
		ClearList();
		StartCoroutine(popup.Hide(true));
		BackInfo backInfo = new BackInfo(this.name);
		EventCenter.Invoke("CloseWindow", backInfo);
	}

	private void OnClose()
	{
		SettingsPanel.Show();
	}

	private void OnSubmit()
	{
		string text = inputField.text;
		// While a submit is in progress, all further input is ignored, commands included.
		if (string.IsNullOrEmpty(text) || requesting) return;
		string newText = text.ToUpper();
		if (newText == Commond.FPS)
		{
			Commond.OnFPS();
			inputField.text = string.Empty;
		}
		else if (newText == Commond.Language)
		{
			Commond.OnLanguage();
			inputField.text = string.Empty;
		}
		else if(newText == Commond.Logger)
		{
			Commond.OnLogger();
			inputField.text = string.Empty;
		}
		else
		{
			StartCoroutine(Submit(text));
			// The text is kept so that a failed post can put it back into the field.
			lastSubmitText = text;
			inputField.text = string.Empty;
		}
	}

	private IEnumerator Submit(string text)
	{
		requesting = true;

		WWWForm form = new WWWForm();
		form.AddField("content", text);
		HTTPOperation httpOperation = HTTP.Submit("feedback/submit/", form);
		yield return StartCoroutine(httpOperation);
		// If the popup was closed while waiting, the reply is ignored and only the flag is reset.
		if (!popup.visible)
		{
			requesting = false;
			yield break;
		}
		JsonData json = httpOperation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0)
		{
			if (popup.gameObject.activeInHierarchy) NetUtils.BadNetwork();
			// On failure the message is restored to the field for another try, and nothing is
			// added to the list.
			inputField.text = lastSubmitText;
		}
		else
		{
			AddItem(text, FeedbackType.User);
			// The user's message appears first. Half a second later a localized admin
			// acknowledgement is added locally, and the list scrolls down after each addition.
			yield return StartCoroutine(ResetToBottom());

			yield return new WaitForSeconds(0.5f);
			AddItem(Language.GetText("Feedback.feedSuccess"), FeedbackType.Admin);
			yield return StartCoroutine(ResetToBottom());
		}

		requesting = false;
	}

	private IEnumerator UpdateList()
	{
		WWWForm form = new WWWForm();
		form.AddField("limit", maxCount);
		HTTPOperation httpOperation = HTTP.Submit("feedback/get/", form);

		loading.gameObject.SetActive(true);
		// The input area rejects clicks while the history loads.
		inputCanvasGroup.blocksRaycasts = false;
		yield return StartCoroutine(httpOperation);
		if (!popup.visible) yield break;
		loading.gameObject.SetActive(false);
		inputCanvasGroup.blocksRaycasts = true;

		JsonData json = httpOperation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0)
		{
			if (popup.gameObject.activeInHierarchy) NetUtils.BadNetwork();
			yield break;
		}
		json = json["data"];
		int count = json.Count;
		ClearList();
		// The welcome line is added only when the history is shorter than the limit. For example,
		// 12 messages get the welcome above them, while 30 do not.
		if (count < maxCount)
		{
			AddItem(Language.GetText("Feedback.welcome"), FeedbackType.Admin);
		}
		for (int i = 0; i < count; ++i)
		{
			// Entries are read in reverse so that json[0], the entry InitNotice treats as the
			// latest, ends up at the bottom. With 3 entries, i = 0, 1, 2 reads indices 2, 1, 0.
			JsonData itemJson = json[count - i - 1];
			AddItem(JsonUtils.GetString(itemJson, "content", string.Empty), JsonUtils.GetInt(itemJson, "type", 0));
			// Adding one item per frame spreads the pool work over several frames.
			yield return 0;
		}

		// A normalized position of 0 is the bottom of a vertical ScrollRect, so the list opens at
		// the newest message.
		scrollRect.verticalNormalizedPosition = 0;
		if (json.Count <= 0) yield break;
		json = json[0];
		if (JsonUtils.GetInt(json, "type", 0) == FeedbackType.User) yield break;
	}

	private IEnumerator ResetToBottom()
	{
		yield return 0;
		if (scrollRect.verticalNormalizedPosition != 0)
		{
			int frameCount = 10;
			// Moves to the bottom in equal steps over at most ten frames. For example, from 0.5
			// each step is 0.05, and the loop stops early once it reaches 0.
			float detal = scrollRect.verticalNormalizedPosition / frameCount;
			for (int i = 0; i < frameCount; ++i)
			{
				scrollRect.verticalNormalizedPosition = Mathf.Max(scrollRect.verticalNormalizedPosition - detal, 0);
				if (scrollRect.verticalNormalizedPosition <= 0) yield break;
				yield return 0;
			}
		}
	}

	private void AddItem(string message, int type)
	{
		// type indexes itemPools directly, so it must be 0 or 1.
		GameObject go = itemPools[type].Retrive();
		go.transform.SetParent(scrollRect.content, false);
		var item = go.GetComponent<FeedbackListItem>();
		item.feedbackType = type;
		item.message = Utils.ConvertText(message);
		items.Add(item);
	}

	private void ClearList()
	{
		if(itemPools != null)
		{
			for (int i = 0; i < 2; ++i)
			{
				itemPools[i].Recycle();
			}
		}
		items.Clear();
	}

	/// <summary>
	/// Fetches only the latest message at startup; a staff reply there marks the settings as having
	/// news.
	/// </summary>
	public static IEnumerator InitNotice()
	{
		WWWForm form = new WWWForm();
		form.AddField("limit", 1);
		HTTPOperation httpOperation = HTTP.Submit("feedback/get/", form);

		// Runs through CoroutineProxy because a static method has no component to call
		// StartCoroutine on. A nonzero ret or an empty list changes nothing.
		yield return CoroutineProxy.Start(httpOperation);
		JsonData json = httpOperation.GetJsonData();
		if (JsonUtils.GetInt(json, "ret", int.MinValue) != 0) yield break;
		json = json["data"];
		if (json.Count == 0 || JsonUtils.GetInt(json[0], "type", 0) == FeedbackType.User) yield break;
		SettingsPanel.hasFeedback = true;
		EventCenter.Invoke("UpdateNoticeNum", null);
	}
}
