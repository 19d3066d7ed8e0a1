/*
 * Animates a UI element in and out by sliding its anchored position, fading a CanvasGroup or
 * scaling it, chosen by type, with an optional child panel that slides on its own. OnAwake runs
 * once, sets per-type durations, eases and audio over the inspector values, and puts the element
 * in its hidden pose. Show and Hide are coroutines the caller must run, and both turn off
 * Global.canvas.blocksRaycasts while animating. Popups that are not independent share two statics:
 * currentPopup, whose autoHide callback the next Show invokes, and popupHiding, which makes that
 * Show wait until the earlier Hide ends. Show also hides the top-left and top-right menus, the
 * build button and activity, and the needShow flags record which of them Hide must bring back.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using Holoville.HOTween;

public class Popup : MonoBehaviour
{
    /// <summary>
    /// The last non-independent popup shown, cleared by its own Hide unless another popup has
    /// replaced it.
    /// </summary>
    private static Popup currentPopup;
    /// <summary>
    /// True while a non-independent Hide is running; Show and ShowPanel wait on it when
    /// waitAutoHide is set.
    /// </summary>
    private static bool popupHiding;

	public PopupType type;
	public float showDuration;
	public float hideDuration;
	public Vector2 showAnchoredPosition;
	public Vector2 hideAnchoredPosition;
	public Vector3 showScale;
	public Vector3 hideScale;
	public float showAlpha;
	public float hideAlpha;
	public EaseType showEasyType;
	public EaseType hideEasyType;
	public string showAudioName;
	public string hideAudioName;
    public bool waitAutoHide = true;
    /// <summary>
    /// When true, the GameObject's active state follows visibility: off after Start or Hide, on
    /// during Show.
    /// </summary>
    public bool autoActive = true;
    public bool tabbed;

	public RectTransform panel;
	public float panelShowDuration;
	public float panelHideDuration;
	public Vector2 panelShowAnchoredPosition;
	public Vector2 panelHideAnchoredPosition;
	public EaseType panelShowEasyType;
	public EaseType panelHideEasyType;
	public string showPanelAudioName;
	public string hidePanelAudioName;

    public bool showMask = true;
	public bool hideTopLeft = true;
    public bool hideTopRight = true;
    public bool hideBuildButton = true;
    public bool hideActivity = true;
    /// <summary>
    /// Invoked by the next non-independent Show so that this popup closes before the new one opens.
    /// </summary>
    public UnityAction autoHide;
    /// <summary>
    /// An independent popup never becomes currentPopup, never sets popupHiding and never closes the
    /// previous popup.
    /// </summary>
    public bool independent;
    /// <summary>
    /// When true, Hide restores the main UI before waiting for its tweens; otherwise it restores
    /// after them.
    /// </summary>
    public bool showMainBeforeHide;
	public bool panelAutoActive;
    /// <summary>
    /// Public, but Show overwrites these flags on every call.
    /// </summary>
    public bool needShowTopLeft;
    public bool needShowTopRight;
    public bool needShowBuildButton;
    public bool needShowActivity = true;

    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;

    private bool tweening;
    private bool panelTweening;

    private bool mVisibible;
	private bool mPanelVisible;
    private bool mIsAwake;

    void Awake()
    {
        OnAwake();
    }
    
    /// <summary>
    /// Guarded by mIsAwake, so Show can call it before Awake has run, and the setup happens only
    /// once.
    /// </summary>
    void OnAwake()
    {
        if (mIsAwake)
        {
            return;
        }
        mIsAwake = true;
		
        // Inspector audio names are discarded; only the type branches below assign them again.
        showAudioName = hideAudioName = string.Empty;
		showPanelAudioName = hidePanelAudioName = string.Empty;
        
        rectTransform = this.transform as RectTransform;
        // Durations and eases are forced per type, while positions, and for Slider the panel
        // positions, still come from the inspector.
        if (type == PopupType.Slider)
		{
			showDuration = 0.5f;
			hideDuration = 0.5f;
            showEasyType = EaseType.EaseOutSine;
			hideEasyType = EaseType.EaseOutSine;

			panelShowDuration = 0.5f;
			panelHideDuration = 0.5f;
			panelShowEasyType = EaseType.EaseOutSine;
			panelHideEasyType = EaseType.EaseOutSine;

            rectTransform.anchoredPosition = hideAnchoredPosition;

			if (panel != null)
			{
				panel.anchoredPosition = panelHideAnchoredPosition;
                showPanelAudioName = "PanelShow.mp3";
                hidePanelAudioName = "PanelHide.mp3";
			}
			else
			{
                showAudioName = "PanelShow.mp3";
                hideAudioName = "PanelHide.mp3";
			}
		}
		else if (type == PopupType.Fade)
		{
            showMainBeforeHide = true;

			showAlpha = 1.0f;
			hideAlpha = 0.0f;
            showDuration = 0.5f;
			hideDuration = 0.5f;
            showEasyType = EaseType.EaseOutSine;
            hideEasyType = EaseType.EaseOutSine;

            showAudioName = string.Empty;
			hideAudioName = string.Empty;

			canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup == null)
			{
				canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
			
            canvasGroup.alpha = hideAlpha;
		}
		else if (type == PopupType.Scale)
		{
            showMainBeforeHide = true;

            showScale = Vector3.one;
			hideScale = Vector3.one * 0.7f;
            showDuration = 0.4f;
			hideDuration = 0.4f;
            showEasyType = EaseType.EaseOutBack;
            hideEasyType = EaseType.EaseInBack;

			showAudioName = "PanelShow.mp3";
			hideAudioName = "PanelHide.mp3";

            rectTransform.localScale = hideScale;
		}
    }
    
    void Start()
    {
        // Deactivates the object unless Show already ran before Start.
        if (autoActive)
        {
            gameObject.SetActive(mVisibible);
        }

		if (panel != null && panelAutoActive)
		{
			panel.gameObject.SetActive(mPanelVisible);
		}
    }

	public IEnumerator Show(bool showPanel = false)
	{
        // mVisibible is set before the first yield, so a second Show started while one is running
        // returns at once.
        if (mVisibible)
        {
            yield break;
        }
        
        mVisibible = true;
        
        OnAwake();

        Global.canvas.blocksRaycasts = false;

        bool needHideTopLeft;
		bool needHideTopRight;
		bool needHideBuildButton;
		bool needHideActivity;

        // On hand-over this popup hides only what the previous one left visible, and takes over
        // restoring what both hide. Example: the previous popup hid top-left and would restore it,
        // and this one also hides it: needHideTopLeft is false, needShowTopLeft is (visible ||
        // true) && true, which is true, and the previous popup's flag becomes true && !true, which
        // is false, so only this popup restores it.
        if (!independent && currentPopup != null && currentPopup.autoHide != null)
        {
            needHideTopLeft = hideTopLeft && !currentPopup.hideTopLeft && Global.topLeftVisible;
            needHideTopRight =  hideTopRight && !currentPopup.hideTopRight && Global.topRightVisible;
            needHideBuildButton = hideBuildButton && !currentPopup.hideBuildButton && Global.buildButtonVisible;
            needHideActivity = hideActivity && !currentPopup.hideActivity && Global.activityVisible;
			
            needShowTopLeft = (Global.topLeftVisible || currentPopup.needShowTopLeft) && hideTopLeft;
			needShowTopRight = (Global.topRightVisible || currentPopup.needShowTopRight) && hideTopRight;
			needShowBuildButton = (Global.buildButtonVisible || currentPopup.needShowBuildButton) && hideBuildButton;
            needShowActivity = (Global.activityVisible || currentPopup.needShowActivity) && hideActivity;

            currentPopup.needShowTopLeft = currentPopup.needShowTopLeft && !hideTopLeft;
            currentPopup.needShowTopRight = currentPopup.needShowTopRight && !hideTopRight;
            currentPopup.needShowBuildButton = currentPopup.needShowBuildButton && !hideBuildButton;
            currentPopup.needShowActivity = currentPopup.needShowActivity && !hideActivity;

            // The callback is expected to start the previous popup's Hide, which sets popupHiding
            // and is waited on below.
            currentPopup.autoHide();
        }
        else
        {
            // With no popup to hand over from, the same items that are hidden now are restored
            // later.
            needHideTopLeft = needShowTopLeft = Global.topLeftVisible && hideTopLeft;
            needHideTopRight = needShowTopRight = Global.topRightVisible && hideTopRight;
			needHideBuildButton = needShowBuildButton = Global.buildButtonVisible && hideBuildButton;
			needHideActivity = needShowActivity = Global.activityVisible && hideActivity;
		}
        
        if (!independent)
        {
            currentPopup = this;
        }

        if (needHideTopLeft)
		{
			EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash("show", false));
		}

        if (needHideTopRight)
		{
			EventCenter.Invoke("UIMainToggle", Utils.Hash("show", false));
		}
		
		if (needHideBuildButton)
		{
			UIIslandUpgrade.ToggleHead(false);
		}

        if (needHideActivity)
		{
			Global.activityVisible = false;
		}
        
        if (showMask)
        {
            EventCenter.Invoke("MaskActive", true);
        }

        // Waits so that this popup's show tween does not overlap the previous popup's hide tween.
        while (waitAutoHide && popupHiding)
        {
            yield return 0;
        }

        if (autoActive)
        {
            gameObject.SetActive(true);
        }

        if (showPanel)
        {
            // Runs alongside the main tween; ShowPanel itself also waits on popupHiding.
            CoroutineProxy.Start(ShowPanel());
        }

        if (!string.IsNullOrEmpty(showAudioName))
        {
            AudioPlayer.Play(showAudioName);
        }

        Tweener tweener = null;
        switch (type)
        {
            case PopupType.Slider:
                // Each case resets to the hidden pose first, so the tween always starts from
                // hidden even if a Hide was cut short.
                rectTransform.anchoredPosition = hideAnchoredPosition;
                tweener = HOTween.To(rectTransform, showDuration, new TweenParms()
                    .Prop("anchoredPosition", showAnchoredPosition)
                    .Ease(showEasyType));
                break;
            case PopupType.Fade:
                canvasGroup.alpha = hideAlpha;
                tweener = HOTween.To(canvasGroup, showDuration, new TweenParms()
                    .Prop("alpha", showAlpha)
                    .Ease(showEasyType));
                break;
            case PopupType.Scale:
                rectTransform.localScale = hideScale;
                tweener = HOTween.To(rectTransform, showDuration, new TweenParms()
                    .Prop("localScale", showScale)
                    .Ease(showEasyType));
                break;
        }
        
		// tweener stays null for a type with no case here, and then the loop is skipped.
		while (tweener != null && !tweener.isComplete)
		{
			yield return 0;
		}
		
        Global.canvas.blocksRaycasts = true;
    }
    
    public IEnumerator Hide(bool hidePanel = false)
    {
        if (!mVisibible)
        {
            yield break;
        }
        
        // Cleared before any yield, so repeated Hide calls return early and a Show may start
        // during this Hide.
        mVisibible = false;
        
        Global.canvas.blocksRaycasts = false;
        
        // Blocks any Show that honours waitAutoHide until this Hide sets it false again below.
        if (!independent)
        {
            popupHiding = true;
        }
        
		if (hidePanel)
		{
            CoroutineProxy.Start(HidePanel());
		}
        
        if (!string.IsNullOrEmpty(hideAudioName))
        {
			AudioPlayer.Play(hideAudioName);
        }

        Tweener tweener = null;
        switch(type)
        {
            case PopupType.Slider:
                tweener = HOTween.To(rectTransform, hideDuration, new TweenParms()
                    .Prop("anchoredPosition", hideAnchoredPosition)
                    .Ease(hideEasyType));
                break;
            case PopupType.Fade:
                tweener = HOTween.To(canvasGroup, hideDuration, new TweenParms()
                    .Prop("alpha", 0)
                    .Ease(showEasyType));
                break;
            case PopupType.Scale:
                tweener = HOTween.To(rectTransform, hideDuration, new TweenParms()
                    .Prop("localScale", hideScale)
                    .Ease(hideEasyType));
                break;
        }
        
        if (!showMainBeforeHide)
        {
            // && binds tighter than ||: waits while its own tween runs, or, for a non-independent
            // popup, while the panel is tweening.
            while (tweener != null && !tweener.isComplete || !independent && panelTweening)
            {
                yield return 0;
            }
        }
        
        // These flags were set by the last Show and may have been cleared since by a later popup
        // taking over.
        if (needShowTopLeft)
		{
			EventCenter.Invoke("UIMenuButtonToggle", Utils.Hash("show", true));
		}

        if (needShowTopRight)
		{
			EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));
		}
		
		if (needShowBuildButton)
		{
			UIIslandUpgrade.ToggleHead(true);
		}

        if (needShowActivity)
		{
			Global.activityVisible = true;
		}
        
        if (showMainBeforeHide)
        {
            while (tweener != null && !tweener.isComplete || !independent && panelTweening)
            {
                yield return 0;
            }
        }
        
        if (showMask)
        {
            EventCenter.Invoke("MaskActive", false);
        }

        if (!independent)
        {
            popupHiding = false;
        }

        // Another popup may have become current during this Hide; only this popup's own entry is
        // cleared.
        if (currentPopup == this)
        {
            currentPopup = null;
        }

        if (autoActive)
        {
            // Uses mVisibible rather than false, so a Show that started during this Hide keeps the
            // object active.
            gameObject.SetActive(mVisibible);
        }
        
        Global.canvas.blocksRaycasts = true;
	}
    
    /// <summary>
    /// Starts the panel slide only after any non-independent Hide has finished.
    /// </summary>
    public IEnumerator ShowPanel()
	{
        while (waitAutoHide && popupHiding)
        {
            yield return 0;
        }
        
        yield return CoroutineProxy.Start(SetPanelVisible(true, true));
    }
	
	public IEnumerator HidePanel()
	{
		yield return CoroutineProxy.Start(SetPanelVisible(false, true));
	}
	
	/// <summary>
	/// Does nothing without a panel or when the panel is already in the requested state; waits for
	/// a running panel tween so that two slides never overlap.
	/// </summary>
	private IEnumerator SetPanelVisible(bool visible, bool animation)
	{
		if (panel == null || mPanelVisible == visible)
		{
			yield break;
		}
		
		while (panelTweening)
		{
			yield return 0;
		}
		
		mPanelVisible = visible;
		
		Vector2 position = mPanelVisible ? panelShowAnchoredPosition : panelHideAnchoredPosition;
        // Activated during the slide so the move is visible, then set to its final state at the
        // end.
        if (panelAutoActive)
        {
            panel.gameObject.SetActive(true);
        }

        Global.canvas.blocksRaycasts = false;
		panelTweening = true;
		if (animation)
		{
            float duration = visible ? panelShowDuration : panelHideDuration;
            EaseType easeType = mPanelVisible ? panelShowEasyType : panelHideEasyType;
			AudioPlayer.Play(visible ? showPanelAudioName : hidePanelAudioName);
            Tweener tweener = HOTween.To(panel, duration, new TweenParms()
			    .Prop("anchoredPosition", position)
			    .Ease(easeType));
			
			// Holds panelTweening true until the slide completes, which Hide's wait loops depend
			// on.
			yield return CoroutineProxy.Start(tweener.WaitForCompletion());
		}
		else
		{
			panel.anchoredPosition = position;
		}
		
		panelTweening = false;
        Global.canvas.blocksRaycasts = true;
        if (panelAutoActive)
        {
            panel.gameObject.SetActive(mPanelVisible);
        }
	}
    
    public bool visible
	{
		get
		{
			return mVisibible;
		}
	}
    
    /// <summary>
    /// Clears the shared statics, so that no stale popup is auto-hidden and no Show waits on a hide
    /// that will not finish.
    /// </summary>
    public static void Reset()
    {
        currentPopup = null;
        popupHiding = false;
    }
}
