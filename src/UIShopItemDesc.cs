/*
 * Shows a single tooltip that scales in from zero, sizes itself to its text, and scales out on the
 * next mouse release.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.UI;

public class UIShopItemDesc : MonoBehaviour {

	private static UIShopItemDesc uiDesc;

	public Text text;

	private Vector2 textMin;
	private Vector2 textMax;
	private Vector2 backgroundDeltaSize = Vector2.zero;

	// Use this for initialization
	void Start () {
		uiDesc = this;
		gameObject.SetActive (false);
		transform.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp (0)) {
			// Ignores the release until the opening tween has reached full scale.
			if (transform.localScale != Vector3.one) {
				return;
			}
			HOTween.Kill (transform);
			HOTween.To (transform, 0.4f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack)
			            .OnComplete(delegate () {
				gameObject.SetActive(false);
			}));
		}
	}

	public static void Show (Vector3 pos, string txt) {
		// Refuses while the tooltip is visible or mid-tween, that is, while its scale is above
		// zero.
		if (uiDesc == null || uiDesc.transform.localScale.magnitude > 0) {
			return;
		}
		uiDesc.ChangeSize (txt);
		uiDesc.transform.position = pos;
		uiDesc.transform.localScale = Vector3.zero;
		uiDesc.gameObject.SetActive (true);
		HOTween.Kill (uiDesc.transform);
		HOTween.To (uiDesc.transform, 0.4f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
	}

	void ChangeSize (string txt) {
		RectTransform rect = transform as RectTransform;
		// A zero padding marks the sizes as not yet measured. The first call records the padding
		// around the text, the text's minimum size and a 360 width cap.
		if (backgroundDeltaSize == Vector2.zero) {
			backgroundDeltaSize = rect.sizeDelta - text.rectTransform.sizeDelta;
			textMin = text.rectTransform.sizeDelta;
			textMax = new Vector2 (360, int.MaxValue);
		}

		text.text = txt;

		float widthDelta = Mathf.Clamp (text.preferredWidth, textMin.x, textMax.x);
		Vector2 deltaSize = new Vector2 (widthDelta, textMin.y);
		text.rectTransform.sizeDelta = deltaSize;

		// Height is read after the width is set, so it reflects wrapping. For padding (20,20),
		// minimum (200,40), preferred width 500 and preferred height 90, the background becomes
		// (380,110).
		deltaSize.y = Mathf.Clamp (text.preferredHeight, textMin.y, textMax.y);
		rect.sizeDelta = deltaSize + backgroundDeltaSize;
	}
}
