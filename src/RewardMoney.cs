/*
 * Plays the coin reward effect when the RewardMoney event fires. A screen mask is raised and the
 * camera is brought to its play state. The reward prefab is shown, plus a second prefab for
 * purchases, with two sounds, and the money display is resumed. Everything is then hidden again.
 * Each prefab is loaded on first use and kept inactive under the camera for later plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class RewardMoney
{
	private static GameObject rewardMoney;
	private static GameObject buyMoney;

	/// <summary>
	/// Must run before the event is raised, or the effect never plays.
	/// </summary>
	public static void AddListener()
	{
		EventCenter.AddListener("RewardMoney", OnRewardMoney);
	}

	private static void OnRewardMoney(object args) {
		var data = args as Hashtable;
		// args may be null or lack either key; values that are present must be a boxed bool and a
		// boxed float, or the casts throw.
		var isBuy = data != null && data.ContainsKey("buy") && (bool)data["buy"];
		var delay = data != null && data.ContainsKey("delay") ? (float)data["delay"] : 0f;
		CoroutineProxy.Start(Play(isBuy, delay));
	}

	public static IEnumerator Play(bool isBuy, float delay) {
		EventCenter.Invoke("MaskActive", true);
		yield return new WaitForSeconds(delay);
		yield return CoroutineProxy.Start(Global.camera.Play(CameraStatus.Play));
		if (rewardMoney == null) {
			var request = Resources.LoadAsync<GameObject>("Prefabs/Common/RewardMoney");
			yield return request;
			var prefab = request.asset as GameObject;
			rewardMoney = Object.Instantiate(prefab);
			rewardMoney.transform.SetParent(Global.camera.transform, false);
			rewardMoney.SetActive(false);
		}
		if (isBuy) {
			if (buyMoney == null) {
				var request = Resources.LoadAsync<GameObject>("Prefabs/Common/BuyMoney");
				yield return request;
				var prefab = request.asset as GameObject;
				buyMoney = Object.Instantiate(prefab);
				buyMoney.transform.SetParent(Global.camera.transform, false);
				buyMoney.SetActive(false);
			}
			buyMoney.SetActive(true);
		}
		rewardMoney.SetActive(true);
		AudioPlayer.Play("OpenChest.mp3");
		// Once activated, the prefabs stay visible 1 + 1.5 = 2.5 s.
		yield return new WaitForSeconds(1);
		AudioPlayer.Play("WheelGoldLarge.mp3");
		Global.userData.ResumeMoney();
		yield return new WaitForSeconds(1.5f);
		// Both prefabs are hidden again here until the next play.
		rewardMoney.SetActive(false);
		if (buyMoney != null) {
			buyMoney.SetActive(false);
		}
		EventCenter.Invoke("MaskActive", false);
	}
}
