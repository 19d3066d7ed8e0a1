/*
 * Shows the prize just won on the wheel and grants it when the popup closes. Initialize loads the
 * window and hides its mask. Show fills the window from OnlineData.reward, so SetReward must
 * already have run; it also plays a sound and can fade in a mask. Hide closes the popup and grants
 * the prize through DisposeEffect. Only when the mask is showing does it reopen the wheel window
 * and fade the mask out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public class UIOnlineReward : MonoBehaviour 
{
	private static UIOnlineReward uiReward;
	private Popup popUp;
	[SerializeField]
	private GameObject mask;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Text num;
	[SerializeField]
	private Text desc;
	[SerializeField]
	private Text desc1;
	[SerializeField]
	private Image sp;
	private static Dictionary<string, int> vg;
	private static Dictionary<string, int> vi;

	public static IEnumerator Initialize()
	{
		ResourceRequest request = Resources.LoadAsync("Prefabs/UI/UI_OnlineReward");
		yield return request;
		uiReward = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIOnlineReward>();
		uiReward.popUp = uiReward.GetComponentInChildren<Popup>();
		uiReward.mask.SetActive(false);
	}

	public static void Show(bool isShowMask) 
	{  
		// Does nothing until Initialize has built the window.
		if (uiReward != null) { uiReward._Show(isShowMask); }
	}
	void _Show(bool isShowMask)
	{
		var backInfo = new BackInfo(name);
		backInfo.close = Hide;
		EventCenter.Invoke("WindowChange" , backInfo);
		StartCoroutine(popUp.Show(false));
		UpdateView();
		AudioPlayer.Play("cong.mp3");

		if (!isShowMask) { return; }
		mask.SetActive(true);
		var image = mask.GetComponent<Image>();
		HOTween.Kill(image);
		image.color = new Color( 1, 1, 1, 0 );
		HOTween.To(image, 0.5f, new TweenParms().Prop( "color", Color.white ));
	}

	void UpdateView()
	{
		icon.sprite = OnlineData.reward.icon;
		icon.SetNativeSize();
		// Abbreviates to thousands with integer division, as the slots do, and then always adds
		// the "X " prefix.
		num.text = OnlineData.reward.num >= 10000 ? string.Format("{0}K", OnlineData.reward.num / 1000) : OnlineData.reward.num.ToString();
		num.text = string.Format("X {0}", num.text);
		switch (OnlineData.reward.type)
		{
			case "money":
				// Every type uses the same text key; only money is abbreviated to thousands.
				desc.text = string.Format(Language.GetText("UI.Online.bonus"), OnlineData.reward.num >= 10000 ? string.Format("{0}K", OnlineData.reward.num / 1000) : OnlineData.reward.num.ToString());
				break;
			case "tili":
				desc.text = string.Format(Language.GetText("UI.Online.bonus"), OnlineData.reward.num);
				break;
            case "tongjiling":
                desc.text = string.Format(Language.GetText("UI.Online.bonus"), OnlineData.reward.num);
                break;
            default:
				desc.text = string.Format(Language.GetText("UI.Online.bonus"), OnlineData.reward.num);
				break;
		}

		sp.sprite = OnlineData.reward.icon;
		// Layout is switched off so SetNativeSize gives the sprite's own size. It is then switched
		// back on with a preferred width that keeps the sprite's aspect at the parent's height, so
		// an 80 by 40 sprite in a parent 60 high gets width 120.
		sp.gameObject.GetComponent<LayoutElement>().ignoreLayout = true;
		sp.SetNativeSize();
		Vector2 totalSize = sp.gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta;
		Vector2 spSize = sp.gameObject.GetComponent<RectTransform>().sizeDelta;
		sp.gameObject.GetComponent<LayoutElement>().ignoreLayout = false;
		sp.transform.GetComponent<LayoutElement>().preferredWidth = spSize.x * ( totalSize.y / spSize.y );
	}

	public void Hide()
	{
		var backInfo = new BackInfo(name);
		EventCenter.Invoke("CloseWindow" , backInfo);
		StartCoroutine(popUp.Hide(false));
		DisposeEffect();
		// Without the mask, as after the last spin when the wheel window is already closing, the
		// wheel is not reopened.
		if (!mask.activeSelf) { return; }
		UIOnline.Show();
		HOTween.To(mask.GetComponent<Image>(), 0.5f, new TweenParms().Prop( "color", new Color( 1, 1, 1, 0 ) ).OnComplete( () => mask.SetActive(false) ));
	}

	void DisposeEffect()
	{
		// With no spins left, the prize goes through UserProperty.Add as a JSON object; otherwise
		// each type is added directly.
		if (OnlineData.leftCount <= 0) 
		{ 
			UserProperty.Add(OnlineData.reward.json, UserPropertyType.Default); 
			return; 
		}
		switch (OnlineData.reward.type)
		{
			case "tili":
				// Sends the new total, current energy plus the prize, rather than the prize alone.
				EventCenter.Invoke("AddEnergy", Utils.Hash("energy", Global.wheelData.energy + OnlineData.reward.num));
				break;
			case "money":
				Global.userData.money += OnlineData.reward.num;
				break;
            case "tongjiling":
                Global.userData.SetWantedCount(Global.userData.wantedCount + OnlineData.reward.num, false);
                break;
            default:
                Pet.ReceiveItem(OnlineData.reward.json, true);
                break;
        }
	}

	public void Share()
    {
		// Hide is passed as the share call's callback.
		FacebookDelegate.Share("olTime", Hide, null);
    }
}
