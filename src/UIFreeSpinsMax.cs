/*
 * Plays the max animation and a localized tip through a static reference that Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFreeSpinsMax : MonoBehaviour {

	Animator anim;

	void Awake() {
		anim = GetComponent<Animator>();
		max = this;
	}
	static UIFreeSpinsMax max;
	public static void Show() {
		max.anim.SetTrigger("Show");
		TopTip.Show(Language.GetText("UI.FreeSpins.Max"));
	}
}
