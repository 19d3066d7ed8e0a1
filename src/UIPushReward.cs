/*
 * Shows a one-off popup telling the player how much money and energy a reward added. Show takes
 * the new totals, loads the prefab once and runs ShowInternal. ShowInternal waits until no other
 * popup is up, subtracts the current money and energy to get the gains, and picks a text for
 * money, energy or both. The coroutine ends only after the popup object goes inactive, so a caller
 * yielding on Show waits for dismissal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIPushReward : MonoBehaviour {

	private static UIPushReward mInstance = null;
	private Popup popup;
	private Text txt;

	void Awake() {
		mInstance = this;
		popup = transform.FindChild("Container").GetComponent<Popup>();
		txt = transform.FindChild ("Container/Background/Text").GetComponent<Text> ();
	}

	public static IEnumerator Show(long money, int energy, bool isFromLogin) {
        if (mInstance == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_PushReward");
            yield return request;

            GameObject prefab = request.asset as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            mInstance = go.GetComponent<UIPushReward>();
        }
		yield return CoroutineProxy.Start(mInstance.ShowInternal(money, energy, isFromLogin));
	}

	private IEnumerator ShowInternal (long money, int energy, bool isFromLogin) {
		bool canShow = !Global.isPopup;
		// Showing waits until Global.isPopup has been false both before and after a frame
		// boundary.
		while (!canShow) {
			while (Global.isPopup) {
				yield return 0;
			}
			yield return 0;
			if (!Global.isPopup) {
				canShow = true;
			}
		}
		// The parameters are new totals, so the gains are the differences; for example, money 1500
		// with 1000 held gives 500. Nothing is shown when neither gain is positive.
		money -= Global.userData.money;
		energy -= Global.wheelData.energy;
		if (money > 0 && energy > 0)
		{
			if (isFromLogin)
				txt.text = string.Format(Language.GetText("PushReward.fromLogin.money&energy"), energy, Utils.FormatNum(money));
			else
				txt.text = string.Format(Language.GetText("PushReward.money&energy"), Utils.FormatNum(money), energy);
		}
		else if (money > 0)
		{
			if (isFromLogin)
				txt.text = string.Format(Language.GetText("PushReward.fromLogin.money"), Utils.FormatNum(money));
			else
				txt.text = string.Format(Language.GetText("PushReward.money"), Utils.FormatNum(money));
		}
		else if (energy > 0)
		{
			if (isFromLogin)
				txt.text = string.Format(Language.GetText("PushReward.fromLogin.energy"), energy);
			else
				txt.text = string.Format(Language.GetText("PushReward.energy"), energy);
		}
		else
		{
			yield break;
		}

        BackInfo info = new BackInfo(mInstance.name);
		info.close = mInstance.Hide;
		EventCenter.Invoke("WindowChange", info);

		yield return CoroutineProxy.Start(mInstance.popup.Show(false));
		// Keeps the coroutine alive until the popup object deactivates, which happens after Hide
		// runs.
		while (popup.gameObject.activeSelf) {
			yield return 0;
		}
	}

	public void Hide() {
		BackInfo info = new BackInfo(mInstance.name);
		info.isCleanList = true;
		EventCenter.Invoke("CloseWindow", info);
		StartCoroutine(popup.Hide(false));
	}

}
