/*
 * Drives five repair buttons, one per building slot. While visible, each LateUpdate shows the
 * button of any slot with a positive building value and Damage status, and hides the rest. Setting
 * visible to false hides all of them at once.
 */
using UnityEngine;
public class RepairPanel : MonoBehaviour {
    public RepairButton[] buttons = new RepairButton[5];
    private bool mVisible = false;
    private IslandData islandData;
    void Start() {
        islandData = Global.islandData;
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].index = i;
        }
    }
    void LateUpdate() {
        if (mVisible) {
            for (int i = 0; i < buttons.Length; i++) {
                // Slot i of the island data maps to buttons[i], so the array order must match the
                // slot order.
                if (islandData.buildings[i] > 0 && islandData.buildingsStatus[i] == BuildingStatus.Damage) {
                    buttons[i].Show();
                } else {
                    buttons[i].Hide();
                }
            }
        }
    }
    public bool visible {
        get { return mVisible; }
        set {
            if (mVisible == value) {
                return;
            }
            mVisible = value;
            if (!mVisible) {
                for (int i = 0; i < buttons.Length; i++) {
                    buttons[i].Hide();
                }
            }
        }
    }
    public void Sort() {
        // Bubble-sorts the button indices by ascending local z, then applies that order to sibling
        // indices. The smallest z becomes sibling 0, so buttons with larger z come later in the
        // hierarchy. The loop bounds assume exactly five buttons.
        int[] index = new int[] { 0, 1, 2, 3, 4 };
        for (int i = 0; i < 5; i++) {
            for (int j = 4; j > i; j--) {
                if (buttons[index[j]].transform.localPosition.z < buttons[index[j - 1]].transform.localPosition.z) {
                    int temp = index[j];
                    index[j] = index[j - 1];
                    index[j - 1] = temp;
                }
            }
        }
        for (int i = 0; i < 5; i++) {
            buttons[index[i]].transform.SetSiblingIndex(i);
        }
    }
}
