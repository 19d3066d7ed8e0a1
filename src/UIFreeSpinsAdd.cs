/*
 * Shows an animated "+N" gain label through a static reference set in Awake; UpdateText refreshes
 * the parent panel's energy text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFreeSpinsAdd : MonoBehaviour {

	Animator anim;
	Text txt;

	void Awake() {
		anim = GetComponent<Animator>();
		txt = GetComponent<Text>();
		@add = this;
	}
	static UIFreeSpinsAdd @add;
	public static void Show(int num = 1) {
		@add.txt.text = string.Format("+{0}", num);
		@add.anim.SetTrigger("Show");
	}

	public void UpdateText() {
		GetComponentInParent<UIFreeSpins>().UpdateTili();
	}
}
