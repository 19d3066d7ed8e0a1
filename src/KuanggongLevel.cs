/*
 * Groups the miner slots. Any slot click is passed on as KuanggongLevelUp. SetLevel sets every
 * slot to Own, Show or Hide from a level. Show places the group under a given parent and pops it
 * in with a scale tween. Parse sends prices to the first five slots, and the font sizes they
 * report back let the group settle on the smallest one.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class KuanggongLevel : MonoBehaviour {
    public Kuanggong[] kuanggongs;

    private float width;
    private int size;

    public event Action KuanggongLevelUp;

    void Awake()
    {
        foreach (Kuanggong kuanggong in kuanggongs) {
            kuanggong.OnKuanggongClick += HandleOnKuanggongClick;
        }
        // This is a scale factor against a root 640 units wide: a root 960 wide gives 1.5, and the
        // pop-in tween grows to that scale.
        width = (transform.root as RectTransform).sizeDelta.x / 640f;
    }

    void HandleOnKuanggongClick()
    {
        if (KuanggongLevelUp != null) {
            KuanggongLevelUp();
        }
    }

    /// <summary>
    /// 设置第level个矿机为show
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        // Nothing happens while the object is inactive, which is why Show activates the object
        // before it calls SetLevel.
        if (!gameObject.activeInHierarchy) return;
        for (int a = 0; a < kuanggongs.Length; a++) {
             // Level 2 makes slots 0 and 1 Own, slot 2 Show and the rest Hide. A level equal to
             // the slot count or more leaves every slot Own.
             if (a < level) {
                kuanggongs[a].SetState(KuanggongState.Own);
            } else if (a == level)
             {
                 kuanggongs[a].SetState(KuanggongState.Show);
            }
            else if (a > level)
             {
                 kuanggongs[a].SetState(KuanggongState.Hide);
             }
        }
    }
    /// <summary>
    /// 用于显示某个岛屿的矿机显示物体类
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="level">矿机的原始数据level</param>
    public void Show(Transform parent, int level)
    {
        // If the group is already visible the call is ignored, level included.
        if (gameObject.activeInHierarchy) {
            return;
        }
        transform.SetParent(parent);
        Vector2 position = (transform as RectTransform).anchoredPosition;
        position.x = 0;
        (transform as RectTransform).anchoredPosition = position;
        gameObject.SetActive(true);
        // The scale starts at zero and eases out with an overshoot to the width factor over 0.3 s.
        transform.localScale = Vector3.zero;
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * width).Ease(EaseType.EaseOutBack));

        SetLevel(level);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 赋值并更新界面
    /// </summary>
    /// <param name="cost">花费</param>
    /// <param name="rate">速度</param>
    /// <param name="isForceFree">是否免费</param>
    public void Parse(int[] cost, float rate, bool isForceFree = false)
    {
        // −1 means no size has been recorded yet, so the first size reported after Parse is always
        // accepted.
        size = -1;
        for (int a = 0; a < 5; a++) {
            // Only the first five slots are parsed, so cost needs at least five entries, and only
            // slot 0 can be made free.
            kuanggongs[a].Parse(cost[a], rate, isForceFree && a == 0);
        }
    }

    public void OnFontSizeChange(int size)
    {
        // Only a smaller size gets broadcast. If three slots report 14, 12 and 13, every slot ends
        // at 12.
        if (this.size != -1 && size >= this.size) {
            return;
        }
        this.size = size;
        BroadcastMessage("ChangeSize", size);
    }
}
