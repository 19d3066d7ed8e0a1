/*
 * Polls the mouse every frame, raycasts to this button and runs its own pointer state machine
 * (NotClicked, PointerDown, Click, BeginDrag, Drag, EndDragDrag), so a single press fires
 * _ButtonClick once. _ButtonClick animates the press and, when the static mStatus is 0 and no
 * effect is playing, sends "PlayWheel" upward to Wheel. Wheel writes the round's progress back
 * through the status property. buttonStatus tracks the pointer, while btnStauts tracks where the
 * press animation stands.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WheelButton : MonoBehaviour
{
    private enum ButtonStatus
    {
        CantClick=-1,
        Normal=1,
        NormalDowning=2,
        Bottom=3,
        NormalUp=4,
        SlightlyDown=5,//微按下(不能点击状态)
        SlightlyUp=6,
        SlightlyBottom=7,
        PointerDown=8,
        BeginDrag=9,
        Click=10,
        Drag=14,
        EndDragDrag=11,
        PointerUp=12,
        NotClicked=13,
    }

    /// <summary>
    /// Animation state: Normal, then NormalDowning and Bottom on a full press or SlightlyDown and
    /// SlightlyBottom on a blocked one, and Normal again once the release tween ends.
    /// </summary>
    private ButtonStatus btnStauts = ButtonStatus.CantClick;

    /// <summary>
    /// 0.06 s for the full travel to the bottom, 0.03 s for the short blocked press.
    /// </summary>
    private float normalAniTime = 0.06f;
    private float disabledAniTime = 0.03f;

    /// <summary>
    /// Top is the resting height, Middle the shallow blocked press, and Bottom the full press.
    /// </summary>
    private Vector3 _TopPosition = new Vector3(0f, 0.190f, -0.066f);
    private Vector3 _MiddlePosition = new Vector3(0f, 0.164f, -0.066f);
    private Vector3 _BottomPosition = new Vector3(0f, 0.044f, -0.066f);

    private Vector3 initialPosition;

    /// <summary>
    /// 0 is idle and the only value that allows a spin; ButtonEventHandler sets 1, and Wheel sets 2
    /// and 3.
    /// </summary>
    public static int mStatus = -1;//Wheel 开始如果没有开始 设置按钮status

    public static bool isEffectPlaying = false;

    private ButtonStatus buttonStatus;

    /// <summary>
    /// Frame of the first handled frame of a press; OnPointerDown fires right away only if the
    /// pointer is on the button in that same frame.
    /// </summary>
    private int downFrameCount=-1;

    private int enterFrameCount=-1;

    private Vector3 lastPosition;

    /// <summary>
    /// Stays true from the first _ButtonClick until ResetButtonStatus, so the pointer handlers fire
    /// it once per press.
    /// </summary>
    private bool buttonDownFired=false;

    private void Awake()
    {
        initialPosition = transform.localPosition;
        btnStauts = ButtonStatus.Normal;
        // Starts the pointer state at NotClicked with cleared counters.
        ResetButtonStatus();
        EventCenter.AddListener("Logout", OnLogout);
        EventCenter.AddListener("GameUpdated", ResetStaticVars);
        NewbieGuide.SetClickTarget("Wheel", transform, 1.5f, Vector3.up * 0.16f);
    }

    private void OnLogout(object o)
    {
        EventCenter.RemoveListener("Logout", OnLogout);
        EventCenter.RemoveListener("GameUpdated", ResetStaticVars);
        ResetStaticVars();
    }
    /// <summary>
    /// The statics outlive this object, so logout and GameUpdated put them back to idle.
    /// </summary>
    private void ResetStaticVars(object o = null)
    {
        mStatus = 0;        
        isEffectPlaying = false;
    }

    private void Update()
    {
        if(Input.GetMouseButton(0))
        {
            // Only odd frames are handled while held, so with entry at frame 101 the 3-frame click
            // check first passes at 105 and the 5-frame drag check at 107.
            if(Time.frameCount % 2 == 0)
            {
                return;
            }
            // Popups, a camera not in Play status or a disabled guide release any press in
            // progress.
            if(Global.isPopup || Global.camera.status != CameraStatus.Play || !NewbieGuide.wheelButtonEnabled)
            {
                if(buttonStatus != ButtonStatus.NotClicked)
                {
                    OnPointerUp();
                }
                return;
            }                        
            if(downFrameCount < 0)
            {
                downFrameCount = Time.frameCount;
            }

            #region RayCast Determin Hit
            bool isHit = false;
            Ray coll = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hit = Physics.RaycastAll(coll);

            for(int i = 0, count = hit.Length; i < count; i++)
            {
                // All hits are checked by instance ID, so colliders in front of the button do not
                // hide it.
                if(hit[i].transform.GetInstanceID() == transform.GetInstanceID())
                {
                    isHit = true;
                    break;
                }
            }
            #endregion            

            if(isHit)//按当前hit情况显示相应图形
            {
                if(enterFrameCount < 0)
                {
                    enterFrameCount = Time.frameCount;
                }

                if(buttonStatus == ButtonStatus.NotClicked)
                {                    
                    OnPointerDown();                    
                }
                else
                {
                    #region state machine
                    // Moving: PointerDown or Click turns into BeginDrag, which becomes Drag 5 or
                    // more frames after entry. Still: PointerDown becomes Click after 3 frames,
                    // drag states turn into EndDragDrag, and the next still frame clicks.
                    if(Input.mousePosition != lastPosition)
                    {                        
                        switch(buttonStatus)
                        {
                            case ButtonStatus.PointerDown:
                            case ButtonStatus.Click:                                
                                OnBeginDrag();
                                break;
                            case ButtonStatus.BeginDrag:
                                if(Time.frameCount-enterFrameCount>=5)
                                    OnDrag();
                                break;
                            case ButtonStatus.Drag:
                                break;
                        }
                    }
                    else
                    {                       
                        switch(buttonStatus)
                        {
                            case ButtonStatus.PointerDown:
                                if(Time.frameCount-enterFrameCount>=3)
                                    OnClick();
                                break;
                            case ButtonStatus.Click:
                                break;
                            case ButtonStatus.BeginDrag:
                            case ButtonStatus.Drag:                                                                
                                OnEndDrag();
                                break;
                            case ButtonStatus.EndDragDrag:                             
                                OnClick();                                
                                break;
                        }
                    }
                    #endregion
                }
                // Updated only while over the button, so the movement test compares frames spent
                // on it.
                lastPosition = Input.mousePosition;
            }
            else
            {
                if(buttonStatus != ButtonStatus.NotClicked)
                {
                    OnPointerUp();
                }
            }
        }
        else
        {
            // Once released, the pointer-up runs only on frames divisible by 5, so it can lag by
            // up to 4 frames.
            if(Time.frameCount % 5 == 0 && buttonStatus != ButtonStatus.NotClicked)
            {                
                OnPointerUp();
            }
        }
    }

    private void ResetButtonStatus()
    {
        buttonStatus = ButtonStatus.NotClicked;
        downFrameCount = -1;
        enterFrameCount = -1;
        lastPosition = Vector3.zero;
        buttonDownFired = false;
    }

    private void OnPointerDown()
    {
        buttonStatus = ButtonStatus.PointerDown;
        if (Time.frameCount != downFrameCount)
        {
            return;
        }
        if (!buttonDownFired)
        {
            _ButtonClick();
        }        
    }
    private void OnPointerUp()
    {                
        ResetButtonStatus();
        _ButtonUp();
    }

    private void OnBeginDrag()
    {
        buttonStatus = ButtonStatus.BeginDrag;        
    }

    private void OnEndDrag()
    {
        buttonStatus = ButtonStatus.EndDragDrag;                
    }

    private void OnClick()
    {
        buttonStatus = ButtonStatus.Click;
        if(!buttonDownFired)
        {
            _ButtonClick();            
        }        
    }

    private void OnDrag()
    {        
        buttonStatus = ButtonStatus.Drag;
        if(!buttonDownFired)
        {
            _ButtonClick();            
        }
    }

    void _ButtonClick()
    {
        buttonDownFired = true;
        _ButtonDownAni();
        ButtonEventHandler();
    }

    void _ButtonUp()
    {
        // A full press returns in 0.06 s and any other state in 0.03 s; Kill stops a running down
        // tween first.
        float time = btnStauts == ButtonStatus.Bottom ? normalAniTime : disabledAniTime;
        HOTween.Kill(transform);
        HOTween.To(transform, time, new TweenParms()
            .Prop("localPosition", _TopPosition)
            .Ease(EaseType.EaseInQuad)
            .OnComplete(() =>
            {
                btnStauts = ButtonStatus.Normal;
            })
        );
        AudioPlayer.Play("ButtonUp.mp3");
    }

    void _ButtonDownAni()
    {
        // A button already at Bottom keeps its position.
        if(btnStauts == ButtonStatus.Bottom)//滑动 就切换了 不做处理
            return;

        Vector3 position;
        float time;
        // Idle status gives the full press with "ButtonDown.mp3"; any other status gives the
        // shallow press with the fail sound.
        if(mStatus == 0)
        {
            position = _BottomPosition;
            time = normalAniTime;
            btnStauts = ButtonStatus.NormalDowning;
        }
        else
        {
            position = _MiddlePosition;
            time = disabledAniTime;
            btnStauts = ButtonStatus.SlightlyDown;
        }
        HOTween.Kill(transform);
        HOTween.To(transform, time, new TweenParms()
            .Prop("localPosition", position)
            .Ease(EaseType.EaseInOutQuad)
        .OnComplete(() =>
        {
            btnStauts = btnStauts == ButtonStatus.NormalDowning ? ButtonStatus.Bottom : ButtonStatus.SlightlyBottom;
        })
        );
        // Read after btnStauts is set above, so the sound matches this press.
        AudioPlayer.Play((btnStauts == ButtonStatus.NormalDowning) ? "ButtonDown.mp3" : "WheelButtonPressFail.mp3");
    }

    void ButtonEventHandler()
    {          
        // With energy, status becomes 1 before "PlayWheel" is sent; with zero energy and guide 0
        // the energy shop opens. "PlayWheel" is sent in both cases.
        if(mStatus == 0&&!isEffectPlaying)
        {            
            if(Global.wheelData.energy > 0)
            {                                
                mStatus = 1;
            }
            else
            {                
                if(Global.wheelData.energy == 0 && Global.userData.guide == 0&&!isEffectPlaying)
                {
                    ShortCutManager.Show(ShopType.Energy);
                }
            }
            SendMessageUpwards("PlayWheel");
            // At the bottom the button rises 20% toward the top (y 0.044 to 0.0732) and settles
            // back, 0.1 s each way.
            if(transform.localPosition==_BottomPosition)
            {
                HOTween.Kill(transform);
                HOTween.To(transform, 0.1f, new TweenParms().Prop("localPosition", Vector3.Lerp(_BottomPosition, _TopPosition, 0.2f))                    
                    .Ease(EaseType.EaseInQuad)
                    .OnComplete(()=>
                        {
                            HOTween.To(transform, 0.1f, new TweenParms().Prop("localPosition", _BottomPosition)
                                .Ease(EaseType.EaseInQuad)
                                .OnComplete(()=>
                                    {
                                        btnStauts = ButtonStatus.Normal;
                                    })
                                );
                        })
                    );
            }
        }
    }

    /// <summary>
    /// 外部调用
    /// </summary>
    public int status
    {
        get { return mStatus; }
        set
        {
            // While idle, a later 2 is ignored, so a late request result cannot block the button.
            if(mStatus == 0 && value == 2)
                return;
            mStatus = value;
            // Returning to 0 while the pointer is still held calls _ButtonClick again, so a held
            // button starts the next spin.
            if(mStatus == 0 && buttonStatus != ButtonStatus.NotClicked && buttonStatus != ButtonStatus.PointerUp && NewbieGuide.wheelButtonEnabled)
            {
                _ButtonClick();
            }                        
        }
    }

    public static bool IsWheeling()
    {
        // True during any non-zero status or while an effect plays.
        return mStatus > 0 || isEffectPlaying;
    }
}
