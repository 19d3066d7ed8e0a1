/*
 * Shows one day's reward in the daily bonus list and handles its claim button. Parse reads the
 * first reward key of the table, sets icon, amount and day label, and chooses between the hook and
 * the button. The claim runs the reward request, then on success closes the popup, marks the day
 * rewarded and updates money.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class UIDailyBonusItem : MonoBehaviour
{
	public Image icon;
	public Text dayIndex;
	public Text num;
	public Image numImg;

	//Only show one of them
	public GameObject hook;
	public Button claim;

	private string reward;

	void Awake ()
	{
		claim.onClick.AddListener(OnBtnClick);
	}

	public void Parse (Hashtable ht, int index, bool isShowHook, bool isShowBtn)
	{
		// Day labels are 1-based: index 0 loads the text for UI.dailybonus.day1.
		index ++;
		SetCanClaim(isShowHook, isShowBtn);
		foreach (string k in ht.Keys) {
			reward = k;
			// Replaces ht with the inner table holding num and img for that reward.
			ht = (Hashtable)(ht[reward]);
			icon.sprite = Global.assets.shopSprites.getSprite((string)ht["img"]);
			icon.SetNativeSize();
			var layout = numImg.GetComponent<LayoutElement>();
			icon.SetNativeSize();
			// The two item rewards shrink the icon, show a smaller copy next to an "X n" count,
			// and scale it differently; every other reward is shown as a dollar amount.
			switch (reward)
			{
				case "petFeedTili":
					icon.GetComponent<RectTransform>().sizeDelta *= 0.72f;
					numImg.gameObject.SetActive(true);
					numImg.sprite = icon.sprite;
					layout.preferredWidth = numImg.preferredWidth * 0.4f;
					layout.preferredHeight = numImg.preferredHeight * 0.4f;
					num.text = string.Format("X {0}", (long)ht["num"]);
					break;
				case "tongjiling":
					icon.GetComponent<RectTransform>().sizeDelta *= 0.56f;
					numImg.gameObject.SetActive(true);
					numImg.sprite = icon.sprite;
					layout.preferredWidth = numImg.preferredWidth * 0.35f;
					layout.preferredHeight = numImg.preferredHeight * 0.35f;
					num.text = string.Format("X {0}", (long)ht["num"]);
					break;
				default:
					numImg.gameObject.SetActive(false);
					num.text = string.Format("{0}{1}", "$", Utils.FormatNum((long)ht["num"]));
					break;
			}
			dayIndex.text = Language.GetText(string.Format("UI.dailybonus.day{0}", index));
			break;
		}
	}

	void SetCanClaim (bool isShowHook, bool isShowBtn)
	{
		hook.SetActive(isShowHook);
		claim.gameObject.SetActive(isShowBtn);
	}

	void OnBtnClick ()
	{
		CoroutineProxy.Start(Reward());
	}

	IEnumerator Reward()
	{
		// Blocks repeat claims while the request is running.
		claim.interactable = false;
		EventCenter.Invoke("LoadingActive", true);
		var operation = HTTP.Submit("dailybonus/reward");
        yield return CoroutineProxy.Start(operation);
		var json = operation.GetJsonData();
		claim.interactable = true;
		EventCenter.Invoke("LoadingActive", false);
		if (JsonUtils.GetInt(json, "ret", 0) == 0)
		{
			SetCanClaim(true, false);
			GetComponentInParent<UIDailyBonus>().Hide();
			UIDailyBonus.rewarded = true;
			UIDailyBonus.UpdateNotice();
			while (Global.isPopup) yield return 0;

			var currentMoney = JsonUtils.GetLong(json, "money", Global.userData.money);
			// The effect plays and the stored money changes only when the returned money is
			// higher; a missing field defaults to the current amount, so nothing happens then.
			if (currentMoney > Global.userData.money)
			{
				Global.userData.money = currentMoney;
				CoroutineProxy.Start(GetComponentInParent<UIDailyBonus>().PlayEffect());
			}
			UserProperty.Update(json);
		}
		else
		{
			NetUtils.BadNetwork();
		}
	}
}
