/*
 * Fades an Image's alpha between minAlpha and maxAlpha with a HOTween tween, keeping mVisible as
 * the target state. FadeIn and FadeOut return early when already at that target. Otherwise they
 * start FadeInternal through CoroutineProxy, and when autoActive is set the tween's completion
 * handler activates or deactivates the GameObject. The visible property instead snaps alpha and
 * active state at once. Awake uses it, so the object starts at minAlpha and inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

[RequireComponent(typeof(Image))]
public class FadeImage : MonoBehaviour
{
    public float minAlpha = 0f;
    public float maxAlpha = 1f;
    public float duration = 0.5f;
    public bool autoActive = true;
    public bool waitFade = false;
    [HideInInspector]
    public Image image;

    Tweener tweener;

    bool mVisible = false;

    void Awake()
    {
        image = GetComponent<Image>();
        visible = mVisible;
    }

    public void FadeOut()
    {
        if (!mVisible) return;

        mVisible = false;

        Color end = image.color;
        end.a = minAlpha;
        CoroutineProxy.Start(FadeInternal(end, false));
    }

    public void FadeIn()
    {
        if (mVisible) return;

        mVisible = true;

        // Activation comes before the tween so the fade-in can be seen; with autoActive false, an
        // inactive object stays inactive.
        gameObject.SetActive(autoActive || gameObject.activeSelf);

        Color end = image.color;
        end.a = maxAlpha;

        CoroutineProxy.Start(FadeInternal(end, true));
    }

    public bool visible
    {
        get
        {
            return mVisible;
        }
        set
        {
            mVisible = value;
            if (image != null)
            {
                Color end = image.color;
                end.a = mVisible ? maxAlpha : minAlpha;
                image.color = end;
                gameObject.SetActive(mVisible);
            }
        }
    }

    System.Collections.IEnumerator FadeInternal(Color color, bool active)
    {
        if(tweener != null)
        {
            if (waitFade)
            {
                // With waitFade, the new tween starts only after the running one completes;
                // otherwise the running one is killed.
                while (!tweener.isComplete)
                {
                    yield return 0;
                }
            }
            else
            {
                HOTween.Kill(tweener);
            }
        }

        tweener = HOTween.To(image, duration, new TweenParms().Prop("color", color)
            .OnComplete(this.OnFadeOutComplete, active));
    }

    void OnFadeOutComplete(TweenEvent e)
    {
        // Skips a completion whose target no longer matches mVisible, such as a fade-out finishing
        // after FadeIn was called.
        if (autoActive && mVisible == (bool)e.parms[0])
        {
            gameObject.SetActive(mVisible);
        }
    }
}
