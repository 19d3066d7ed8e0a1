/*
 * Shows a loading percentage; the setter clamps the value to 0..1 and rewrites the text only when
 * the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandLoading : MonoBehaviour
{
    public Text text;

    float mProgress = -1;

    void Awake()
    {
        // mProgress starts at -1, so this assignment always differs and writes the initial 0 text.
        progress = 0;
    }

    public float progress
    {
        get
        {
            return mProgress;
        }
        set
        {
            value = Mathf.Clamp01(value);
            if (value != mProgress)
            {
                mProgress = value;
                // Percent with no decimals: 0.456 shows 46.
                text.text = Language.GetText("Island.progress").Replace("{PROGRESS}", (mProgress * 100).ToString("F0"));
            }
        }
    }

    public bool progressActive
    {
        get
        {
            return text.gameObject.activeSelf;
        }
        set
        {
            text.gameObject.SetActive(value);
        }
    }
}
