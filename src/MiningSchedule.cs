/*
 * Shows a gold progress bar and its money text, and moves and scales a 3D purse between two
 * heights as gold fills up. UIMap sends values in through SetCurGold. OnEnable places the purse
 * again from UIMap's stored gold, and OnClaim tweens everything back to empty over two seconds.
 * While that tween runs, isClaiming makes SetCurGold ignore incoming values, and the tween's
 * completion callback clears the flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MiningSchedule : MonoBehaviour {

    public Text txtAccumulate;
    /// <summary>
    /// endPosition is the purse's local position captured at Start (the full-gold spot);
    /// startPosition is the same point with y set to zero (the empty spot).
    /// </summary>
    private Vector3 endPosition;
    private Vector3 startPosition;
    private Transform purse;
    private UIMap uiMap;
    /// <summary>
    /// Set by OnClaim and cleared when the curGold tween completes or when the object is enabled
    /// again.
    /// </summary>
    private bool isClaiming = false;

    #region ATTRIBUTES
    private Transform _coinBoard;
    /// <summary>
    /// Resolved on first access and then cached: the second child of UIMap's jinBi_JianShe object,
    /// kept just above the purse.
    /// </summary>
    private Transform coinBoard
    {
        get
        {
            if (_coinBoard == null)
            {
                _coinBoard = transform.root.GetComponent<UIMap>().jinBi_JianShe.transform.GetChild(1);
            }
            return _coinBoard;
        }
    }

    private Image _schedule;
    private Image schedule 
    {
        get
        {
            if (_schedule == null)
            {
                _schedule = GetComponent<Image>();
            }
            return _schedule;
        }
    }

    /// <summary>
    /// Public so that OnClaim's HOTween call can animate it by property name.
    /// </summary>
    public float fillAmount
    {
        get
        {
            return schedule.fillAmount;
        }
        set
        {
            schedule.fillAmount = value;
        }
    }

    /// <summary>
    /// The getter reads the value back from the displayed text. It strips "$", splits on commas and
    /// dots, and weights each group by a power of 100 counted from the right, so "$12.05" gives 5 +
    /// 12×100 = 1205. The setter writes through the localized template, so the getter depends on
    /// that format.
    /// </summary>
    public int accumulate
    {
        get
        {
            string m_Value = txtAccumulate.text;
            m_Value = m_Value.Replace("$", string.Empty);
            string[] m_Strs = m_Value.Split(',', '.');
            int m_Result = 0;
            for (int i = m_Strs.Length - 1; i >= 0; i--)
            {
                m_Result +=  Convert.ToInt32(m_Strs[i]) * (int) Mathf.Pow(100, m_Strs.Length - i - 1);
            }
            return m_Result;
        }
        
        set
        {
            txtAccumulate.text = string.Format(Language.GetText("Map.MoneyForm"), Utils.FormatNum(value));
        }
    }
    #endregion
    
    void Start()
    {
        // The purse is child 0 of UIMap's purse_Mod instance.
        uiMap = transform.root.GetComponent<UIMap>();
        purse = uiMap.purse_Mod.transform.GetChild(0).transform;
        endPosition = purse.localPosition;
        startPosition = endPosition;
        startPosition.y = 0;
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, so InitPositions waits until Start has
        // filled uiMap and purse.
        StartCoroutine(InitPositions());
        isClaiming = false;
    }

    IEnumerator InitPositions()
    {
        while (uiMap == null)
        {
            yield return 0;
        }
        while (purse == null)
        {
            yield return 0;
        }
        // The ratio is curGold/maxGold, or 0 when maxGold is 0. For example, 250/1000 puts the
        // purse a quarter of the way up, scales it to 0.85 and sets the fill to 0.25.
        float cur = uiMap.maxGold == 0 ? 0 : uiMap.curGold / uiMap.maxGold;
        purse.localPosition = Vector3.Lerp(startPosition, endPosition, cur);
        purse.localScale = Mathf.Lerp(0.8f, 1, cur) * Vector3.one;
        fillAmount = uiMap.maxGold > 0 ? cur : 0;
        yield break;
    }

    public void SetCurGold(int cur, int max)
    {
        if (isClaiming)
        {
            return;
        }
        accumulate = cur;
        // A max of zero or less falls back to 500000.
        max = max <= 0 ? 500000 : max;
        float k = (float)cur / max;
        // The bar is piecewise. The first 100 gold fills 0 to 0.06, so 50 gives 0.03. Above 100
        // the bar maps onto 0.06..1, so with max 1000 and cur 550 it is 0.06+0.94×0.5=0.53. The
        // purse uses the plain ratio k.
        if (cur <= 100)
        {
            fillAmount = Mathf.Lerp(0, 0.06f, cur / 100f);
        }
        else
        {
            fillAmount = Mathf.Lerp(0.06f, 1, (cur - 100f) / (max - 100f));
        }
        if (purse == null)
        {
            return;
        }
        if (!purse.gameObject.activeInHierarchy)
        {
            purse.gameObject.SetActive(true);
        }
        purse.localPosition = Vector3.Lerp(startPosition, endPosition, k);
        // Keeps the coin board 0.02 units above the purse on every update; the first time the
        // board is shown, its animator is enabled.
        coinBoard.position = purse.position + Vector3.up * 0.02f ;
        purse.localScale = Mathf.Lerp(0.8f, 1, k) * Vector3.one;
        if (!coinBoard.gameObject.activeInHierarchy)
        {
            coinBoard.gameObject.SetActive(true);
            coinBoard.GetComponent<Animator>().enabled = true;
        }
    }

    public void OnClaim()
    {
        isClaiming = true;
        // Five linear two-second tweens run in parallel. Only the one on UIMap.curGold has a
        // completion callback, which clears the flag and re-anchors the coin board at the purse's
        // final spot.
        Holoville.HOTween.HOTween.To(purse, 2, new Holoville.HOTween.TweenParms()
            .Prop("localPosition", startPosition).Ease(Holoville.HOTween.EaseType.Linear));
        Holoville.HOTween.HOTween.To(purse, 2, new Holoville.HOTween.TweenParms()
            .Prop("localScale", Vector3.one * 0.8f).Ease(Holoville.HOTween.EaseType.Linear));
        Holoville.HOTween.HOTween.To(this, 2, new Holoville.HOTween.TweenParms()
           .Prop("fillAmount", 0).Ease(Holoville.HOTween.EaseType.Linear));
        Holoville.HOTween.HOTween.To(this, 2, new Holoville.HOTween.TweenParms()
            .Prop("accumulate", 0).Ease(Holoville.HOTween.EaseType.Linear));
        Holoville.HOTween.HOTween.To(uiMap, 2, new Holoville.HOTween.TweenParms()
            .Prop("curGold", 0).Ease(Holoville.HOTween.EaseType.Linear).OnComplete(delegate (Holoville.HOTween.TweenEvent p_function)
            {
                isClaiming = false;
                coinBoard.position = purse.position + Vector3.up * 0.02f;
            }));
    }
}
