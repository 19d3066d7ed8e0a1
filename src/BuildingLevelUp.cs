/*
 * Plays a level-up effect each time the object is enabled: a light turns on after 1.6 s, while one
 * role figure takes the poses of two of three marker transforms in turn.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BuildingLevelUp : MonoBehaviour {
	public GameObject lightEffect;
	public Transform role;
	public Transform[] roles = new Transform[3];
	private Animation mAnimation;
	
	void Awake() {
		mAnimation = GetComponentInChildren<Animation>();
		mAnimation.enabled = true;
		role.gameObject.SetActive(false);
	}
	
	void OnEnable() {
		StartCoroutine(PlayLight(1.6f));
		StartCoroutine(PlayRole());
	}
	
	private IEnumerator PlayLight(float delay) {
		lightEffect.SetActive(false);
		yield return new WaitForSeconds(delay);
		lightEffect.SetActive(true);
	}
	
	private IEnumerator PlayRole() {
		// The integer Random.Range excludes its upper bound, so index is 0, 1 or 2 and that marker
		// is skipped.
		int index = Random.Range(0, 3);
		for (int i = 0; i < roles.Length; i++) {
			if (i == index)
				continue;
			role.gameObject.SetActive(true);
			role.localPosition = roles[i].localPosition;
			role.localEulerAngles = roles[i].localEulerAngles;
			role.localScale = roles[i].localScale;
			int times = 2;
			// Each pose holds for 2 * 0.733 / 1.5, about 0.98 s, then the role hides for one
			// frame.
			yield return new WaitForSeconds(times * 0.733f / 1.5f);
			role.gameObject.SetActive(false);
			yield return 0;
		}
	}
}
