/*
 * Each frame, checks the parent's width and, when it has changed, resizes this dashed image to a
 * whole number of sprite tiles and centres it on the parent, so the pattern never ends on a
 * partial tile.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class DashLineFixedWidth : MonoBehaviour
{
	private RectTransform rectTransform;
	private float offsetWidth;
	private float imageWidth;
	private float width;

	void Start() {
		rectTransform = transform as RectTransform;
		offsetWidth = rectTransform.offsetMin.x - rectTransform.offsetMax.x;

		Image image = GetComponent<Image>();
		imageWidth = image.sprite.textureRect.width;
	}

	void Update() {
		OnWidthChanged();
	}

	private void OnWidthChanged() {
		RectTransform parent = transform.parent as RectTransform;
		if (parent == null) {
			return;
		}

		if (width != parent.rect.width) {
			width = parent.rect.width;
			// Example: parent width 205, starting offsets summing to 0, tile 20: ceil(205/20) = 11
			// tiles, realWidth 220, so each side overhangs by 7.5.
			float realWidth = Mathf.Ceil((width - offsetWidth) / imageWidth) * imageWidth;
			rectTransform.offsetMin = new Vector2((width - realWidth) / 2, rectTransform.offsetMin.y);
			rectTransform.offsetMax = new Vector2(-(width - realWidth) / 2, rectTransform.offsetMax.y);
		}
	}
}
