/*
 * Horizontal island carousel that snaps to one island at a time. InitSize turns the item count
 * into one normalized scroll position per island. On pointer up, CalculateNearest predicts where
 * the fling would stop, picks the nearest island and tweens there; OnMove and UpdateView then
 * update xmj, kgl, the hook and the check buttons for that island. index holds the 0-based snapped
 * island; showID sets it directly, and checkIndex exposes it plus one through a static instance. A
 * looping snore sound plays after snapping to an owned island while gold is full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Set in Awake; checkIndex and SetFriendData go through it, so they need an awoken instance.
    /// </summary>
    static MapScroll mapScroll;

    public MapPanel mapPanel;
    public Transform content;
    public Xiaomujia xmj;
    public KuanggongLevel kgl;
    public GameObject hook;
    public GameObject here;
    public MapCheckSelfBtn checkSelfBtn;
    public MapCheckFriend checkFriend;

    UIMap uiMap;
    Tweener tweener;

    //ScrollRect
    ScrollRect scrollRect;
    /// <summary>
    /// Number of islands, set by InitSize.
    /// </summary>
    int count;
    /// <summary>
    /// width for every step
    /// </summary>
    float width;
    /// <summary>
    /// positions[i] is island i's horizontalNormalizedPosition, i / (count - 1); e.g. 5 islands
    /// give 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    float[] positions;
    /// <summary>
    /// 0-based snapped island; OnDisable sets it to -1.
    /// </summary>
    int index;
    //velocity of scroll rect
    //when (velocity / decelaration) = speed, the next island is reached
    //const means (velocity / speed)
    float a = 2500f;

    /// <summary>
    /// Takes a 1-based island id and jumps the scroll with no tween. DisposeChecks runs before
    /// index is stored, so it compares against the previous island and a change shows the friend
    /// panel rather than packing it up. The here marker moves a frame later.
    /// </summary>
    public int showID
    {
        set
        {
            scrollRect.horizontalNormalizedPosition = positions[value - 1];
            DisposeChecks(value - 1);
            index = value - 1;
            UpdateView();
            StartCoroutine(PushHere());
        }
    }

    public static int checkIndex
    {
        get
        {
            return mapScroll.index + 1;
        }
    }

    /// <summary>
    /// Builds a map from island id, parsed from each key, to that island's friend JSON; a JSON
    /// array leaves the map empty. Convert.ToInt32 throws on a key that is not numeric.
    /// </summary>
    public static void SetFriendData(JsonData json)
    {
        mapScroll.friends = new Dictionary<int, JsonData>();
        if (json.IsArray) { return; }
        foreach (string key in json.Keys)
        {
            mapScroll.friends.Add(Convert.ToInt32(key), json[key]);
        }
    }

    /// <summary>
    /// Waits one frame before parenting the marker under the island's content child, then centres
    /// it.
    /// </summary>
    IEnumerator PushHere()
    {
        yield return 0;
        here.transform.SetParent(content.GetChild(index), false);
        here.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.here.SetActive(true);
    }

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        uiMap = transform.root.GetComponent<UIMap>();

        xmj.OnBtnAddClick += Xmj_OnBtnAddClick;
        kgl.KuanggongLevelUp += Kgl_KuanggongLevelUp;
        // MoneyChanged refreshes kgl's level for the current island.
        EventCenter.AddListener<object>("MoneyChanged", UpdateKGL);

        mapScroll = this;
    }

    private void MapPanel_FullOfGold(bool obj)
    {
        if (!obj)
        {
            AudioPlayer.Stop(snoreID);
        }
    }

    /// <summary>
    /// Skips when data isn't loaded, index is past the data, or the map isn't shown.
    /// </summary>
    void UpdateKGL(object obj)
    {
        if (uiMap.datas == null || index >= uiMap.datas.Length || UIMap.isShow == false) { return; }

        kgl.SetLevel(uiMap.datas[index].level);
    }

    /// <summary>
    /// For the first island at level 0, the upgrade to island 1 starts directly with no cost check.
    /// Otherwise nothing happens until uiMap.hasFirst. Then the cost upDatas[index, level] is
    /// compared with the player's money, and a shortfall opens the quick payment prompt instead;
    /// e.g. cost 500 against money 300 leaves lackMoney 200, so the prompt opens.
    /// </summary>
    private void Kgl_KuanggongLevelUp()
    {
        if (index == 0 && uiMap.datas[index].level == 0)
        {
            StartCoroutine(uiMap.LevelUp(1));
            return;
        }

        if (!uiMap.hasFirst)
        {
            return;
        }

        long lackMoney = uiMap.configData.upDatas[index, uiMap.datas[index].level] - Global.userData.money;
        if (lackMoney > 0)
        {
            UIQuickPayment.MapMoneyNotEnough(uiMap.configData.upDatas[index, uiMap.datas[index].level], QuickPayCallBack);
        }
        else
        {
            StartCoroutine(uiMap.LevelUp(index + 1));
        }
    }

    /// <summary>
    /// Runs as the quick payment callback and sets Global.isPopup to true.
    /// </summary>
    void QuickPayCallBack()
    {
        Global.isPopup = true;
    }

    /// <summary>
    /// Copies the five upgrade costs from row index of upDatas, swaps xmj for kgl on the island,
    /// and locks horizontal scrolling until the next pointer down turns it back on.
    /// </summary>
    private void Xmj_OnBtnAddClick()
    {
        int[] upData = new int[5];
        for (int i = 0; i < 5; i++)
        {
            upData[i] = uiMap.configData.upDatas[index, i];
        }
        xmj.Hide();
        kgl.Show(content.GetChild(index), uiMap.datas[index].level);
        kgl.Parse(upData, uiMap.GetRate(index + 1), index == 0);
        GetComponent<ScrollRect>().horizontal = false;

        uiMap.GuideBuy();
    }

    /// <summary>
    /// Until uiMap.hasFirst is true, dragging stays off.
    /// </summary>
    void OnEnable()
    {
        mapPanel.FullOfGold += HandleFullOfGold;
        mapPanel.FullOfGold += MapPanel_FullOfGold;
        if (uiMap.hasFirst == false)
        {
            scrollRect.horizontal = false;
        }
    }

    /// <summary>
    /// On a claim, which sends false, PlayParticle(true) runs when the current island is owned,
    /// meaning its level is above 0.
    /// </summary>
    private void HandleFullOfGold(bool obj)
    {
        if (obj == false && uiMap.datas != null && uiMap.datas.Length > this.index)
        {
            if (uiMap.datas[index].level > 0)
            {
                uiMap.PlayParticle(true);
            }
        }
    }

    /// <summary>
    /// Marks no island snapped and stops the snore sound.
    /// </summary>
    void OnDisable()
    {
        index = -1;
        AudioPlayer.Stop(snoreID);
    }

    public void InitSize(int itemCount)
    {
        this.count = itemCount;
        this.positions = new float[count];

        var scaledItemWidth = 640f * mapPanel.zoom;
        this.width = (count - 1) * scaledItemWidth;
        for (int i = 0; i < count; i++)
        {
            this.positions[i] = i * scaledItemWidth / width;
        }
    }

    /// <summary>
    /// Tutorial scroll: hides the main UI and turns off input, tweens to the first island over 3
    /// seconds, then sets index 0, opens the buy guide and turns input back on.
    /// </summary>
    public void GuideMove()
    {
        EventCenter.Invoke<object>("UIMainToggle", Utils.Hash("show", false));
        uiMap.GetComponent<GraphicRaycaster>().enabled = false;
        uiMap.ui.GetChild(0).gameObject.SetActive(false);
        uiMap.ui.GetChild(1).gameObject.SetActive(false);
        tweener = HOTween.To(scrollRect, 3f, new TweenParms()
                            .Prop("horizontalNormalizedPosition", 0)
                            .Delay(0.1f)
                            .Ease(EaseType.Linear)
                            .Delay(0.7f)
                            .OnComplete(p_callbackData =>
                                        {
                                            index = 0;
                                            uiMap.GuideOpenBuy();
                                            uiMap.GetComponent<GraphicRaycaster>().enabled = true;
                                            UpdateView();
                                        })
        );
    }

    /// <summary>
    /// Ignored during a guide. A running snap tween is killed, and index moves to whichever island
    /// is now closest to the scroll position, compared against the current index as the loop
    /// advances.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (UIMap.isGuiding == true)
        {
            return;
        }

        if (tweener != null)
        {
            HOTween.Kill(tweener);
            //in case user release finger before scrollRect stop
            for (int i = 1; i < count; i++)
            {
                float cur = Mathf.Abs(scrollRect.horizontalNormalizedPosition - positions[i]);
                float pre = Mathf.Abs(scrollRect.horizontalNormalizedPosition - positions[index]);
                if (cur < pre)
                {
                    index = i;
                }
            }
        }

        scrollRect.horizontal = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (UIMap.isGuiding == true)
        {
            return;
        }

        // Snaps first so index is updated. The snore sound is then stopped and replayed only for
        // an owned island with full gold; snoreID keeps the looping sound's id for later Stop
        // calls.
        int nearestIndex = CalculateNearest(eventData.delta.x);
        OnMove(nearestIndex);
        AudioPlayer.Stop(snoreID);
        if (uiMap == null || uiMap.datas == null)
        {
            Debug.LogError(string.Format("uiMap is Null? {0}  uiMap.datas is Null? {1}", uiMap == null,
                                        uiMap == null || uiMap.datas == null));
            return;
        }
        if (uiMap.curGold >= uiMap.maxGold && uiMap.datas.Length > index && uiMap.datas[index].level > 0)
        {
            AudioParms ap = new AudioParms("Snore.mp3");
            ap.loop = true;
            snoreID = AudioPlayer.Play(ap);
        }
    }

    /// <summary>
    /// Predicts where the fling stops: dist = v² / (2a) canvas units, divided by width to get a
    /// normalized offset, applied against the velocity's sign. E.g. velocity -1000 gives dist 200;
    /// with width 2560 the predicted position is 0.078 higher.
    /// </summary>
    int CalculateNearest(float deltaX)
    {
        float dist = 0.5f * scrollRect.velocity.x * scrollRect.velocity.x / a;
        float curPos = scrollRect.horizontalNormalizedPosition - dist / width * Mathf.Sign(scrollRect.velocity.x);

        int nearestIndex = 0;
        for (int i = 1; i < count; i++)
        {
            if (Mathf.Abs(curPos - positions[nearestIndex]) > Mathf.Abs(curPos - positions[i]))
            {
                nearestIndex = i;
            }
        }

        // A last-frame drag of at least 4 units that would land on the same island steps one
        // island against the drag direction, clamped to the ends; dragging left, a negative delta,
        // moves to the next island.
        if (Mathf.Abs(deltaX) >= 4f && nearestIndex == this.index)
        {
            nearestIndex = Mathf.Clamp(nearestIndex - (int)Mathf.Sign(deltaX), 0, positions.Length-1);
        }

        curPos = positions[nearestIndex];
        dist = width * Mathf.Abs(curPos - scrollRect.horizontalNormalizedPosition);

        // Twice the distance over the speed is the time to cover dist while slowing uniformly to
        // rest. Zero velocity with zero distance gives NaN and falls back to 0.5; with a nonzero
        // distance it gives infinity and clamps to 1.
        float time = 2f * dist / Mathf.Abs(scrollRect.velocity.x);//v0 = sqrt(v(t)^2-2*a*s)
        if (float.IsNaN(time)) { time = 0.5f; }
        time = Mathf.Clamp(time, 0.5f, 1.0f);
        tweener = HOTween.To(scrollRect, time, new TweenParms()
                            .Prop("horizontalNormalizedPosition", curPos)
                            .Ease(EaseType.EaseOutBack)
        );

        return nearestIndex;
    }

    /// <summary>
    /// With digging off, the view is hidden and only index updates. Otherwise particles play for an
    /// owned island and stop for others, then index and the view update. DisposeChecks runs before
    /// index changes so it can tell whether the snap stayed on the same island.
    /// </summary>
    void OnMove(int nearestIndex)
    {
        DisposeChecks(nearestIndex);
        if (!uiMap.canDig)
        {
            HideAllDetails();
            index = nearestIndex;
            return;
        }

        if (nearestIndex < uiMap.datas.Length && uiMap.datas[nearestIndex].level > 0)
        {
            uiMap.PlayParticle(false);
        }
        else
        {
            uiMap.StopParticle();
        }

        if (index != nearestIndex)
        {
            this.index = nearestIndex;
        }

        UpdateView();
    }

    /// <summary>
    /// With data missing, index past the data, or the map not yet open, xmj, kgl and the hook are
    /// all hidden. Level 5 or more shows only the hook. Below 5, xmj is shown on the island with
    /// its level.
    /// </summary>
    void UpdateView()
    {
        if (!uiMap.canDig)
        {
            HideAllDetails();
            return;
        }

        if (uiMap.datas == null || index >= uiMap.datas.Length || uiMap.configData == null
            || uiMap.configData.open > Global.islandData.islandId)
        {
            xmj.Hide();
            kgl.Hide();
            hook.SetActive(false);
        }
        else if (uiMap.datas[index].level >= 5)
        {
            xmj.Hide();
            kgl.Hide();
            ShowHook();
        }
        else
        {
            xmj.Show(content.GetChild(index));
            xmj.SetLevel(index, uiMap.datas[index].level);
            kgl.Hide();
            hook.SetActive(false);
        }
    }

    /// <summary>
    /// targetIndex is 0-based, and the self button shows on islands below the current one; e.g.
    /// islandId 3 shows it on indices 0 and 1. Staying on the same island packs friend heads up,
    /// moving to an island with friend data shows them, and anything else closes the panel.
    /// </summary>
    void DisposeChecks(int targetIndex)
    {
        // check self btn
        if (Global.islandData.islandId > targetIndex + 1)
        {
            checkSelfBtn.Show(content.GetChild(targetIndex));
        }
        else
        {
            checkSelfBtn.Hide();
        }

        // check friends
        if (targetIndex == index)
        {
            StartCoroutine(checkFriend.PackUp());
        }
        else if (friends != null && friends.ContainsKey(targetIndex + 1))
        {
            checkFriend.Show(content.GetChild(targetIndex), friends[targetIndex + 1]);
        }
        else
        {
            checkFriend.Close();
        }
    }

    void ShowHook()
    {
        hook.SetActive(true);
        // SetParent keeps the world position here, so x is zeroed afterwards to centre the hook
        // over the island.
        hook.transform.SetParent(content.GetChild(index));
        Vector2 pos = (hook.transform as RectTransform).anchoredPosition;
        pos.x = 0f;
        (hook.transform as RectTransform).anchoredPosition = pos;
    }

    void HideAllDetails()
    {
        ResetParent(false);
        xmj.gameObject.SetActive(false);
        kgl.gameObject.SetActive(false);
        hook.SetActive(false);
    }

    /// <summary>
    /// Moves xmj, kgl and the hook back under the scroll view, keeping their world positions, so
    /// they are no longer children of island items. HideAllDetails passes false, which leaves the
    /// here marker in place.
    /// </summary>
    public void ResetParent(bool isResetHere = true)
    {
        xmj.transform.SetParent(transform, true);
        kgl.transform.SetParent(transform, true);
        hook.transform.SetParent(transform, true);
        if (isResetHere)
        {
            this.here.transform.SetParent(this.transform, true);
        }
    }

    public int snoreID;
    /// <summary>
    /// Keyed by 1-based island id; null until SetFriendData runs.
    /// </summary>
    Dictionary<int, JsonData> friends;
}
