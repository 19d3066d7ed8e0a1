/*
 * Runs the pet panel: an energy bar with skill threshold marks, a food counter with a feed button,
 * and a new-fish pop animation. Other code drives the single instance through static methods. Show
 * opens the popup, waits each frame until Pet data has loaded, then applies grown energy and
 * refreshes the bar, food count and marks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Holoville.HOTween;

public class UIPet : MonoBehaviour {

	public HeadAnimation head;
	public RectTransform scheduleBg;
	public RectTransform schedule;
	public CanvasGroup canvasGroup;
	public Text txtTili;
	public Button btnBack;
	public Button btnTip;
	public Button btnFeed;
	public GameObject btnEnable;
	public GameObject btnDisable;
	public Text foodCount;
	public Text probability;

	public RectTransform mark;
	public RectTransform newFish;
	public GameObject loading;

	private RectTransform[] marks;
	private static UIPet uiPet;
	private static Popup popUp;
	private CanvasGroup cg;
	private int fadeCount;

	/// <summary>
	/// True while the popup is active in the hierarchy; PetTrigger ignores pet clicks then.
	/// </summary>
	public static bool isVisible
	{
		get
		{
			if (popUp != null && popUp.gameObject.activeInHierarchy)
			{
				return true;
			}
			return false;
		}
	}
	public static bool backVisible {
		set
		{
			if(uiPet != null)
			{
				uiPet.btnBack.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Write-only and ignored while loading is shown. Positive values tween the bar width between
	/// 42 and 364 at 150 units per second: 50 of max 100 gives width 203, about 1.07 s from 42.
	/// Zero or less hides the bar at width 0.
	/// </summary>
	private int tili {
		set {
			if (loading.activeInHierarchy) { return; }
			schedule.gameObject.SetActive((value > 0));
			if (value <= 0)
			{
				schedule.sizeDelta = new Vector2(0, 53);
			}
			else
			{
				float temp = Mathf.Clamp((float)value / (float)Pet.currentTiliMax, 0, 1);
				temp = Mathf.Clamp01(temp);
				Vector2 end = new Vector2(Mathf.Lerp(42, 364, temp), 53);
				HOTween.Kill(schedule);
				HOTween.To(schedule, Mathf.Abs((schedule.sizeDelta.x - end.x) / 150f), new TweenParms().Prop("sizeDelta", end));
			}
			txtTili.text = string.Format("{0}/{1}", value, Pet.currentTiliMax);
			probability.text = string.Format(Language.GetText("UI.Pet.curProbability"), Pet.curProbability);
		}
	}

	Tweener t;
	void Awake()
	{
		uiPet = this;
		popUp = GetComponentInChildren<Popup>();
		cg = popUp.GetComponent<CanvasGroup>();
		tili = 0;
		SetFeedBtnEnable(false);
		btnBack.onClick.AddListener(OnClose);
		btnTip.onClick.AddListener(OnTipClick);
		btnFeed.onClick.AddListener(OnFeedClick);
		newFish.gameObject.SetActive(false);
		loading.SetActive(false);
		NewbieGuide.SetClickTarget("PetFeed", btnFeed.transform);
		NewbieGuide.SetClickTarget("PetHelp", btnTip.transform);
		NewbieGuide.SetMaskTarget("PetFeed", btnFeed.transform as RectTransform, Vector2.one * 1.5f, new Vector3(0f, 3f));
		NewbieGuide.SetMaskTarget("PetHelp", btnTip.transform as RectTransform, Vector2.one * 1.5f, new Vector3(0f, 4f));
		NewbieGuide.SetMaskTarget("PetEnergy", scheduleBg, new Vector2(1.26f, 2.4f));
		EventCenter.AddListener("PetEnergyFade", EnergyFade);
		EventCenter.AddListener("PetHeadVisible", OnHeadVisibleChange);
	}

	void EnergyFade(object obj)
	{
		// Blinks three times, 0.3 s each way; a new event while blinks remain keeps the count and
		// restarts the current blink from alpha 1.
		if (fadeCount <= 0) { fadeCount = 3; }
		HOTween.Kill(canvasGroup);
		canvasGroup.alpha = 1F;
		HOTween.To(canvasGroup, 0.3F, new TweenParms().Prop("alpha", 0)
			.OnComplete(() => { 
				HOTween.To(canvasGroup, 0.3F, new TweenParms().Prop("alpha", 1)
					.OnComplete(() => { 
						fadeCount --;
						if(fadeCount > 0) { EnergyFade(null); }
					}));
			}));
	}

	void OnHeadVisibleChange(object obj)
	{
		// Expects a Hashtable with a bool "visible" and optional "delay"; the unbox to float needs
		// a boxed float, not a double or int.
		Hashtable data = (Hashtable)obj;
		if ((bool)data["visible"])
		{
			float delay = 0F;
			if (data.ContainsKey("delay"))
			{
				delay = (float)data["delay"];
			}
			head.Show(delay);
		}
		else
		{
			head.Hide();
		}
	}

	void OnClose()
	{
		StartCoroutine(Global.camera.Play(CameraStatus.Island, 0F));
	}

	public static void Hide()
	{
		if (popUp != null && popUp.visible)
		{
			// Notifies the window stack with a clean-list close, then hides the popup and the pet
			// head.
			BackInfo info = new BackInfo(uiPet.name);
			info.isCleanList = true;
			EventCenter.Invoke("CloseWindow", info);
			CoroutineProxy.Start(popUp.Hide(false));
			EventCenter.Invoke("PetHeadVisible", Utils.Hash("visible", false));
		}
	}

	void OnTipClick()
	{
		NewbieGuide.InvokeEvent(GuideEvent.PetClicked);
		UIPetTip.Show();
	}
	
	void OnFeedClick()
	{
		NewbieGuide.InvokeEvent(GuideEvent.PetClicked);
		if (Pet.currentPet == null) { return; }
		Pet.Feed(1);
	}

	void SetFeedBtnEnable(bool isEnable)
	{
		btnEnable.SetActive(isEnable);
		btnDisable.SetActive(!isEnable);
	}

	public static IEnumerator Show()
	{
		// Opens only when the camera is already in Pet status; OnClose moves it back to Island.
		if (popUp == null || Global.camera.status != CameraStatus.Pet) { yield break; }
		// show
		BackInfo info = new BackInfo(uiPet.name);
		info.close = uiPet.OnClose;
		EventCenter.Invoke("WindowChange", info);
		CoroutineProxy.Start(popUp.Show(false));
		CoroutineProxy.Start(Pet.InitData());
		if (!NewbieGuide.petGuiding)
		{
			EventCenter.Invoke("PetHeadVisible", Utils.Hash("visible", true));
		}
		uiPet.newFish.gameObject.SetActive(false);
		uiPet.loading.SetActive(true);
		// Polls each frame until both a pet and its skill exist, stopping early if the popup
		// closes.
		while (Pet.currentPet == null || Pet.curSkill == null)
		{
			if (!popUp.visible) { yield break; }
			yield return 0;
		}
		uiPet.loading.SetActive(false);
		// Shows the grown total first, capped at the max: tili 80, grow 30, max 100 displays 100;
		// the stored value is then raised the same way and the grown amount reset.
		uiPet.tili = Mathf.Clamp(Pet.currentPet.tili + Pet.tiliGrow, 0, Pet.currentTiliMax);
		if (Pet.tiliGrow > 0)
		{
			if (Pet.currentPet.tili < Pet.currentTiliMax)
			{
				AudioPlayer.Play("petEnergyGrow.mp3");
				Pet.currentPet.tili = Mathf.Clamp(Pet.currentPet.tili + Pet.tiliGrow, 0, Pet.currentTiliMax);
			}
			Pet.ResetGrownTili();
		}
		uiPet.tili = Pet.currentPet.tili;
		FoodChange();
		if (!uiPet.mark.gameObject.activeSelf)
		{
			MarkChange();
		}
	}

	public static void TiliChange()
	{
		if (Pet.currentPet != null)
		{
			uiPet.tili = Pet.currentPet.tili;
		}
	}

	public static void FoodChange() {
		int total = 0;
		if (Pet.currentPet != null) {
			// Sums counts over all food item kinds; the feed button is enabled only for a total
			// above zero.
			foreach (int num in Pet.currentPet.items.Values) {
				total += num;
			}
		}
		uiPet.foodCount.text = total.ToString();
		uiPet.SetFeedBtnEnable(total > 0);
	}

	public static void MarkChange()
	{
		if(uiPet == null) { return; }
		int i;
		// With no skill, destroys any cloned marks and hides the template.
		if(Pet.curSkill == null)
		{
			if(uiPet.marks != null)
			{
				foreach(RectTransform recttransform in uiPet.marks)
				{
					GameObject.Destroy(recttransform.gameObject);
				}
				uiPet.marks = null;
			}
			uiPet.mark.gameObject.SetActive(false);
			return;
		}
		uiPet.mark.gameObject.SetActive(true);
		SkillConfig nowSkill = Pet.curSkill;
		// Maps a level's tiliMin, read as a percentage, to x between 25 and 352: tiliMin 50 gives
		// 188.5. The template marks level 0 and one clone is made per further level.
		uiPet.mark.anchoredPosition = new Vector2(Mathf.Lerp(25, 352, nowSkill.levels[0].tiliMin / 100f), uiPet.mark.anchoredPosition.y);
		uiPet.marks = new RectTransform[Pet.curSkill.levels.Count - 1];
		for(i = 0; i < uiPet.marks.Length; i ++)
		{
			uiPet.marks[i] = Instantiate(uiPet.mark.gameObject).GetComponent<RectTransform>();
			uiPet.marks[i].SetParent(uiPet.mark.parent);
			uiPet.marks[i].gameObject.SetActive(true);
			uiPet.marks[i].anchoredPosition = new Vector2(Mathf.Lerp(25, 352, nowSkill.levels[i + 1].tiliMin / 100f), uiPet.mark.anchoredPosition.y);
			uiPet.marks[i].sizeDelta = new Vector2(18, 18.77f);
			uiPet.marks[i].localScale = Vector3.one;
		}
	}

	public static void ShowNewFish()
	{
		HOTween.Kill(uiPet.newFish);
		uiPet.newFish.gameObject.SetActive(true);
		// Starts 150 units above its anchor at zero scale, then grows to full size over 1.75 s
		// with overshoot.
		uiPet.newFish.anchoredPosition = Vector2.up * 150F;
		uiPet.newFish.localScale = Vector3.zero;
		uiPet.newFish.GetComponent<Image>().color = Color.white;
		uiPet.t = HOTween.To(uiPet.newFish, 1.75F, new TweenParms().Prop("localScale", Vector3.one)
			.Ease(EaseType.EaseOutBack)
			.OnComplete(() => { 
				// If the panel closed meanwhile the fish fades out in place; otherwise it shrinks
				// and flies to the disabled feed button, refreshing the food count on landing.
				if(!UIPet.isVisible)
				{
					FoodChange();
					uiPet.t = null;
					uiPet.t = HOTween.To(uiPet.newFish.GetComponent<Image>(), 0.9F, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Delay(0.3F)
						.OnComplete(() => { 
							uiPet.newFish.gameObject.SetActive(false);
						}));
					return;
				}
				Vector3 target = uiPet.btnDisable.transform.position;
				HOTween.To(uiPet.newFish, 0.8F, new TweenParms().Prop("localScale", Vector3.one * 0.1822657F));
				uiPet.t = HOTween.To(uiPet.newFish, 0.55F, new TweenParms().Prop("position", target)
				.OnComplete(() => { 
						uiPet.newFish.gameObject.SetActive(false);
						FoodChange();
						uiPet.t = null; 
				}));
			}));
	}
}
