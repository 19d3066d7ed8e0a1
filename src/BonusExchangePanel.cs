/*
 * Lets the user redeem a code typed into a popup. The text is posted to the reward endpoint, and
 * the JSON reply either grants the listed rewards or maps an error code to a localized tip. Before
 * posting, the uppercased text is compared with the three debug commands shared with
 * FeedbackPanel.Commond, which toggle tools instead of being sent. Show loads the prefab once and
 * reuses the cached instance, ShowInternal re-enables input and announces the window, and closing
 * goes back to the settings panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class BonusExchangePanel : MonoBehaviour {

	private static BonusExchangePanel mInstance = null;

	public Popup popup;
	public InputField inputField;
	public Button exchangButton;
	public Button fanPageButton;
	public Button closeButton;
	public GameObject content;
	void Awake() {
		closeButton.onClick.AddListener(OnClose);
		exchangButton.onClick.AddListener(OnExchange);
		fanPageButton.onClick.AddListener(ToFansPage);
		// Assigned as the popup's autoHide callback so that the close-window event in HideInternal
		// is raised in that case too.
		popup.autoHide = HideInternal;
		//腾讯不需要访问粉丝页
		if (Global.platform == Platform.Tencent) {
			fanPageButton.gameObject.SetActive(false);
			content.SetActive(false);
		}
	}

	public static IEnumerator Show () {
		if (mInstance == null) {
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/BonusExchangePanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<BonusExchangePanel>();
		}
		yield return 0;
		mInstance.ShowInternal();
	}

	public void ShowInternal() {
		// OnExchange disables both controls while a request runs, so they are re-enabled here so
		// that a reopened panel accepts input.
		inputField.interactable = true;
		exchangButton.interactable = true;
		StartCoroutine(popup.Show(true));
		BackInfo info = new BackInfo(name);
		info.close = OnClose;
		EventCenter.Invoke("WindowChange", info);
	}

	public void HideInternal() {
		StartCoroutine(popup.Hide(true));
		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);
	}

	/// <summary>
	/// Closing, whether by button or through the back info registered in ShowInternal, opens the
	/// settings panel instead of hiding this popup here.
	/// </summary>
	private void OnClose() {
		SettingsPanel.Show();
	}

	public void OnExchange() {
		if (string.IsNullOrEmpty(inputField.text)) return;
		//指令处理
		string cmd = inputField.text.ToUpper();
		if (cmd == FeedbackPanel.Commond.FPS) {
			FeedbackPanel.Commond.OnFPS();
			inputField.text = string.Empty;
			return;
		} else if (cmd == FeedbackPanel.Commond.Language) {
			FeedbackPanel.Commond.OnLanguage();
			inputField.text = string.Empty;
			return;
		} else if (cmd == FeedbackPanel.Commond.Logger) {
			FeedbackPanel.Commond.OnLogger();
			inputField.text = string.Empty;
			return;
		}
		// Both controls stay locked until Submit finishes, which prevents the same code from being
		// posted again while a post is in flight.
		inputField.interactable = false;
		exchangButton.interactable = false;
		// The text is sent as typed, not uppercased, so the code reaches the server with its case
		// unchanged.
		StartCoroutine(Submit(inputField.text));
	}

	public void ToFansPage() {
		Utils.ToFansPage();
    }

    private IEnumerator Submit(string text) {
        WWWForm form = new WWWForm();
        form.AddField("code", text);
		var httpOperation = HTTP.Submit("code/reward/", form);
		yield return StartCoroutine(httpOperation);
		JsonData json = httpOperation.GetJsonData();
        // A missing ret yields int.MinValue, which matches no case below and so falls into the
        // default network-error branch.
        int ret = JsonUtils.GetInt(json, "ret", int.MinValue);
        string tipText = string.Empty;
        if (ret == 0)
        {
            tipText = JsonUtils.GetString(json, "rewardDesc", string.Empty);

            // On success the reward description is shown for 1.5 seconds and the popup hides
            // before rewards are applied. A reply without a reward object grants nothing.
            TopTip.Show(tipText, 1.5f);
            yield return StartCoroutine(popup.Hide(true));

            JsonData reward = JsonUtils.GetJson(json, "reward");
            if(reward != null) UserProperty.Add(reward, UserPropertyType.Default);
        }
        else
        {
            // Each known error code selects a localized tip, and -1 and -3 share the invalid-code
            // text.
            switch (ret)
            {
                case 1:
                    //已领取此奖励
                    tipText = Language.GetText("BonusExchange.exchanged");
                    break;
                case -1:	//邀请码无效
                case -3:	//无效兑换码，兑换码不存在
                    tipText = Language.GetText("BonusExchange.invalidCode");
                    break;
                case -2:	//非兑换时间
                    tipText = Language.GetText("BonusExchange.errorTime");
                    break;
                case -4:    //兑换码次数已经使用完毕
                    tipText = Language.GetText("BonusExchange.exchangedFull");
                    break;
				default:
					// Any other code shows the network error and leaves tipText empty, so no tip
					// follows.
					NetUtils.BadNetwork();
					break;
			}

            //有默认的提示直接使用
            if (!string.IsNullOrEmpty(tipText))
            {
                TopTip.Show(tipText);
            }
        }
        // On every outcome, success or failure, the field is cleared and the controls are
        // re-enabled.
        inputField.text = string.Empty;
        inputField.interactable = true;
        exchangButton.interactable = true;
    }
}
