/*
 * A pop-up button: Show grows it from zero scale with a sound and enables clicks only when the
 * tween completes. A click reports its index through OnClick, spawns a pooled disappear effect at
 * its position and hides the button at once. An animated Hide shrinks and spins it before
 * deactivating it. mVisible makes repeated Show or Hide calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.Events;

public class IslandButton : MonoBehaviour
{
    public static float showDuration = 0.3f;
    public static float hideDuration = 0.4f;

    [HideInInspector]
    public int index;
    public UnityAction<int> OnClick;

    public Button button;

    bool mVisible;

    //-----------------------------------------------------

    void Awake()
    {
        // Starts inactive, at zero scale and not clickable, so Show's tween grows it from nothing.
        button = GetComponent<Button>();
        gameObject.SetActive(false);
        button.interactable = false;

        transform.localScale = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        button.onClick.AddListener(OnClickInternal);
    }

    public void OnClickInternal()
    {
        if (OnClick != null)
        {
            OnClick(index);
        }

        ClickEffect();

        AudioPlayer.Play("IslandButtonShow.mp3");

        // Hidden at once, without the spin tween, after the click has been reported.
        Hide(false);
    }

    void ClickEffect()
    {
        Vector3 position = transform.position;

        GameObject effect = Effects.buttonDisappearPool.Retrive();
        // The pool takes the effect back when it deactivates.
        Effects.buttonDisappearPool.RecycleOnDeactive(effect);
        effect.SetActive(true);
        effect.transform.position = position;
        // Parented to the main camera after its world position is set; SetParent keeps world
        // position by default.
        effect.transform.SetParent(Camera.main.transform);
    }

    //-----------------------------------------------------

    public void Show()
    {
        if (mVisible)
        {
            return;
        }
        mVisible = true;

        gameObject.SetActive(true);
        AudioPlayer.Play("IslandButtonShow.mp3");
        // Kills a running hide tween so its OnHideComplete cannot deactivate the button after it
        // reappears.
        HOTween.Kill(transform);
        HOTween.To(transform, showDuration, new TweenParms()
                .Prop("localScale", Vector3.one)
                .OnComplete(OnShowComplete)
        );
    }

    void OnShowComplete()
    {
        // Clicks are enabled only after the grow tween ends.
        button.interactable = true;
    }

    //-----------------------------------------------------

    public void Hide(bool animation)
    {
        if (!mVisible)
        {
            return;
        }
        mVisible = false;

        button.interactable = false;

        HOTween.Kill(transform);

        if (animation)
        {
            HOTween.To(transform, hideDuration, new TweenParms()
                .Prop("localScale", Vector3.zero)
                .Prop("localEulerAngles", Vector3.forward * 360)
                .OnComplete(OnHideComplete)
            );
            AudioPlayer.Play("IslandButtonHide.mp3");
        }
        else
        {
            transform.localScale = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            gameObject.SetActive(false);
        }

    }
    void OnHideComplete()
    {
        gameObject.SetActive(false);
        // Rotation is reset so the next Show starts unrotated.
        transform.localEulerAngles = Vector3.zero;
    }

    //-----------------------------------------------------

    public bool visible
    {
        get
        {
            return mVisible;
        }
    }
}
