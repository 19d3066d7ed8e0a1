/*
 * Fades guide hint texts in and out through one CanvasGroup using HOTween. Show deactivates all
 * children, activates the chosen one and fades alpha to 1. Hide fades alpha to 0 and deactivates
 * all children on completion, or does both at once without animation.
 */
using Holoville.HOTween;
using UnityEngine;

public class GuideText : MonoBehaviour {
    public GameObject welcome, toBuild, island, buyBuilding, toPlay, energy, attack, shield, revenge, steal, moneyEnough;
    public CanvasGroup canvasGroup;

    public static float duration = 0.5f;

    private void Awake() {
        canvasGroup.alpha = 0;
        HideAll();
    }

    // 显示某个提示文字，需要先关闭其它文字
    public void Show(GameObject go, bool animation, float delay = 0) {
        // Killing the tween first stops a pending fade-out's OnComplete from hiding the text that
        // is about to be shown.
        HOTween.Kill(canvasGroup);
        HideAll();
        go.SetActive(true);

        if (animation) {
            canvasGroup.alpha = 0;
            HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 1).Delay(delay));
        } else {
            canvasGroup.alpha = 1;
        }
    }

    // 关闭提示文字
    public void Hide(bool animation, float delay = 0) {
        HOTween.Kill(canvasGroup);
        if (animation) {
            HOTween.To(canvasGroup, duration, new TweenParms().Prop("alpha", 0).Delay(delay).OnComplete(HideAll));
        } else {
            canvasGroup.alpha = 0;
            HideAll();
        }
    }

    private void HideAll() {
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            child.gameObject.SetActive(false);
        }
    }
}
