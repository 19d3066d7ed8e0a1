/*
 * Shows a tappable overlay of the current skill's energy ranges and trigger chances, holding
 * Global.isPopup true while open.
 */
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPetDesc : MonoBehaviour, IPointerClickHandler
{
	public RectTransform btn;
	public Text energy;
	public Text possibility;

	private CanvasGroup canvasGroup;

	void Awake() {
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		this.gameObject.SetActive(false);
	}

	void OnEnable() {
		transform.GetChild(0).position = btn.position;
		(transform.GetChild(0) as RectTransform).anchoredPosition += Vector2.up * 17;
	}

	public void Show() {
		gameObject.SetActive(true);
		HOTween.To(canvasGroup, 0.5F, new TweenParms().Prop("alpha", 1));
		ChangeText();
		Global.isPopup = true;
	}

	void ChangeText() {
		energy.text = string.Empty;
		possibility.text = string.Empty;
		int tiliMax = -1;
		foreach (SkillLevel level in Pet.curSkill.levels) {
			if(tiliMax == -1)
			{
				tiliMax = Mathf.Clamp(level.tiliMin - 1, 0, 100);
				tiliMax = Mathf.CeilToInt(tiliMax / 100f * Pet.currentTiliMax);
			}
			// One line per level; after the first, each range starts one above the previous
			// level's tiliMax scaled by the max: max 200, previous 40, this 70 gives "81-140".
			energy.text = string.Format("{0}\n{1}-{2}", energy.text, tiliMax / 100f * Pet.currentTiliMax + 1, level.tiliMax / 100f * Pet.currentTiliMax);
			tiliMax = level.tiliMax;
			possibility.text = string.Format("{0}\n{1}%", possibility.text, level.trigger);
		}
		// Drops the leading newline; at least one level is needed, since Substring(1) on an empty
		// string throws.
		energy.text = energy.text.Substring(1);
		possibility.text = possibility.text.Substring(1);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		HOTween.To(canvasGroup, 0.5F, new TweenParms().Prop("alpha", 0)
			.OnComplete(()=>{
				gameObject.SetActive(false);
				Global.isPopup = false;
			}));
	}
}
