/*
 * Bobs a UI element up and down without end. Awake records the resting y as min and a peak Range
 * units higher as max. Ani tweens to the peak and back down with HOTween, and the second tween's
 * completion callback calls Ani again through AniFinish. An x position stored by MoveHerePosition
 * is applied once, at the start of the next cycle.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
public class HereAni : MonoBehaviour {

    public float Range = 10;
    private float min;
    private float max;
    RectTransform rectTransform { get { if (_rectTransform == null) { _rectTransform = transform.GetComponent<RectTransform>(); } return _rectTransform; } } RectTransform _rectTransform;
    Vector2 moveposition = Vector2.zero;
    void Awake()
    {
        min = rectTransform.anchoredPosition.y;
        max = rectTransform.anchoredPosition.y + Range;
    }
    void MoveHerePosition(object o = null)
    {
        if (o != null)
        {
            moveposition = (Vector2)o;
        }
    }
	// Use this for initialization
	void Start () {
        Ani();
	}

   
	// Update is called once per frame
	void Update () {
	
	}


    void Ani()
    {
        Vector2 p = rectTransform.anchoredPosition;
        // Vector2.zero doubles as "nothing pending", so a requested position of exactly (0, 0) is
        // treated as no request, while (0, 5) still moves x to 0.
        if (moveposition != Vector2.zero)
        {
            p.x = moveposition.x;
            moveposition = Vector2.zero;
        }
        // Snapping to min before the tween makes every cycle start from the base height, whatever
        // position the element had before.
        p.y = min;
        rectTransform.anchoredPosition = p;
        p.y = max;
        HOTween.To(rectTransform, 1, new TweenParms().Prop("anchoredPosition", p).Ease(EaseType.EaseInOutQuad).OnComplete((TweenEvent p_callbackData) =>
        {
            p.y = min;
            HOTween.To(rectTransform, 1, new TweenParms().Prop("anchoredPosition", p).Ease(EaseType.EaseInOutQuad).OnComplete((TweenEvent p_callbackData1) =>
            {
                AniFinish();
            }));
        }));

    }
    void AniFinish()
    {
        Ani();
    }

}
