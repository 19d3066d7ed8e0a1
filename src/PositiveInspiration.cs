/*
 * Plays a celebration banner with fireworks for a building. Inspiration fills in the text and
 * starts Show unless a banner is already showing. Show waits while the camera is focusing or a
 * popup is open, then scales and fades the banner in, pulses it, holds it, fades it out and stops
 * the fireworks sound. The showing flag stops calls from overlapping.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Holoville.HOTween;

public class PositiveInspiration : MonoBehaviour {

	public PlumpText plumpText;
	public CanvasGroup canvasGroup;

	private Tweener scaletweener;
	private Tweener alphaTweener;

	private bool isStarting;
	private bool showing;

	private float tweenDuration = 0.3f;
	private float showDuration = 1.5f;

	public void Inspiration (int index) {
		if(showing) return;

		// An index outside 0 to 4 keeps the previous text but still shows the banner.
		if(index >= 0 && index <= 4)
		{
			plumpText.text = string.Format(Language.GetText("UI.upgrade.inspiration"),Language.GetArray("Common.buildingName")[index]);
		}

		showing = true;
		StartCoroutine(Show());
	}

	private IEnumerator Show()
	{
		plumpText.gameObject.SetActive(true);
		
		transform.localScale = Vector3.zero;

		while(Global.camera.focusing || Global.isPopup)
		{
			if(Global.islandData.isCompleted)
			{
				yield break;
			}

			yield return 0;
		}

		plumpText.gameObject.SetActive(true);
		int fireworksAudioId =  AudioPlayer.Play("Fireworks.mp3");

		PlayFirework();

		scaletweener = HOTween.To(transform,tweenDuration,new TweenParms().Prop("localScale",Vector3.one));
		alphaTweener = HOTween.To(canvasGroup,tweenDuration,new TweenParms().Prop("alpha",1));

		while(!scaletweener.isComplete || !alphaTweener.isComplete)
		{ 
			yield return 0;
		}
		
		PlayFirework();

		// Two yoyo loops of 0.075 s each shrink the banner to 0.85 and back, which gives a short
		// pulse.
		scaletweener = HOTween.To(transform,tweenDuration/4,new TweenParms().Loops(2,LoopType.Yoyo).Prop("localScale",0.85f * Vector3.one));
	
		while(!scaletweener.isComplete)
		{ 
			yield return 0;
		}

		PlayFirework();

		yield return new WaitForSeconds(showDuration);

		alphaTweener = HOTween.To(canvasGroup,tweenDuration,new TweenParms().Prop("alpha",0));	
		
		while(!alphaTweener.isComplete)
		{
			yield return 0;
		}
		
		plumpText.gameObject.SetActive(false);

		// The fireworks sound keeps playing for one second after the text hides.
		yield return new WaitForSeconds(1);

		AudioPlayer.Stop(fireworksAudioId);
		showing = false;
	}

	/// <summary>
	/// Takes two pooled fireworks that go back to the pool when deactivated, and places one on each
	/// side of the player's island: x in 0 to 1.5 or -1.5 to 0, and y in 1.5 to 2.
	/// </summary>
	private void PlayFirework()
	{
		GameObject item = Effects.fireworksPool.Retrive();
		Effects.fireworksPool.RecycleOnDeactive(item);
		item.SetActive(true);
		item.transform.SetParent(Global.selfIsland.transform);
		item.transform.localPosition = new Vector3(Random.Range(0,1.5f),Random.Range(1.5f,2),0);

		item = Effects.fireworksPool.Retrive();		
		Effects.fireworksPool.RecycleOnDeactive(item);
		item.SetActive(true);
		item.transform.SetParent(Global.selfIsland.transform);
		item.transform.localPosition = new Vector3(Random.Range(-1.5f,0),Random.Range(1.5f,2),0);
	}
}
