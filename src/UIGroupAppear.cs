/*
 * Each time the object is enabled, hides the listed items, then pops them back in one by one, each
 * scaling from half size to full with an overshoot.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIGroupAppear : MonoBehaviour {
	public float delay = 0;
	public GameObject[] items;
	[Range(0, 0.5f)]
	public float gap = 0.02f;

	void OnEnable () {
        StartCoroutine(Enable());
    }

    IEnumerator Enable() {
        while (items == null || items.Length == 0) yield return 0;
        yield return 0;
        foreach (var go in items) {
            if (go != null) go.SetActive(false);
        }
        yield return new WaitForSeconds(delay);
        foreach (var go in items) {
            if (go != null) {
                go.transform.localScale = Vector3.one * 0.5f;
                go.SetActive(true);
                // The item's Animator is off during the tween; OnTweenComplete gets the item back
                // as its first parameter and turns the Animator on again.
                var anim = go.GetComponent<Animator>();
                if (anim != null) anim.enabled = false;
                HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack).OnComplete(OnTweenComplete, go));
            }
            // Starts are spaced by gap: with 0.02 and five items, the last starts 0.08 s after the
            // first.
            yield return new WaitForSeconds(gap);
        }
    }

    void OnTweenComplete(TweenEvent tweenEvent) {
        var go = (tweenEvent.parms as object[])[0] as GameObject;
        var anim = go.GetComponent<Animator>();
        if (anim != null) anim.enabled = true;
    }
}
