/*
 * Counts whole seconds down from startSecond by comparing Time.time with the time StartCountDown
 * recorded. Unless the type is NO_TEXT, it shows the value in a Text as hh:mm:ss. Awake starts a
 * count with no callback. Update recomputes the value each frame and pushes it through the
 * currentSecond setter, which redraws only on change. When the value reaches stopSecond, Update
 * fires the callback once and pauses.
 */
using UnityEngine;
using UnityEngine.UI;

//倒计时
public class CountDown : MonoBehaviour
{
    public delegate void OnStop();

    public enum TextType
    {
        HSM_0,
        NO_TEXT
    }
    public TextType textType;
    public uint stepSecond = 1;
    [HideInInspector]
    public string textTemplate;

    public int startSecond;
    public int stopSecond;

    private int mCurrentSecond;
    private Text text;
    private float startTime;
    private OnStop onStop;
    private bool pause = true;

    void Awake()
    {
        if (textType != CountDown.TextType.NO_TEXT)
        {
            text = GetComponent<Text>();
            if (text == null)
            {
                Debug.LogWarning("There is no Text component on the GameObject.");
            }
        }
		StartCountDown();
    }

    void Update()
    {
        if (!pause)
        {
            // Example: startSecond 10 with 3.6 s elapsed gives 10 - RoundToInt(3.6) = 6.
            currentSecond = startSecond - Mathf.RoundToInt(Time.time - startTime);
            if (currentSecond <= stopSecond)
            {
                if (onStop != null)
                {
                    onStop();
                    // Cleared so the callback cannot run twice for one start.
                    onStop = null;
                }
                pause = true;
            }
        }
    }

    public void StartCountDown()
    {
        onStop = null;
        pause = false;
        startTime = Time.time;
    }

    public void StartCountDown(OnStop onStop)
    {
        this.onStop = onStop;
        pause = false;
        startTime = Time.time;
    }

    /// <summary>
    /// Pausing keeps no elapsed time, so a later StartCountDown restarts from startSecond.
    /// </summary>
    public void PauseCountDown()
    {
        pause = true;
    }

    public int currentSecond 
    {
        get
        {
            return mCurrentSecond;
        }
        set
        {
            // mCurrentSecond starts at 0, so a first computed value of 0 does not draw the text.
            if (mCurrentSecond != value)
            {
                mCurrentSecond = value;
                UpdateText();
            }
        }
    }

    void UpdateText()
    {
        if (text == null)
        {
            return;
        }
        string textStr = string.Empty;
        switch (textType)
        {
            case TextType.HSM_0:
                {
                    // Example: 3725 seconds gives 1, 2 and 5, shown as 01:02:05.
                    var h = currentSecond / 3600;//时
                    var m = (currentSecond / 60) % 60;//分
                    var s = currentSecond % 60;//秒
                    textStr = string.Format("{0:00}", h) + ":" + string.Format("{0:00}", m) + ":" + string.Format("{0:00}", s);
                }
                break;
            case TextType.NO_TEXT:
                break;
		}
		if (!string.IsNullOrEmpty(textStr))
		{
			if (string.IsNullOrEmpty(textTemplate))
			{
                text.text = textStr;
			}
			else
			{
                // A template set from code gets its {TIME} marker replaced by the formatted time.
                text.text =  textTemplate.Replace("{TIME}", textStr);
			}
		}
	}
}
