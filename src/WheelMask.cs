/*
 * Fades a CanvasGroup in and out over duration seconds, activating the object on Show and
 * deactivating it only once a hide has finished.
 */
using UnityEngine;
using HoloUtils;
using Holoville.HOTween;

public class WheelMask : MonoBehaviour 
{
	public CanvasGroup canvasGroup; 
	/// <summary>
	/// Static, so one value is shared by every mask.
	/// </summary>
	public static float duration = 0.5f;


	void Awake()
    {
        canvasGroup.alpha = 0;
    }

	public void Show(bool animation = true)
	{
		gameObject.SetActive(true);
		// Killing the running tween first stops an earlier fade-out from deactivating the object
		// after it has been shown again.
		HOTween.Kill(canvasGroup);
		if (animation)
		{
			HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 1));
		}
		else
		{
			canvasGroup.alpha = 1;
		}
	}

	public void Hide(bool animation)
	{
		HOTween.Kill(canvasGroup); 
		if(animation)
		{
		 	HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 0).OnComplete(OnHideComplete));
		}
		else
		{
			canvasGroup.alpha = 0;  
			OnHideComplete();
		}
	}

	void OnHideComplete()
	{
		gameObject.SetActive(false); 
	}
}
