/*
 * Plays a reveal for the cash king. A copy of a head image is placed over a source head's screen
 * rect, moved and grown by tweens, then sent back to its resting spot as the popup shows. OnSteal
 * fills the name and money and hides the copy and border, which CopyHead brings back. Update keeps
 * the copy's sprite in step with the source. Hiding fades the group, hides the popup and then
 * shows the source head again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;

public class CashKingPanel : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public Transform content;
	public Transform headContainer;

	public Image head;
	public Image border;
	public Image crown;

	public Text nick;
	public Text money;

	/// <summary>
	/// Backs borderAlpha, which HOTween animates by its property name.
	/// </summary>
	private float mBorderAlpha = 1;
	private Popup popup;
	private Vector3 headPosition;
	private Vector3 headContainerScale;
	private Image sourceHead;

	private void Awake()
	{
		popup = GetComponentInChildren<Popup>();
		popup.independent = true;
		popup.showDuration = popup.hideDuration = 1;
		gameObject.SetActive(false);
		canvasGroup.alpha = 0;
		// Saved here, with the world position saved in Start, so the last tween in CopyHead can
		// return the head container to where it began.
		headContainerScale = headContainer.localScale;
	}

	private void Start()
	{
		headPosition = headContainer.position;
	}

	private void Update()
	{
		if (sourceHead != null && sourceHead.sprite != head.sprite)
		{
			ImgUtils imgUtil = head.GetComponent<ImgUtils>();
			// Sprites with normal UVs are rounded as Facebook images, all others as System images.
			imgUtil.RoundImage(imgUtil.IsNormalUV(sourceHead.sprite) ? UserImageType.Facebook : UserImageType.System);
			head.sprite = sourceHead.sprite;
		}
	}

	public void OnSteal()
	{
		head.gameObject.SetActive(false);
		gameObject.SetActive(true);
		headContainer.SetParent(transform);
		borderAlpha = 0;
		nick.text = Global.wheelData.cashKing.name;
		money.text = Utils.FormatNum(Global.wheelData.cashKing.money);
	}

	public IEnumerator CopyHead(GameObject go)
	{
		// Waits until the end of the frame before reading the source head and measuring its screen
		// rect.
		yield return new WaitForEndOfFrame();

		sourceHead = go.GetComponent<Image>();

		if (sourceHead.sprite != null)
		{
			ImgUtils imgUtil = head.GetComponent<ImgUtils>();
			imgUtil.RoundImage(imgUtil.IsNormalUV(sourceHead.sprite) ? UserImageType.Facebook : UserImageType.System);

			head.sprite = sourceHead.sprite;
		}

		Rect space = UIUtils.WorldSpaceUIToScreen(sourceHead.transform as RectTransform);
		Vector3 headScale = new Vector3();
		// The rect is squared to its larger side, and the scale is that side over the head's
		// width, divided by the grandparent's world x scale. Example: a 120x100 rect, a 60-wide
		// head and a grandparent scale of 1 give a scale of 2.
		float ratio = Mathf.Max(space.width, space.height);
		space.height = ratio;
		space.width = ratio;
		headScale.y = ratio = space.width / head.rectTransform.sizeDelta.x / head.rectTransform.parent.parent.lossyScale.x;
		headScale.x = ratio;
		Vector2 screenPosition = (space.min + space.max) / 2;

		headContainer.position = screenPosition;
		headContainer.localScale = headScale;

		head.gameObject.SetActive(true);
		sourceHead.gameObject.SetActive(false);

		// From 0.3s the head moves by (50, -100) and grows 1.5x over 1s, the crown and border fade
		// in from 1.5s, and at 3s the head returns to its start as the popup shows, both over
		// showDuration (1, set in Awake).
		float showPanelDelay = 3f;
		HOTween.To(headContainer, 1f, new TweenParms().Prop("position", headContainer.position + new Vector3(50, -100)).Prop("localScale", headScale * 1.5f).Delay(0.3f));
		HOTween.To(this, 1, new TweenParms().Prop("borderAlpha", 1).Delay(1.5f));
		HOTween.To(headContainer, popup.showDuration, new TweenParms().Prop("position", headPosition).Prop("localScale", headContainerScale).Delay(showPanelDelay));
		Show(showPanelDelay);
	}

	public void Show(float delay = 0)
	{
		gameObject.SetActive(true);
		CoroutineProxy.Start(ShowInteral(delay));
	}

	private IEnumerator ShowInteral(float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		gameObject.SetActive(true);
		CoroutineProxy.Start(popup.Show(false));
	}

	public void OnSelect()
	{
		CoroutineProxy.Start(Hide());
	}

	public void OnStealSelectShow()
	{
		HOTween.To(canvasGroup, 0.5f, new TweenParms().Prop("alpha", 1));
	}

	private IEnumerator Hide()
	{
		HOTween.To(canvasGroup, 0.5f, new TweenParms().Prop("alpha", 0));
		// The head container goes back under the popup before it hides; the source head reappears
		// only after the popup hide has finished.
		headContainer.SetParent(popup.transform);
		yield return CoroutineProxy.Start(popup.Hide(false));
		if (sourceHead != null)
		{
			sourceHead.gameObject.SetActive(true);
		}
		gameObject.SetActive(false);
	}

	public float borderAlpha
	{
		get
		{
			return mBorderAlpha;
		}

		set
		{
			// An unchanged value returns early and skips the alpha writes to crown and border.
			if (mBorderAlpha == value)
			{
				return;
			}
			mBorderAlpha = value;
			UIUtils.SetAlpha(crown, mBorderAlpha);
			UIUtils.SetAlpha(border, mBorderAlpha);
		}
	}
}
