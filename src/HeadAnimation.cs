/*
 * Pops a UI element in and out. Show grows it from zero to its authored size while it turns from a
 * quarter turn back to upright, and Hide shrinks and turns it back faster before deactivating the
 * object. The rotation property is a fraction of a full turn about Z, driven by HOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
public class HeadAnimation : MonoBehaviour
{
	private Vector3 showScale = Vector3.one;

	private float mRotation;

	private float hideRotation = 0.25f;

	private bool mVisible = false;

	public float rotation
	{
		get
		{
			return mRotation;
		}
		set
		{
			if (mRotation != value)
			{
				mRotation = value;
				// A rotation of 0.25 gives 90 degrees about Z.
				base.transform.localEulerAngles = Vector3.forward * mRotation * 360f;
			}
		}
	}

	private void Awake()
	{
		// The scale set in the editor is kept as the full size.
		showScale = base.transform.localScale;
		base.gameObject.SetActive(mVisible);
		base.transform.localScale = showScale * (mVisible ? 1f : 0.1f);
		rotation = ((!mVisible) ? hideRotation : 0f);
	}

	public void Show(float delay)
	{
		if (!mVisible)
		{
			mVisible = true;
			base.gameObject.SetActive(true);
			base.transform.localScale = showScale * 0.1f;
			rotation = hideRotation;
			// Killing the earlier tweens stops a running Hide from completing and deactivating the
			// object.
			HOTween.Kill(base.transform);
			HOTween.Kill(this);
			base.transform.localScale = Vector3.zero;
			base.transform.gameObject.SetActive(true);
			HOTween.To(base.transform, 0.5f, new TweenParms().Prop("localScale", showScale).Delay(delay));
			HOTween.To(this, 0.5f, new TweenParms().Prop("rotation", 0).Delay(delay));
		}
	}

	public void Hide()
	{
		if (mVisible)
		{
			mVisible = false;
			HOTween.Kill(base.transform);
			HOTween.Kill(this);
			HOTween.To(base.transform, 0.3f, new TweenParms().Prop("localScale", showScale * 0.1f));
			HOTween.To(this, 0.3f, new TweenParms().Prop("rotation", hideRotation).OnComplete(OnHideComplete));
		}
	}

	private void OnHideComplete()
	{
		base.gameObject.SetActive(false);
	}
}
