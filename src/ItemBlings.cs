/*
 * Animates sparkle rects inside their parent: after a random wait of up to 3 seconds it starts one
 * ScaleBling per rect, waits 2 seconds, and repeats for as long as the component stays enabled.
 * Each ScaleBling places its rect at a random point, then grows it from 0 to 1 and shrinks it back
 * over one second each.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemBlings : MonoBehaviour
{
	public RectTransform[] blings;
	private Coroutine c;
	void Start ()
	{
		foreach(RectTransform rect in blings)
		{
			rect.localScale = Vector3.zero;
		}
	}

	void OnEnable ()
	{
		c = StartCoroutine (ShowBling());
	}
	
	void OnDisable ()
	{
		if (c != null) {
			StopCoroutine(c);
		}
	}

	IEnumerator ShowBling ()
	{
		while (true) {
			// The random gap plus the fixed 2 seconds gives 2 to 5 seconds between bursts, though
			// a burst runs up to 3 seconds, so bursts can overlap.
			yield return new WaitForSeconds(Random.value * 3);
			foreach (RectTransform rect in blings) {
				StartCoroutine(ScaleBling(rect));
			}
			yield return new WaitForSeconds(2);
		}
	}

	IEnumerator ScaleBling (RectTransform rect)
	{
		rect.localScale = Vector3.zero;
		// The random point lies inside a circle whose radius is half the parent's height.
		rect.anchoredPosition = Random.insideUnitCircle * (rect.parent as RectTransform).sizeDelta.y / 2;
		yield return new WaitForSeconds(Random.value);
		var time = Time.time;
		while (Time.time - time < 1) {
			rect.localScale = Mathf.Lerp(0, 1, Time.time - time) * Vector3.one;
			yield return 0;
		}
		time = Time.time;
		while (Time.time - time < 1) {
			rect.localScale = Mathf.Lerp(1, 0, Time.time - time) * Vector3.one;
			yield return 0;
		}
	}
}
