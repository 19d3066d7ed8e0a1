/*
 * Slides an unlock panel into place when it is enabled. On a button click it shows UnlockNotice,
 * slides the panel back down, and deactivates the panel once that tween ends.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.UI;

public class Lock : MonoBehaviour {

    Button btnUnlock;

    void Awake()
    {
        btnUnlock = GetComponentInChildren<Button>();
        btnUnlock.onClick.AddListener(OnBtnClick);
    }

    void OnEnable()
    {
        (transform as RectTransform).anchoredPosition = Vector2.down * 20;
        btnUnlock.interactable = true;
        if(Global.islandData.islandId < 3)
            HOTween.To((transform as RectTransform), 0.5f, new TweenParms().Prop("anchoredPosition", Vector2.zero).Ease(EaseType.EaseOutSine));
    }

    void OnBtnClick()
    {
        // The button is disabled at once, so further clicks during the 0.5 s exit do nothing until
        // OnEnable turns it back on.
        btnUnlock.interactable = false;
        UnlockNotice.Show();
        HOTween.To((transform as RectTransform), 0.5f, new TweenParms().Prop("anchoredPosition", new Vector2(0, -20)).Ease(EaseType.EaseInSine).OnComplete((TweenEvent p_callbackData) => {
            gameObject.SetActive(false);
        }));

    }

    public void ForbiddenBtn()
    {
        btnUnlock.interactable = false;
    }
}
