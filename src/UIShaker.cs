/*
 * Animates a UI element's scale each time it is enabled, chosen by shakeType. gapScaleWithRedPoint
 * repeats a squash-and-stretch while a red-point child shows. listItemAppearScale pops the element
 * in once from half size. UIMainAppear plays one squash-and-stretch a frame after enabling. None
 * does nothing.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIShaker : MonoBehaviour
{
    private enum ShakeType
    {
        None,
        gapScaleWithRedPoint,
        listItemAppearScale,
        UIMainAppear,
    }
    [SerializeField]
    private ShakeType shakeType;
    /// <summary>
    /// Squash-and-stretch targets for Shake, set per type in Enable before Shake runs.
    /// </summary>
    private Vector3 scaleMin;
    private Vector3 scaleMax;
    private RectTransform _rect;


    private RectTransform rect {
        get {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            return _rect;
        }
    }

    void OnEnable()
    {
        StartCoroutine(Enable());
    }

    IEnumerator Enable()
    {
        switch (shakeType)
        {
            case ShakeType.gapScaleWithRedPoint:
                scaleMin = new Vector3(0.85f, 1.08f, 1f);
                scaleMax = new Vector3(1.10f, 0.92f, 1f);
                StartCoroutine(OnGapScale());
                break;
            case ShakeType.listItemAppearScale:
                OnAppearScale();
                break;
            case ShakeType.UIMainAppear:
                yield return 0;
                scaleMin = new Vector3(0.95f, 1.1f, 1f);
                scaleMax = new Vector3(1.03f, 0.9f, 1f);
                Shake();
                break;
        }
    }

    private void OnAppearScale(bool isDelay = false)
    {
        rect.localScale = Vector3.one * 0.5f;
        HOTween.To(rect, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
    }

    IEnumerator OnGapScale()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            // The last child is taken as the red point, so the object needs at least one child, or
            // GetChild(-1) throws. The shake runs only while that child has an Image that is
            // active and enabled.
            var redPoint = transform.GetChild(transform.childCount - 1).GetComponent<Image>();
            if (redPoint != null && redPoint.gameObject.activeInHierarchy && redPoint.enabled)
            {
                Shake();
            }
        }
    }

    void Shake()
    {
        var ani = GetComponent<Animator>();
        if (ani != null) ani.enabled = false;
        // Chain: after a 0.3 s wait, 0.16 s to scaleMin, 0.2 s to scaleMax, then 0.2 s back to
        // one, so a shake lasts 0.86 s; the Animator is off for the whole chain.
        HOTween.To(rect, 0.16f, new TweenParms().Prop("localScale", scaleMin).Ease(EaseType.EaseInOutSine).Delay(0.3f).OnComplete(() =>
            {
                HOTween.To(rect, 0.2f, new TweenParms().Prop("localScale", scaleMax).Ease(EaseType.EaseInOutSine).OnComplete(() =>
                    {
                        HOTween.To(rect, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack).OnComplete(() =>
                            {
                                if (ani != null) ani.enabled = true;
                            }
                          ));
                    }
                 ));
            }
          ));
    }

    void OnDisable () {
        // Ends the five-second check loop; enabling the object again restarts it.
        StopAllCoroutines();
    }
}
