/*
 * Runs the main HUD. Initialize loads and instantiates its prefab, and Start caches the shield
 * sprites, registers EventCenter handlers and starts the discount watcher. The handlers slide the
 * left and right panels in or out, push money, stars and shield flags to child components through
 * updateData broadcasts, and animate shields being gained or broken. The gain and break animations
 * also change Global.islandData.shield, and the shield icons are then refreshed from that count.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIMain : MonoBehaviour
{
    public GameObject Discount;

    private RectTransform right { get { if (_right == null) { _right = transform.FindChild("Right").GetComponent<RectTransform>(); } return _right; } } private RectTransform _right;
    private RectTransform left { get { if (_left == null) { _left = transform.FindChild("Left").GetComponent<RectTransform>(); } return _left; } } private RectTransform _left;
    /// <summary>
    /// The sprites are static, so they hold whatever the most recent instance loaded in Start.
    /// </summary>
    public static Sprite[] shields;//护盾状态

    public static IEnumerator Initialize()
    {
        var request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Main");
        // The coroutine waits until the asynchronous load has finished before it instantiates the
        // prefab.
        yield return request;
        GameObject main = Instantiate(request.asset as GameObject);
        main.name = "UI_Main";
        main.transform.SetAsFirstSibling();
    }

    void Start()
    {
        ObjectCache cache = gameObject.GetComponent<ObjectCache>();
        shields = new Sprite[3];
        shields[0] = cache.getSprite("dun");
        shields[1] = cache.getSprite("dundisable1");

        RectTransform rectTransform = left.Find("Money") as RectTransform;
        // The Money node under the left panel is registered as the newbie-guide mask target, with
        // a scale of 1.2 by 4.
        NewbieGuide.SetMaskTarget("Money", rectTransform, new Vector2(1.2f, 4));
        EventCenter.AddListener("UIMainToggle", UIMainToggle);  //显示隐藏主界面信息事件
        EventCenter.AddListener("MainPeoperty", initData);
        EventCenter.AddListener("ShieldFly", ShieldFly);//船只显示时护盾移动到相应位置
        EventCenter.AddListener("ShieldAttacked", ShieldAttacked);//护盾被攻击
        EventCenter.AddListener("GameStart", initData);
        EventCenter.AddListener("CameraStatus", OnCameraChanged);
        EventCenter.AddListener("MainBuyActive", OnBuyActive);
        StartCoroutine(disShow());
    }

    private void OnCameraChanged(object args)
    {
        // The argument arrives boxed as an int and is cast to the enum.
        CameraStatus status = (CameraStatus) (int)args;
        // Attack and steal hide both the menu buttons and this HUD, and Play shows them again. Any
        // other status changes nothing.
        switch (status) {
            case CameraStatus.ToAttack:
            case CameraStatus.ToSteal:
                EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash("show", false));
                EventCenter.Invoke("UIMainToggle", Utils.Hash("show", false));
                break;
            case CameraStatus.Play:
                EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));
                EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash("show", true));
                break;
        }
    }

    private void OnBuyActive(object args)
    {
        bool value = (bool) args;
        left.FindChild("BuyArea").gameObject.SetActive(value);
    }

    //数据初始化
    public void initData(object o = null)
    {
        Hashtable table = new Hashtable();
        table["money"] = Utils.FormatNum(Global.userData.money);
        table["level"] = Global.userData.stars;
        int shield = Global.islandData.shield;
        // There is one flag per shield icon: shield 2 makes the first two true and the third
        // false.
        table["dun1_display"] = (shield > 0);
        table["dun2_display"] = (shield > 1);
        table["dun3_display"] = (shield > 2);
        // The same table goes to every updateData method on this object and its children.
        gameObject.BroadcastMessage("updateData", table);
    }

    public void clickDelegate(Hashtable ht)
    {
        // Only tables tagged mainUIEvt that carry a targetName are handled. An empty param falls
        // back to the target name, so either one can carry "Buy".
        if (ht.ContainsKey("type") && ht.ContainsKey("targetName") && (string)ht["type"] == "mainUIEvt")
        {
            string evt = (string)ht["param"];
            if (evt.Length == 0) evt = (string)ht["targetName"];
            switch (evt)
            {
                case "Buy":
                    UIShop.ShowSpinTab();
                    break;
            }
        }
    }

    //主界面控制事件
    private void UIMainToggle(object o = null)
    {
        Hashtable args = (Hashtable)o;
        Vector2 position = right.anchoredPosition;
        bool isShow = false;
        // A missing args table or a missing show key means hide, and a missing delay means 0.
        float delay = (args != null) && args.ContainsKey("delay") ? (float)args["delay"] : 0;

        if ((args != null) && args.ContainsKey("show"))
        {
            isShow = (bool)args["show"];
        }

        // Global.topRightVisible stores the last requested state, so a repeated request returns
        // before any tween starts.
        if (Global.topRightVisible == isShow)
        {
            return;//如果需要执行动作的状态一样即返回
        }
        Global.topRightVisible = isShow;

        // Panels are activated before they slide in, and deactivated only in the completion
        // callbacks after they slide out.
        if (isShow)
        {
            right.gameObject.SetActive(true);
            left.gameObject.SetActive(true);
        }
        // When shown, the right panel ends its width plus 15 left of its anchor; when hidden it
        // ends 20 to the right. A width of 200 gives x −215 or 20.
        position.x = isShow ? -right.sizeDelta.x - 15 : 20;
        // Killing a running tween lets a new toggle start from wherever the previous one stopped.
        HOTween.Kill(right); //如果已经执行则按照正常执行

        // Clicks on the whole canvas stay blocked until the right panel's tween completes; that
        // callback also runs any callback passed in args.
        Global.canvas.blocksRaycasts = false;    //不投射射线，禁止被点击
        HOTween.To(right, Config.MainUITweenDuration, new TweenParms().Prop("anchoredPosition", position).Delay(delay).OnComplete(() => {
            Global.canvas.blocksRaycasts = true; //UI按钮投射射线允许被点击
            if ((args != null) && args.ContainsKey("callback"))//是否有回调
            {
                ((UnityEngine.Events.UnityAction)args["callback"])();
            }
            if (!isShow) right.gameObject.SetActive(false);
        }));

        // The left panel mirrors this: a width of 200 gives x 215 when shown and −215 when hidden.
        position.x = isShow ? left.sizeDelta.x + 15 : -left.sizeDelta.x - 15;
        HOTween.Kill(left);         //如果已经执行则按照正常执行
        HOTween.To(left, Config.MainUITweenDuration, new TweenParms().Prop("anchoredPosition", position).Delay(delay).OnComplete(() => { //按照上面进行操作
            if (!isShow) left.gameObject.SetActive(false);
        }));
    }

    //接收船飞到护盾事件
    void ShieldFly(object o)
    {
        Hashtable ht = (Hashtable)o;
        // This is the fallback world position when the event carries none; a given position is
        // moved 0.15 toward negative z.
        Vector3 position = new Vector3(-11.9f, 68.1f, 0);
        if (ht.ContainsKey("position"))
        {
            position = (Vector3)(ht["position"]);
            position.z -= 0.15f;
             
        }

        RectTransform shieldTransform = transform.FindChild("Right/Shield").GetComponent<RectTransform>();
        shieldTransform.position = position;
        shieldTransform.localScale = Vector3.one * 0.55f;
        shieldTransform.gameObject.SetActive(true);

        RectTransform def; //目前状态对应的屏蔽界面
        // The target is the next empty shield slot, capped at 3: shield 0 flies to Shield1, shield
        // 2 to Shield3, and shield 3 also to Shield3.
        def = transform.FindChild("Right/Shield" + Mathf.Min(Global.islandData.shield + 1, 3))
                .GetComponent<RectTransform>();
       
        Vector3 destPosition = def.position;
        HOTween.To(shieldTransform, 0.5f, new TweenParms().Prop("position", destPosition).Ease(EaseType.EaseInOutQuad).OnComplete((TweenEvent p_callbackData) => {
            string sound = string.Empty;
            Hashtable valueTable = new Hashtable();
            valueTable["Play"] = 1;
            shieldTransform.gameObject.SetActive(false);
            // With three shields the gain fails and the count is unchanged. WheelShildToWater is
            // raised with type ShieldFail and a point at screen depth 7.8.
            if (Global.islandData.shield == 3)//护盾到达最终值失败
            {
                sound = "ShiledGainFail.mp3";
                valueTable["type"] = "ShieldFail";
                destPosition = shieldTransform.position;
                destPosition.y -= 0.01f;
                Vector3 screenP = Camera.main.WorldToScreenPoint(destPosition);
                screenP.z = 7.8f;
                destPosition = Camera.main.ScreenToWorldPoint(screenP);
                valueTable["source"] = "Wheel";
                valueTable["position"] = destPosition;
                EventCenter.Invoke("WheelShildToWater", valueTable);
            }
            else
            {
                sound = "ShiledGainSucces.mp3";
                // Only this branch increases the count. initData then rebroadcasts the icon flags,
                // and GetShield and ShieldMountEffect are raised.
                Global.islandData.shield++; //更改数据状态
                initData();
                EventCenter.Invoke("GetShield", null);
                destPosition = shieldTransform.position;
                Vector3 screenP = Camera.main.WorldToScreenPoint(destPosition);
                screenP.z -= 0.1f;
                destPosition = Camera.main.ScreenToWorldPoint(screenP);
                valueTable["position"] = destPosition;
                EventCenter.Invoke("ShieldMountEffect", valueTable);
            }
            AudioPlayer.Play(sound);
        }));


        // This runs alongside the move tween and shrinks the flying shield within 0.3 s of the 0.5
        // s flight.
        HOTween.To(shieldTransform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.08f, 0.08f, 1)).Ease(EaseType.Linear));
    }

    void ShieldAttacked(object o)

    {
        StartCoroutine(ShieldBroken());
    }

    IEnumerator ShieldBroken()    //护盾被击碎
    {
        if (Global.islandData.shield > 0)
        {
            // The icon picked is the one matching the current count, so shield 2 breaks Shield2.
            // The count drops right away, before the animation, even if no icon is found.
            Transform shield = transform.FindChild("Right/Shield" + Global.islandData.shield);            
            Global.islandData.shield--;    
            if (shield != null)    
            {
                Animator anim = shield.GetComponent<Animator>();
                anim.enabled = true;
                anim.SetInteger("Status", 1);
                // The break animation plays for one second. Then the animator is stopped and the
                // scale and rotation are reset, so the icon can show again later.
                yield return new WaitForSeconds(1f);  //显示时间
                anim.SetInteger("Status", 0);
                anim.enabled = false;
                RectTransform rectT = shield.GetComponent<RectTransform>();
                rectT.localScale = Vector3.one;
                rectT.localEulerAngles = Vector3.zero;
                // RefreshShield enables only the icons up to the new count; a count of 1 leaves
                // only Shield1 visible.
                RefreshShield();
                Hashtable ht = new Hashtable();
                Vector3 destPosition = shield.GetComponent<RectTransform>().position;
                destPosition.y -= 0.01f;
                Vector3 screenP = Camera.main.WorldToScreenPoint(destPosition);
                // The screen depth used to turn the point back into world space is 7.8 in the Play
                // camera status and 3 in any other.
                screenP.z = (Global.camera.status == CameraStatus.Play) ? 7.8f : 3;
                destPosition = Camera.main.ScreenToWorldPoint(screenP);
                ht["source"] = "Attacked";
                ht["source"] = "attacked";
                ht["position"] = destPosition;
                EventCenter.Invoke("WheelShildToWater", ht);
            }
        }
    }

    void RefreshShield()
    {
        Image shield1 = transform.FindChild("Right/Shield1").GetComponent<Image>();
        Image shield2 = transform.FindChild("Right/Shield2").GetComponent<Image>();
        Image shield3 = transform.FindChild("Right/Shield3").GetComponent<Image>();
        shield1.enabled = Global.islandData.shield > 0;
        shield2.enabled = Global.islandData.shield > 1;
        shield3.enabled = Global.islandData.shield > 2;
    }

    IEnumerator disShow()
    {
        Discount.SetActive(false);
        while (true) {
            // This checks once per frame until the official payment data has arrived and
            // userData.guide is 0.
            if (PaymentData.IsDataBack("official") && Global.userData.guide == 0) {
                break;
            }
            yield return 0;
        }
        float dis = PaymentData.GetMaxShopDiscount();
        // A maximum discount of exactly 1 shows no badge. Otherwise the value minus one is shown
        // as a percentage, so 1.5 becomes "50%".
        if (dis != 1) {
            Text text = transform.FindChild("Left/Discount/text").GetComponent<Text>();
            text.text = string.Format("{0}%", (dis - 1) * 100f);
            Discount.SetActive(true);
        }
    }
}
