/*
 * Grows a help entry's question and answer boxes, their parents and the item's layout height so
 * both texts fit, once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpListItem : MonoBehaviour
{
	public Text questionText;
	public Text answerText;

	private LayoutElement layout;

	private void Start()
	{
		layout = GetComponent<LayoutElement>();

		// Extra height is clamped at zero so boxes only grow: a preferred height of 80 over a
		// height of 50 adds 30, while a preferred height of 40 adds nothing.
		Vector2 questionDiff = new Vector2(0, Mathf.Max(questionText.preferredHeight - questionText.rectTransform.sizeDelta.y, 0));
		Vector2 answerDiff = new Vector2(0, Mathf.Max(answerText.preferredHeight - answerText.rectTransform.sizeDelta.y, 0));

		questionText.rectTransform.sizeDelta += questionDiff;
		answerText.rectTransform.sizeDelta += answerDiff;

		RectTransform parent = questionText.rectTransform.parent as RectTransform;
		parent.sizeDelta += questionDiff;
		parent = answerText.rectTransform.parent as RectTransform;
		parent.sizeDelta += answerDiff;

		layout.preferredHeight += (questionDiff.y + answerDiff.y);
	}
}
