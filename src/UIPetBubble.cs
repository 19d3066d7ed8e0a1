/*
 * Keeps a row of world-space bubbles facing the camera, shows them with a looping scale pulse and
 * hides them one by one. A click while the camera is in Pet status bursts them and starts a pet
 * interaction; ShowBubbles can switch the first bubble to the child named after an interaction
 * type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.UI;

public class UIPetBubble : MonoBehaviour {

	private static UIPetBubble uiBubble;

	public GameObject[] bubbles;
	
	public static bool isShow
	{
		// Reads the first bubble's visibility, so the array needs at least one element.
		get { return uiBubble != null && uiBubble.bubbles[0].activeInHierarchy; }
	}

	public static bool active
	{
		set
		{
			if(uiBubble != null)
			{
				uiBubble.gameObject.SetActive(value);
			}
		}
	}

	void Awake()
	{
		uiBubble = this;
		foreach (GameObject go in bubbles)
		{
			go.SetActive(false);
		}
		NewbieGuide.SetClickTarget("PetInteract", bubbles[0].transform);
		NewbieGuide.SetMaskTarget("PetInteract", bubbles[0].transform as RectTransform, Vector2.one * 2.5F);
	}

	public void OnClick()
	{
		NewbieGuide.InvokeEvent(GuideEvent.PetClicked);
		if (Global.camera.status != CameraStatus.Pet) { return; }
		StartCoroutine(Burst());
		Pet.Interaction();
	}
	
	public static void ShowBubbles(InteractionType type = InteractionType.None)
	{
		foreach (GameObject go in uiBubble.bubbles)
		{
			go.SetActive(true);
			HOTween.Kill(go);
			uiBubble.Breathe(go.transform);
		}
		if(type == InteractionType.None) { return; }
		// Hides every child of the first bubble, then enables the one whose name equals the enum's
		// name.
		for(int i = 0, count = uiBubble.bubbles[0].transform.childCount; i < count; i++)
		{
			uiBubble.bubbles[0].transform.GetChild(i).gameObject.SetActive(false);
		}
		uiBubble.bubbles[0].transform.FindChild(type.ToString()).gameObject.SetActive(true);
	}

	public static void BurstBubbles()
	{
		CoroutineProxy.Start(uiBubble.Burst());
	}

	void Breathe(Transform trans)
	{
		// Pulses between scale 0.9 and 1.1, one second each way, repeating while the object stays
		// active.
		HOTween.To(trans, 1F, new TweenParms().Prop("localScale", Vector3.one * 0.9F)
			.OnComplete(() => { 
				HOTween.To(trans, 1f, new TweenParms().Prop("localScale", Vector3.one * 1.1F)
					.OnComplete(() => { 
						if(trans.gameObject.activeInHierarchy) { Breathe(trans); } 
					}));
			}));
	}

	IEnumerator Burst()
	{
		foreach(GameObject go in bubbles)
		{
			go.SetActive(false);
			yield return new WaitForSeconds(0.15F);
		}
	}

	void LateUpdate()
	{
		transform.forward = Global.camera.transform.forward;
	}
}
