/*
 * Darkens the screen around one highlighted rectangle, the click area, by sizing four panels (top,
 * bottom, right, left) to fill the rest of this RectTransform. Each LateUpdate follows the
 * target's position, lossy scale and rect, and resizes and moves the click area when any of them
 * changes. When this rect or the click area changes, it rebuilds the four panels. A panel that
 * carries its own GuideMask is repositioned recursively, and its click area keeps its place on
 * screen. Show and Hide fade an optional CanvasGroup over half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

[ExecuteInEditMode]
public class GuideMask : MonoBehaviour {
	public RectTransform top;
	public RectTransform bottom;
	public RectTransform right;
	public RectTransform left;
	public RectTransform clickArea;

	private Vector2 totalSize;
	private Vector2 clickSize;
	private Vector2 clickAnchoredPosition;
	private GuideMaskTarget mTarget;
	private Vector3 targetPosition;
	private Vector3 targetLossyScale;
	private Rect targetRect;
	private CanvasGroup canvasGroup;
	private static float duration = 0.5f;

	void Start(){
		Reposition();
	}

	/// <summary>
	/// Clearing the target on disable means a re-enabled mask keeps an empty click area until a new
	/// target is set.
	/// </summary>
	void OnDisable(){
		target = null;
	}

	void LateUpdate ()
	{
		if(mTarget != null)
		{
			Vector3 nowTargetPosition = mTarget.rectTransform.position;
			Vector3 nowLossyScale = mTarget.rectTransform.lossyScale;
			Rect nowTargetRect = mTarget.rectTransform.rect;
			// Comparing against cached values avoids resizing every frame while the target is
			// still.
			if(targetPosition != nowTargetPosition || targetLossyScale != nowLossyScale || targetRect != nowTargetRect){
				targetPosition = nowTargetPosition;
				targetLossyScale = nowLossyScale;
				targetRect = nowTargetRect;

				Vector2 deltaSize = new Vector2();
				Vector3 worldPosition = mTarget.rectTransform.TransformPoint(targetRect.center + mTarget.localOffset);
				if(mTarget.isOverlay){
					// In an overlay canvas, the target's world size divided by the click area's
					// scale gives its size in the click area's own units. For example, a 100-wide
					// rect at lossy scale 2 under a click area at scale 1 gives 200, which is then
					// multiplied by target.scale.
					deltaSize.x = targetRect.width * targetLossyScale.x / clickArea.lossyScale.x;
					deltaSize.y = targetRect.height * targetLossyScale.y / clickArea.lossyScale.y;
					clickArea.sizeDelta = Vector2.Scale(deltaSize, mTarget.scale);
					clickArea.position = worldPosition;
				}
				else{
					// Other canvases go through a screen rectangle, and its centre becomes the
					// click area's position.
					Rect screenRect = UIUtils.WorldSpaceUIToScreen(mTarget.rectTransform);
					deltaSize.x = screenRect.width / clickArea.lossyScale.x;
					deltaSize.y = screenRect.height / clickArea.lossyScale.y;
					clickArea.sizeDelta = Vector2.Scale(deltaSize, mTarget.scale);
					clickArea.position = screenRect.center;
				}
			}
		}

		RectTransform rectTransform = transform as RectTransform;
		// Runs after the target update, so the panels follow a click area that moved this frame.
		// With ExecuteInEditMode, this also runs in the editor.
		if(totalSize != rectTransform.sizeDelta || clickSize != clickArea.sizeDelta || clickAnchoredPosition != clickArea.anchoredPosition){
			Reposition();
		}
	}

	public void Show(bool animation = true){
		gameObject.SetActive(true);
		// The CanvasGroup is looked up lazily. Without one, the mask appears at once, and Hide
		// deactivates it at once.
		if(canvasGroup == null){
			canvasGroup = GetComponent<CanvasGroup>();
		}
		if(canvasGroup != null){
			if(animation){
				// Killing running tweens first stops an unfinished fade-out from deactivating the
				// mask after it has been shown again.
				HOTween.Kill(canvasGroup);
				HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 1));
			}
			else{
				canvasGroup.alpha = 1;
			}
		}
	}

	public void Hide(bool animation = true){
		if(canvasGroup != null){
			if(animation){
				HOTween.Kill(canvasGroup);
				// Deactivation waits until the fade-out has finished.
				HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 0).OnComplete(Deactive));
			}
			else{
				canvasGroup.alpha = 0;
				Deactive();
			}
		}
		else{
			Deactive();
		}
	}

	private void Deactive(){
		gameObject.SetActive(false);
	}

	public bool sliced{
		set{
			Image image = clickArea.GetComponent<Image>();
			image.type = value ? Image.Type.Sliced : Image.Type.Simple;
		}
	}

	public GuideMaskTarget target{
		get{ return mTarget; }
		set{
			if(mTarget == value){ return; }

			// Zeroed caches make LateUpdate recompute the click area for the new target on its
			// next frame.
			targetPosition = Vector3.zero;
			targetLossyScale = Vector3.zero;
			targetRect = default(Rect);
			clickArea.anchoredPosition = Vector2.zero;
			clickArea.sizeDelta = Vector2.zero;
			mTarget = value;
			if(mTarget != null){
				bool isOverlay = false;
				Canvas canvas = mTarget.rectTransform.GetComponentInParent<Canvas>();
				// The target needs a parent Canvas. Its overlay mode is read once here and stored
				// on the target for LateUpdate.
				if(canvas.renderMode == RenderMode.ScreenSpaceOverlay){ isOverlay = true; }
				mTarget.isOverlay = isOverlay;
			}
		}
	}

	protected void Reposition(){
		RectTransform rectTransform = transform as RectTransform;
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);
		clickArea.sizeDelta = new Vector2(Mathf.Round(clickArea.sizeDelta.x), Mathf.Round(clickArea.sizeDelta.y));
		clickArea.anchoredPosition = new Vector2(Mathf.Round(clickArea.anchoredPosition.x), Mathf.Round(clickArea.anchoredPosition.y));
		totalSize = rectTransform.sizeDelta;
		clickSize = clickArea.sizeDelta;
		clickAnchoredPosition = clickArea.anchoredPosition;

		// Assuming centred anchors, the top panel spans from the click area's top edge to the top
		// of the mask. For example, mask height 1000 with the click area at y 100 and height 200
		// gives 500 - 100 - 100 = 300, centred at (1000 - 300) / 2 = 350.
		Vector2 topSizeDelta = new Vector2(totalSize.x, totalSize.y / 2 - clickAnchoredPosition.y - clickSize.y / 2);
		Vector2 bottomSizeDelta = new Vector2(totalSize.x, totalSize.y / 2 + clickAnchoredPosition.y - clickSize.y / 2);
		// Side panels are only as tall as the click area and sit at its height, so they fill the
		// band between the top and bottom panels.
		Vector2 rightSizeDelta = new Vector2(totalSize.x / 2 - clickAnchoredPosition.x - clickSize.x / 2, clickSize.y);
		Vector2 leftSizeDelta = new Vector2(totalSize.x / 2 + clickAnchoredPosition.x - clickSize.x / 2, clickSize.y);

		Vector2 topAnchoredPosition = new Vector2(0, (totalSize.y - topSizeDelta.y) / 2);
		Vector2 bottomAnchoredPosition = new Vector2(0, -(totalSize.y - bottomSizeDelta.y) / 2);
		Vector2 rightAnchoredPosition = new Vector2((totalSize.x - rightSizeDelta.x) / 2, clickAnchoredPosition.y);
		Vector2 leftAnchoredPosition = new Vector2(-(totalSize.x - leftSizeDelta.x) / 2, clickAnchoredPosition.y);
	
		RepositionChild(top, topSizeDelta, topAnchoredPosition);
		RepositionChild(bottom, bottomSizeDelta, bottomAnchoredPosition);
		RepositionChild(right, rightSizeDelta, rightAnchoredPosition);
		RepositionChild(left, leftSizeDelta, leftAnchoredPosition);
	}

	private void RepositionChild(RectTransform child, Vector2 sizeDelta, Vector2 anchoredPosition){
		GuideMask maskChild = child.GetComponent<GuideMask>();
		if(maskChild != null){
			// A nested mask's click area is saved in world space and restored after its parent
			// panel moves, so that inner highlight stays put on screen.
			Vector3 position = maskChild.clickArea.position;
			child.sizeDelta = sizeDelta;
			child.anchoredPosition = anchoredPosition;
			maskChild.clickArea.position = position;
			maskChild.Reposition();
		}
		else{
			child.sizeDelta = sizeDelta;
			child.anchoredPosition = anchoredPosition;
		}
	}
}

/// <summary>
/// scale multiplies the measured size, and localOffset shifts the point used in the overlay case.
/// isOverlay is filled in by GuideMask.target, not by the constructors.
/// </summary>
public class GuideMaskTarget{
	public RectTransform rectTransform;
	public Vector2 scale;
	public Vector2 localOffset;
	public bool isOverlay;
	public GuideMaskTarget(RectTransform rectTransform, Vector2 scale){
		this.rectTransform = rectTransform;
		this.scale = scale;
	}

	public GuideMaskTarget(RectTransform rectTransform, Vector2 scale, Vector2 localOffset){
		this.rectTransform = rectTransform;
		this.scale = scale;
		this.localOffset = localOffset;
	}
}

/// <summary>
/// Plain string constants; each value equals its field name.
/// </summary>
public class GuideMaskKeys{
	public const string Money = "Money";
	public const string BuildButton = "BuildButton";
	public const string BuyBuilding = "BuyBuilding";
	public const string PetEnergy = "PetEnergy";
	public const string PetInteract = "PetInteract";
	public const string PetFeed = "PetFeed";
	public const string PetHelp = "PetHelp";
}
