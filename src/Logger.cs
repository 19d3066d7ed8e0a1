/*
 * Runs an on-screen log console that survives scene loads and is created from a prefab on first
 * use of instance. While enabled, it appends each Unity log message into a chain of Text fields.
 * Each message is colour-coded by type and stamped with game time, and the list scrolls to the
 * bottom unless Hold is on. A downward swipe opens the panel when the feedback flag allows it.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean;

public class Logger : MonoBehaviour
{
	public Text[] textList;
    public GameObject panel;
    public float lowAlpha = 0.4f;
    public float highAlpha = 0.9f;
    public Image alphaControll;
    public CanvasGroup buttonGroup;
    public CanvasGroup contentGroup;
    public ScrollRect contentPanelScrollRect;
    public Image holdButtonImage;

    private bool isLowAlpha = false;
    private static bool mIsEnabled = false;
    private int textListIndex = 0;
    private bool isHold = false;

    private static Logger mInstance = null;

	void Awake()
	{
        DontDestroyOnLoad(this.gameObject);

        // Only the first Logger becomes the singleton, and any later copy still persists without
        // replacing it.
        if (mInstance == null)
			mInstance = this.GetComponent<Logger>();
        
       
        alphaControll.color = new Color(1, 1, 1, highAlpha);
        buttonGroup.alpha = highAlpha;
	}

    void OnEnable()
    {
        // Uses the main-thread log event, so LogText is only called on the main thread and may
        // touch Time and the UI.
        Application.logMessageReceived += LogText;
        LeanTouch.OnFingerSwipe += OnFingerSwipe;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= LogText;
        LeanTouch.OnFingerSwipe -= OnFingerSwipe;
    }

    void OnFingerSwipe(LeanFinger finger)
    {
        var direction = finger.Direction;
        if(direction == SwipeDirection.Down && FeedbackPanel.Commond.showLogger)
        {
            instance.OnShow();
        }
    }

    public void LogText(string condition, string stacktrace, LogType type)
	{
        if (textListIndex >= textList.Length)
            return;
        int maxLen = 10000;
        // Capacity is checked against the raw message, before tags and timestamp are added. For
        // example, with 9990 characters already in a field, a 20-character message moves on to the
        // next field.
        int length = maxLen - textList[textListIndex].text.Length;
		string str = condition;
        if (str.Contains("rank/get/"))
            return;
        if (str.Length > length)
            textListIndex++;
        // Once the last field has overflowed, every further message is dropped.
        if (textListIndex >= textList.Length)
            return;
        
        if (type == LogType.Warning)
			str = "<color=#FFFF00>" + str + "</color>";
		else if (type == LogType.Error)
			str = "<color=#FF0000>" + str + "</color>";
        
        // Time.time uses the 0000.000 format, so 12.5 seconds shows as [0012.500].
        str = "<color=#0000ffff>[" + Time.time.ToString("0000.000") + "]</color>" + str + "\n";

        textList[textListIndex].text += str;
        if (isHold == false)
		    contentPanelScrollRect.normalizedPosition = new Vector2(0, 0);
    }

	public static Logger instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject singleInstance = Resources.Load<GameObject>("Prefabs/Common/Logger");
				// Awake runs during Instantiate and sets mInstance, so it is assigned by the time
				// it is returned.
				Instantiate(singleInstance);
				singleInstance = null;
				Resources.UnloadUnusedAssets();
			}

			return mInstance;
		}
	}

	public static bool isEnabled { get { return mIsEnabled; } set { mIsEnabled = value; } }

    public void OnClose()
    {
        // After Destroy, Unity's null check treats mInstance as null, so the next instance access
        // loads a fresh prefab.
        Destroy(gameObject);
        FeedbackPanel.Commond.showLogger = false;
    }

    public void OnHide()
    {
        panel.SetActive(false);
    }

    public void OnClear()
    {
        for (int i = 0; i < textList.Length; i++)
            textList[i].text = string.Empty;
    }

    public void OnShow()
    {
        panel.SetActive(true);
    }

    public void OnAlphaChange()
    {
        // raycastTarget takes the old state, so dimming stops the background catching touches and
        // restoring turns it back on.
        alphaControll.raycastTarget = isLowAlpha;
        isLowAlpha = !isLowAlpha;

        alphaControll.color = isLowAlpha ? new Color(1, 1, 1, lowAlpha) : new Color(1, 1, 1, highAlpha);
        buttonGroup.alpha = isLowAlpha ? lowAlpha : highAlpha;
        contentGroup.alpha = isLowAlpha ? lowAlpha : highAlpha;
    }

    public void OnHold()
    {
        isHold = !isHold;
        if (isHold == true)
            holdButtonImage.color = Color.red;
        else
            holdButtonImage.color = Color.white;
    }
}
