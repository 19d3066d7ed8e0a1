/*
 * Shows a tutorial click indicator over a target Transform after an optional delay. Show stores
 * the target and a show time. Update switches the content on once that time has passed and moves
 * it only when the target has moved. The position is converted to screen space with Camera.main
 * unless the target sits in a screen-space overlay canvas. Hide puts the show time back to
 * float.MaxValue, which hides the content on the next Update. GuideClickTarget carries the
 * transform, offset and scale.
 */
using UnityEngine;

public class GuideClick : MonoBehaviour{
	public Transform content;

	private bool mVisible;
	private GuideClickTarget mTarget;
	private Vector3 targetPosition;
	private float showTime = float.MaxValue;

	void Awake(){
		content.gameObject.SetActive(false);
		// An off-screen sentinel, so the first Reposition never matches the target's position and
		// always runs.
		targetPosition = -1000 * Vector3.one;
	}

	void Update(){
		visible = Time.time > showTime;
		Reposition();
	}

	void Reposition(){
		if(mTarget != null && content.gameObject.activeSelf && targetPosition != mTarget.transform.position){
			bool inOverlay = false;
			RectTransform rectTransform = mTarget.transform as RectTransform;
			if(rectTransform != null){
				Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
				if(canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay){ inOverlay = true; }
				// UI targets are placed at the rect's centre plus the offset. Overlay canvases
				// already work in screen coordinates, so the world point is used as it is.
				Vector3 worldPosition = rectTransform.TransformPoint((Vector3)rectTransform.rect.center + mTarget.localOffset);
				content.position = inOverlay ? worldPosition : Camera.main.WorldToScreenPoint(worldPosition);
			}
			else{
				Vector3 localPosition = mTarget.transform.localPosition + mTarget.localOffset;
				// Non-UI targets need a parent, because the offset is applied in the parent's
				// local space.
				Vector3 worldPosition = mTarget.transform.parent.TransformPoint(localPosition);
				content.position = Camera.main.WorldToScreenPoint(worldPosition);
			}
			
			content.localScale = Vector3.one * mTarget.scale;
			targetPosition = mTarget.transform.position;
		}
	}

	public void Show(GuideClickTarget target, float delay = 0){
		this.target = target;
		showTime = Time.time + delay;
	}

	public void Hide(){
		showTime = float.MaxValue;
	}

	public bool hidden{
		// float.MaxValue is the "not scheduled" marker, set initially and by Hide.
		get{ return showTime == float.MaxValue; }
	}

	public GuideClickTarget target{
		get{ return mTarget; }
		set{
			mTarget = value;
			// Resetting the cached position forces Reposition to run for the new target.
			targetPosition = -1000 * Vector3.one;
			Reposition();
		}
	}

	bool visible{
		get{ return mVisible; }
		set{
			if(mVisible == value){ return; }
			mVisible = value;
			content.gameObject.SetActive(mVisible);
			// Re-assigning the same target forces a reposition once the content becomes visible,
			// because Reposition skips inactive content.
			target = mTarget;
		}
	}
}

public class GuideClickTarget{
	public Transform transform;
	public Vector3 localOffset;
	public float scale = 1;
	public GuideClickTarget(Transform transform, float scale = 1, Vector3 localOffset = new Vector3()){
		this.transform = transform;
		this.scale = scale;
		this.localOffset = localOffset;
	}
}

/// <summary>
/// Plain string constants; each value equals its field name.
/// </summary>
public class GuideClickKeys{
	public const string Wheel = "Wheel";
	public const string BuildButton = "BuildButton";
	public const string BuyBuilding = "BuyBuilding";
	public const string RevengeTab = "RevengeTab";
	public const string AttackFriendsTab = "AttackFriendsTab";
	public const string RevengeButton = "RevengeButton";
	public const string AttackSelect = "AttackSelect";
	public const string PetInteract = "PetInteract";
	public const string PetFeed = "PetFeed";
	public const string PetHelp = "PetHelp";
}
