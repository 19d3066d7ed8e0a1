/*
 * Shows a help popup that lists localized question and answer pairs. The static Show coroutine
 * loads and instantiates the panel prefab on its first call and keeps it in mInstance. Later calls
 * reuse that instance. Start then fills the list with one item per pair, using an item prefab that
 * it also loads asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HelpPanel : MonoBehaviour
{
	private static HelpPanel mInstance;
	public Popup popup;
	public RectTransform list;
	public Button closeButton;
	private GameObject itemPrefab;
	private HelpListItem[] items;
	
	private void Awake()
	{
		closeButton.onClick.AddListener(OnClose);
		popup.autoHide = this.HideInternal;
	}

	private IEnumerator Start()
	{
		// Tencent builds read their own key set. Both arrays come from the language tables.
		string[] questions = Language.GetArray(Global.platform == Platform.Tencent ? "Tencent.Help.question" : "Help.question");
		string[] answers = Language.GetArray(Global.platform == Platform.Tencent ? "Tencent.Help.answer" : "Help.answer");
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/HelpListItem");
		yield return request;
		itemPrefab = request.asset as GameObject;
		
		// Pairs past the end of the shorter array are dropped; for example, 12 questions and 10
		// answers give 10 items.
		int length = Mathf.Min(questions.Length, answers.Length);
		items = new HelpListItem[length];
		for(int i = 0; i < length; ++i)
		{
			GameObject go = GameObject.Instantiate(itemPrefab) as GameObject;
			var item = go.GetComponent<HelpListItem>();
			item.transform.SetParent(list, false);
			item.questionText.text = questions[i];
			item.answerText.text = answers[i];
			items[i] = item;
			// Yielding here spreads instantiation over frames, one item per frame.
			yield return 0;
		}
	}
	
	public static IEnumerator Show()
	{
		if (mInstance == null)
		{
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/HelpPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<HelpPanel>();
		}
		yield return 0;
		mInstance.ShowInternal();
	}
	
	public void ShowInternal()
	{
		StartCoroutine(popup.Show(true));
		BackInfo backInfo = new BackInfo("map");
		// This registers the back target and a close handler, and that handler reopens the
		// settings panel.
		backInfo.close = this.OnClose;
		EventCenter.Invoke("WindowChange", backInfo);
	}
	
	public void HideInternal()
	{
		StartCoroutine(popup.Hide(true));
		BackInfo backInfo = new BackInfo(this.name);
		EventCenter.Invoke("CloseWindow", backInfo);
	}

	private void OnClose()
	{
		SettingsPanel.Show();
	}
}
