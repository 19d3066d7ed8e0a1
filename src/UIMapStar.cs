/*
 * Plays the star-gain animation through one static instance set in Awake, whose first child is an
 * effect object and second an image. PlayStarEffect starts two coroutines at once. MoveStar lifts
 * the image from a given point and then flies it to its local origin. PlayEffect waits the same
 * total time (up + fly = 1.0 s) before it commits the pending star count and replays the effect.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIMapStar : MonoBehaviour
{
	static UIMapStar uiMapStar;

	GameObject effect;
	Transform img;

	float up = 0.7f;
	float fly = 0.3f;

	void Awake()
	{
		uiMapStar = this;

		effect = transform.GetChild(0).gameObject;
		effect.gameObject.SetActive(false);
		img = transform.GetChild(1);
		img.gameObject.SetActive(false);
	}
	
	public static void PlayStarEffect(Vector3 start)
	{
		CoroutineProxy.Start(uiMapStar.MoveStar(start));
		CoroutineProxy.Start(uiMapStar.PlayEffect());
	}

	public static void InitStartDirection()
	{
		// Places the effect at the main UI's Right/Star anchor and turns it to face the camera. It
		// then moves the effect 0.3 units along its new forward axis, toward the camera, so it
		// sits in front of the anchor.
		uiMapStar.effect.transform.position = UnityEngine.Object.FindObjectOfType<UIMain>().transform.FindChild("Right/Star").position;
		uiMapStar.effect.transform.LookAt(Global.camera.transform);
		uiMapStar.effect.transform.Translate(uiMapStar.effect.transform.forward * 0.3f, Space.World);
	}
	
	IEnumerator MoveStar(Vector3 start) 
	{
		AudioPlayer.Play("StarAppear.mp3");

		this.img.position = start;
		this.img.gameObject.SetActive(true);

		yield return 0;
		
		HOTween.To(this.img, this.up, new TweenParms().Prop("localPosition", this.img.localPosition + Vector3.up * 80).Ease(EaseType.EaseOutBack));
		yield return new WaitForSeconds(up);
		
		HOTween.To(this.img, this.fly, new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.Linear));
		HOTween.To(this.img, this.fly, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear));
		yield return new WaitForSeconds(this.fly);
		
		this.img.gameObject.SetActive(false);
	}
	
	IEnumerator PlayEffect()
	{
		yield return new WaitForSeconds(up + fly);

		// Deactivating and then reactivating one frame later restarts the effect even if it is
		// still active from an earlier star.
		effect.SetActive (false);
		yield return 0;

		// The pending __stars value is copied into stars only once the image has arrived.
		Global.userData.stars = Global.userData.__stars;

		AudioPlayer.Play("StarGain.mp3");
		effect.SetActive(true);
	}
}
