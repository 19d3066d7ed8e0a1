using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Asks the player to rate the game in the store (Rate), thanks them (Thank) or tells the reward
/// given (Reward). isActive while the panel is shown.
/// </summary>
public class UIRatePanel : MonoBehaviour
{
	private static UIRatePanel mInstance;
	public Popup popup;
	public Text text;
	public Button rateButton;
	public Button closeButton;

	public static bool isActive
	{
		get { return mInstance != null && mInstance.popup.visible; }
	}

	// The text is UI.rate.Rate, UI.rate.Thank or UI.rate.Reward, with {0} the reward.
	public static IEnumerator Show(RateType type, int reward)
	{
		if (isActive)
		{
			yield break;
		}
		if (mInstance == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UIRatePanel");
			yield return request;
			GameObject go = Instantiate(request.asset as GameObject) as GameObject;
			mInstance = go.GetComponent<UIRatePanel>();
		}
		mInstance.text.text = string.Format(Language.GetText("UI.rate." + type), reward);
		mInstance.rateButton.gameObject.SetActive(type == RateType.Rate);
		mInstance.ShowInternal();
	}

	void Awake()
	{
		rateButton.onClick.AddListener(OnRate);
		closeButton.onClick.AddListener(Hide);
	}

	void ShowInternal()
	{
		StartCoroutine(popup.Show(false));
		EventCenter.Invoke("WindowChange", new BackInfo(name)
		{
			close = Hide
		});
	}

	void OnRate()
	{
		Utils.ToAppStore();
		Hide();
	}

	void Hide()
	{
		StartCoroutine(popup.Hide(false));
		EventCenter.Invoke("CloseWindow", new BackInfo(name)
		{
			isCleanList = true
		});
	}
}
