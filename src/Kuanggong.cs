/*
 * A single miner slot whose look depends on one of three states. SetState first hides every child
 * in comps and then turns on a fixed subset for Hide, Show or Own. Parse writes the price and
 * daily-income texts and shrinks the font until it fits. It then re-applies the current state, so
 * the price colour matches what the player can afford. Clicks are passed on through
 * OnKuanggongClick only while the slot is in the Show state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Kuanggong : MonoBehaviour {
    KuanggongState state;

    public KuanggongState State
    {
        get
        {
            return state;
        }
    }

    public void SetState(KuanggongState state)
    {
        this.state = state;
        switch (state) {
            case (KuanggongState.Hide):
                ShowComps(1, 2);
                break;
            case (KuanggongState.Show):
                ShowComps(0, 2, 4);
                // ShowComps calls HideAll, which turns the root Image off, so Show is the only
                // state that turns it back on.
                GetComponent<Image>().enabled = true;
                break;
            case (KuanggongState.Own):
                ShowComps(0, 3);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 该类为矿机显示类，为了显示子物体的
    /// </summary>
    /// <param name="index">矿机显示类的组件</param>
    void ShowComps(params int[] index)
    {
        HideAll();
        for (int i = 0; i < index.Length; i++) {
            comps[index[i]].SetActive(true);

            if (index[i] == 2) {
                // The highlight colour is used only when the player's money covers the stored cost
                // and the state is Show. Hide also shows comps[2], but it always gets the dull
                // colour.
                bool ableUpgrade = Global.userData.money >= cost && State == KuanggongState.Show;
                comps[2].GetComponent<Text>().color =
                    ableUpgrade
                        ? new Color32(255, 192, 5, 255)
                        : new Color32(142, 101, 61, 255);
            }
        }
    }

    /// <summary>
    /// 隐藏矿机子物体类所有组件
    /// </summary>
    void HideAll()
    {
        GetComponent<Image>().enabled = false;
        for (int i = 0; i < comps.Length; i++) {
            comps[i].SetActive(false);
        }
    }
   
    public GameObject[] comps;

    int cost;

    /// <summary>
    /// kuanggong的赋值显示事件
    /// </summary>
    /// <param name="cost">花费</param>
    /// <param name="rate">速率等于cost/rate</param>
    /// <param name="isForceFree">是否免费</param>
    public void Parse(int cost, float rate, bool isForceFree = false)
    {
        Text text = comps[2].GetComponent<Text>();

        text.text = isForceFree ? Language.GetText("Map.Free") : string.Format(Language.GetText("Map.MoneyForm"), Utils.FormatNum(cost));
        CalculateSize(text);
        this.cost = cost;
        text = comps[2].transform.GetChild(0).GetComponent<Text>();
        // Daily income is cost divided by rate, rounded to the nearest whole number: cost 500 and
        // rate 20 give 25. The full cost is used here even when the slot is free.
        text.text = string.Format(Language.GetText("Map.DailyMoneyForm"), Utils.FormatNum(Mathf.RoundToInt(cost / rate)));
        if (isForceFree)
        {
            // The stored cost is set to zero only after the texts are written, so any balance of
            // zero or more passes the affordability check.
            this.cost = 0;
        }
        // Re-applying the current state refreshes the price colour for the new cost.
        SetState(state);
    }

    /// <summary>
    /// 计算文字大小，使其宽度自适应
    /// </summary>
    /// <param name="txt"></param>
    void CalculateSize(Text txt)
    {
        float width = txt.rectTransform.sizeDelta.x;
        // Sizes are tried from 16 down to 1, and the first whose preferred width fits the rect is
        // kept; if none fits, the size ends at 1.
        for (int a = 16; a > 0;a--) {
            txt.fontSize = a;
            if (txt.preferredWidth <= width) {
                break;
            }
        }
        // The chosen size is sent to ancestors, such as KuanggongLevel.OnFontSizeChange, which can
        // then set the same size on every slot.
        SendMessageUpwards("OnFontSizeChange", txt.fontSize);
    }

    public void ChangeSize(int size)
    {
        var txt = comps[2].GetComponent<Text>();
        txt.fontSize = size;
        txt.transform.GetChild(0).GetComponent<Text>().fontSize = size;
    }


    public event Action OnKuanggongClick;

    public void OnPointerClick()
    {
        if (State == KuanggongState.Show && OnKuanggongClick != null) {
            OnKuanggongClick();
        }
    }
}
