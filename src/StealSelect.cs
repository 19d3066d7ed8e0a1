/*
 * Staggers three island buttons. Show first hides all of them instantly, then shows each in turn,
 * spaced by half of IslandButton.showDuration. Hide animates out only the buttons still visible,
 * spaced by half of hideDuration. A new Show or Hide stops any running sequence, and a repeated
 * call in the same state is ignored.
 */
using UnityEngine;
using System.Collections;

public class StealSelect : MonoBehaviour {
    [SerializeField]
    public IslandButton[] buttons = new IslandButton[3];
    private Coroutine coroutine;
    private bool mVisible = false;

    void Awake() {
        for (int i = 0; i < 3; i++) {
            IslandButton button = buttons[i];
            // Each button learns its slot from its array position.
            button.index = i;
        }
    }
    public void Show() {
        if(mVisible) {
            return;
        }
        mVisible = true;
        if(coroutine != null) {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(ShowInternal());
    }
    private IEnumerator ShowInternal() {
        for (int i = 0; i < 3; i++) {
            buttons[i].Hide(false);
        }
        for (int i = 0; i < 3; i++) {
            buttons[i].Show();
            yield return new WaitForSeconds(IslandButton.showDuration * 0.5f);
        }
        coroutine = null;
    }

    public void Hide() {
        if (!mVisible) {
            return;
        }
        mVisible = false;
        if(coroutine != null) {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(HideInternal());
    }
    private IEnumerator HideInternal() {
        for(int i = 0; i < 3; i++) {
            if(buttons[i].visible) {
                buttons[i].Hide(true);
                yield return new WaitForSeconds(IslandButton.hideDuration * 0.5f);
            }
        }
        coroutine = null;
    }
}
