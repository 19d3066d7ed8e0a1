/*
 * Animates a star from a world point up and then across to the UI star counter, and credits the
 * user a star when the building has reached the target level. Awake stores the single instance and
 * hides both children, and PlayStarEffect runs as a coroutine. effectCount reports how many runs
 * are in progress.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BuildStar : MonoBehaviour {

	private static BuildStar buildStar;

	private int effectNum;
	/// <summary>
	/// Reads the instance stored in Awake, so it needs some BuildStar to have woken first; a
	/// negative count is reset to zero on read.
	/// </summary>
	public static int effectCount{
		get{
			if(buildStar.effectNum < 0)
			{
				buildStar.effectNum = 0;
			}
			return buildStar.effectNum;
		}
	}

	private GameObject effect;
	private Transform img;
	private Transform endPos;

	private float up = 0.7f;
	private float fly = 0.3f;
	private float endScale = 0.585f;

	public Transform EndPos {
		get{
			if(endPos == null)
			{
				endPos = FindObjectOfType<UIMain>().transform.FindChild("Right/Star");
			}
			return endPos;
		}
	}

	void Awake()
	{
		buildStar = this;

		img = transform.GetChild(0);
		img.gameObject.SetActive(false);
		effect = transform.GetChild(1).gameObject;
		effect.SetActive(false);
	}

	public  IEnumerator PlayStarEffect(Vector3 startPos,Hashtable ht,float delay = 0)
	{
		effectNum ++;

		// The flight to the counter takes 0.5 s in the island camera view and 1 s in any other
		// view.
		fly = Global.camera.status == CameraStatus.Island?0.5f:1f;
		yield return new WaitForSeconds(delay);

		startPos = transform.InverseTransformPoint(startPos);
		img.localPosition = startPos;
		img.localScale = Vector3.one;
		img.gameObject.SetActive(true);

		yield return 0;

		AudioPlayer.Play("StarAppear.mp3");
		HOTween.To(img,up,new TweenParms().Prop("localPosition",img.localPosition + Vector3.up * 120).Ease(EaseType.EaseOutBack));
		yield return new WaitForSeconds(up);

		HOTween.To(img,fly,new TweenParms().Prop("localScale",Vector3.one * endScale).Ease(EaseType.Linear));
		HOTween.To(img,fly,new TweenParms().Prop("position",EndPos.position).Ease(EaseType.Linear));

		yield return new WaitForSeconds(fly);

		img.gameObject.SetActive(false);

		// No star is given when targetLevel is above the building's current level; for example,
		// target 3 against level 2 exits here.
		if((int)ht["targetLevel"] > Global.islandData.buildings[(int)ht["index"]])
		{
			effectNum --;
			yield break;
		}

		Global.userData.stars ++;

		effect.transform.position = EndPos.position;
		effect.transform.LookAt(Global.camera.transform);
		effect.transform.Translate(effect.transform.forward * 0.3f,Space.World);
		
		// Turning an effect that is still playing off for one frame makes it start again from the
		// beginning.
		if(effect.activeInHierarchy)
		{
			effect.SetActive(false);
			yield return 0;
		}
		AudioPlayer.Play("StarGain.mp3");
		effect.SetActive(true);

		yield return new WaitForSeconds(1f);
		effect.SetActive(false);
		
		effectNum --;
	}
}
