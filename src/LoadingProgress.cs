/*
 * Drives a loading bar by widening a mask toward a target set through LoadingProgress events, and
 * rotates tips chosen by the saved IslandId. TweenProgress sets the target and a per-frame step,
 * Update moves progress toward the target, and the progress setter resizes the mask. When progress
 * reaches 1, the setter fires GameStart and stops listening.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoadingProgress : MonoBehaviour
{

	public RectTransform mask;
    public Text tips;

    private string[] tipsTexts;	
    Rect startRect;
	private float mProgress;
	private float expectProgress;
	private float speed;
	private float minSpeed = 0.005f;
	private float maxFrameCount = 40;
	private float minFrameCount = 5;
	private float minMaskWidth = 0.01f;

	void Awake()
	{
		// The full mask size is captured before the mask shrinks to minMaskWidth, and the setter
		// scales this width.
		startRect = mask.rect;
		mask.sizeDelta = new Vector2(minMaskWidth, startRect.height);

        int islandIndex = PlayerPrefs.GetInt("IslandId", 1);
        // An IslandId below 1 leaves tipsTexts null, so OnEnable starts no tip rotation.
        if (islandIndex >= 1 && islandIndex <= 3)
        {
            tipsTexts = Language.GetArray("Login.island0_2tips");
        }
        else if (islandIndex >= 4 && islandIndex <= 6)
        {
            tipsTexts = Language.GetArray("Login.island3_5tips");
        }
        else if (islandIndex >= 7)
        {
            tipsTexts = Language.GetArray("Login.island6_tips");
        }

        EventCenter.AddListener("LoadingProgress", OnProgressChange);
	}

    void OnEnable()
    {
        if(tipsTexts != null && tips != null)
            StartCoroutine(ShowTips());
    }

    void OnDisable()
    {
        if (tips == null)
        {
            return;
        }

        tips.text = string.Empty;
    }

    IEnumerator ShowTips()
    {
        int index = -1;

        int islandId = 0 ;

        islandId = PlayerPrefs.GetInt ("IslandId", 1);

        // Islands 1 to 3 draw the first tip from at most the first four entries and later tips
        // from all of them.
        if (islandId == 1 || islandId == 2 || islandId == 3) {

            int count = Mathf.Min(4, tipsTexts.Length);

            while (true)
            {
                int newIndex = Random.Range(0, count);
                // A repeated index is redrawn in the same frame, so consecutive tips differ.
                if (newIndex == index)
                    continue;
                index = newIndex;
                tips.text = tipsTexts[index];
                yield return new WaitForSeconds(8);

                count = tipsTexts.Length;
            }
        }
        else
        {
            while (true)
            {
                int newIndex = Random.Range(0, tipsTexts.Length);
                if (newIndex == index)
                    continue;
                index = newIndex;
                tips.text = tipsTexts[index];
                yield return new WaitForSeconds(8);
            }
        }
    }

	void Update()
	{
		// Progress only grows, so a target below the current value leaves the bar where it is.
		if (expectProgress > progress)
		{
			progress = Mathf.Min(expectProgress,progress + speed);
		}
	}

	void OnProgressChange(object value)
	{
        // The event value must be a boxed float; any other type throws InvalidCastException.
        TweenProgress((float)value);
	}

	public float progress
	{
		get
		{
			return mProgress;
		}
		set
		{

			mProgress = Mathf.Clamp01(value);
			mask.sizeDelta = new Vector2(Mathf.Max(startRect.width * mProgress, minMaskWidth), startRect.height);

			if (mProgress >= 1)
			{
				EventCenter.Invoke("GameStart");
				EventCenter.RemoveListener("LoadingProgress", OnProgressChange);
			}
		}
	}

	public void TweenProgress(float value)
	{
		expectProgress = Mathf.Clamp01(value);

		// For example, going from 0 to 0.5 gives frameCount Lerp(40, 5, 0.5) = 22.5 and a speed of
		// 0.5 / 22.5 ≈ 0.022 per frame. Targets nearer 1 arrive in fewer frames.
		float frameCount = Mathf.Lerp(maxFrameCount, minFrameCount, expectProgress);
		speed = Mathf.Max((expectProgress - mProgress) / frameCount, minSpeed);
	}

	public void Reset()
	{
		mProgress = 0;
		expectProgress = 0;
	}
}
