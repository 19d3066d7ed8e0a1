/*
 * Plays a short on-screen effect through a lazily created single instance that loads the buyWanted
 * prefab on first use and keeps it cached. The effect waits for a moment when no popup, pet guide
 * or menu is showing and the camera is in Play or Island, and is skipped if none comes within the
 * time limit.
 */
using UnityEngine;
using System.Collections;

public class WantedEffect
{
	private static WantedEffect _effect;
	private WantedEffect(){}

	private static WantedEffect effect
	{
		get
		{
			if (_effect == null)
				_effect = new WantedEffect();
			return _effect;
		}
	}

	public static void PlayAddEffect()
	{
		CoroutineProxy.Start(effect.PlayBuy());
	}

	private GameObject buy;
	
	private IEnumerator PlayBuy()
	{
		if (buy == null)
		{
			ResourceRequest request = Resources.LoadAsync("Prefabs/Wanted/buyWanted");
			yield return request;
			
			buy = request.asset as GameObject;
		}

		// The timeout runs from after the prefab has loaded, not from the call to PlayAddEffect.
		float startTime = Time.time;
		while (true)
		{
			// After more than 3 seconds without a suitable state the effect is dropped, with no
			// sound.
			if (Time.time - startTime > 3)
			{
				yield break;
			}

			if (!Global.isPopup && !NewbieGuide.petGuiding && !UIMenu.isShow &&
			    (Global.camera.status == CameraStatus.Play || Global.camera.status == CameraStatus.Island))
			{
				break;
			}
			
			yield return 0;
		}

		// Parented to the camera without keeping world position and destroyed 3 seconds later.
		var transform = GameObject.Instantiate(buy).transform;
		transform.SetParent(Global.camera.transform, false);
		Object.Destroy(transform.gameObject, 3);
		
		AudioPlayer.Play("cong.mp3");
	}
}
