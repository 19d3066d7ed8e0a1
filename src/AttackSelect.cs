/*
 * Shows and hides a row of five island buttons, one per building slot, and staggers their
 * animations with coroutines. Show places each button using the island's layout, then ShowInternal
 * reveals only slots that hold a standing building, or pops up a tip when none qualify. Hide cuts
 * input, then HideInternal retracts the visible buttons one by one. mVisible guards both entry
 * points, and each side stops the other's running coroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class AttackSelect : MonoBehaviour {
	public Transform noBuildingTip;
	private bool mVisible;
	private bool noBuilding;
	private Coroutine showRoutine;
	private Coroutine hideRoutine;
	[SerializeField]
	public IslandButton[] buttons = new IslandButton[5];
	
	/// <summary>
	/// Numbers every button by its slot. This loop and the others here assume the array holds
	/// exactly five entries.
	/// </summary>
	void Awake() {
		for (int i = 0; i < 5; i++) {
			IslandButton button = buttons[i];
			button.index = i;
		}
		noBuildingTip.gameObject.SetActive(false);
	}
	
	public void Show(IslandData islandData) {
		if (mVisible)
			return;
		if (islandData == null) {
			Debug.LogError("Island Data is null.");
			return;
		}
		for (int i = 0; i < 5; i++) {
			RectTransform rectTransform = buttons[i].transform as RectTransform;
			rectTransform.anchoredPosition = Island.GetAttackSelectConfig(islandData.islandId, i);
		}
		mVisible = true;
		if (null != hideRoutine)
			StopCoroutine(hideRoutine);
		showRoutine = StartCoroutine(ShowInternal(islandData));
	}
	
	private IEnumerator ShowInternal(IslandData islandData) {
		for (int i = 0; i < 5; i++) {
			buttons[i].Hide(false);
		}
		noBuilding = true;
		int firstIndex = -1;
		noBuildingTip.gameObject.SetActive(false);
		for (int i = 0; i < 5; i++) {
			// A slot counts when its building value is positive and its status is not Destroy; the
			// first such slot becomes the guide's click target.
			if (islandData.buildings[i] > 0 && islandData.buildingsStatus[i] != BuildingStatus.Destroy) {
				if (firstIndex < 0)
					firstIndex = i;
				noBuilding = false;
				buttons[i].Show();
				// Each revealed button waits half a show duration before the next, so their
				// animations overlap; empty or destroyed slots add no delay.
				yield return new WaitForSeconds(IslandButton.showDuration * 0.5f);
			}
		}
		if (noBuilding) {
			noBuildingTip.gameObject.SetActive(true);
			// Killing the tip's running tween first stops a pending shrink from fighting this grow
			// from 0.1 to full scale.
			HOTween.Kill(noBuildingTip);
			noBuildingTip.localScale = Vector3.one * 0.1f;
			Tweener tweener = HOTween.To(noBuildingTip, 0.3f, new TweenParms().Prop("localScale", Vector3.one));
			while (!tweener.isComplete)
				yield return 0;
		}
		else {
			NewbieGuide.SetClickTarget("AttackSelect", buttons[firstIndex].transform);
			NewbieGuide.InvokeEvent(GuideEvent.AttackSelectShow);
		}
		// Clearing the handle tells Hide there is nothing left to stop.
		showRoutine = null;
	}
	
	public void Hide() {
		if (!mVisible)
			return;
		mVisible = false;
		if (null != showRoutine) {
			StopCoroutine(showRoutine);
		}
		for (int i = 0; i < 5; i++) {
			// Input is disabled at once, before the staggered hide finishes.
			buttons[i].button.interactable = false;
		}
		hideRoutine = StartCoroutine(HideInternal());
	}

	private IEnumerator HideInternal() {
		NewbieGuide.InvokeEvent(GuideEvent.AttackSelectHide);
		for (int i = 0; i < 5; i++) {
			if (buttons[i].visible) {
				buttons[i].Hide(true);
				yield return new WaitForSeconds(IslandButton.hideDuration * 0.5f);
			}
		}
		// The flag is reset here so a later hide does not shrink the tip again.
		if (noBuilding) {
			noBuilding = false;
			HOTween.Kill(noBuildingTip);
			noBuildingTip.localScale = Vector3.one;
			Tweener tweener = HOTween.To(noBuildingTip, 0.3f, new TweenParms().Prop("localScale", Vector3.one * 0.1f));
			while (!tweener.isComplete)
				yield return 0;
			noBuildingTip.gameObject.SetActive(false);
		}
		hideRoutine = null;
	}
}
