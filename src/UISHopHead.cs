/*
 * Tab header: ChangeTab re-enables each button in btns, then disables the one at index to mark it
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISHopHead : MonoBehaviour {
	public Text txt;
	public Button[] btns;
    private string[] txts = new string[] { "UI.shop.energyText", "UI.shop.coinText" };

    public void ChangeTab(int index) {
		StartBtns ();
		btns [index].interactable = false;
	}

	private void StartBtns() {
		foreach (Button btn in btns) {
			btn.interactable = true;
		}
	}
}
