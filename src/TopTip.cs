/*
 * Shows short messages in a banner that slides down from the top of the canvas, stays, and slides
 * back up, one message at a time. Static Show calls queue TopTipData entries. The queue head stays
 * queued while on screen and is dequeued only by HideInternal, which then starts the next tip, so
 * Show starts a tip only when its own entry is the only one. Banners come from an object pool and
 * are recycled after hiding. ShowForever bypasses the queue, and its tip stays until Hide is
 * called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TopTipData {
	public string message;
	public float stayTime;
	public TopTipData(string message, float stayTime) {
		this.message = message;
		this.stayTime = stayTime;
	}
}

public class TopTip : MonoBehaviour {
	private const float defaultStayTime = 3f;
	private const float tweenDuration = 0.3f;
    public bool slideAni = false;
    public float slideLength;
	public static RectTransform canvas;
	private static GameObject prefab;
	private static ObjectPool pool;
	public RectTransform panel;
	public GameObject mask;
	private TopTipData mData;
	private UnityEngine.UI.Text textComponent;
	private bool tweening = false;
	private static Queue queue = new Queue();

	void Awake () {
		// y 68 is the position HideInternal slides back to; ShowInternal slides to y 10.
		panel.anchoredPosition = new Vector2(0, 68);
		textComponent = GetComponentInChildren<UnityEngine.UI.Text>();
	}

	public TopTipData data {
		get {
			return mData;
		}
		set {
			if (mData == value) {
				return;
			}
			mData = value;
			textComponent.text = mData.message;
			var width = textComponent.preferredWidth;
            float slideMaxWidth = mask.GetComponent<RectTransform>().sizeDelta.x;
			// Text wider than the mask scrolls left by the overflow: a 400-wide text in a 300-wide
			// mask gets slideLength 100.
			if (width > slideMaxWidth)
			{
                slideLength = width - slideMaxWidth;
                slideAni = true;
                var rt = textComponent.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(width, textComponent.rectTransform.sizeDelta.y);
                textComponent.alignment = TextAnchor.MiddleLeft;
            }
			else
			{
				var rt = textComponent.GetComponent<RectTransform>();
				rt.sizeDelta = new Vector2(slideMaxWidth, textComponent.rectTransform.sizeDelta.y);
				textComponent.alignment = TextAnchor.MiddleCenter;
			}
		}
	}

	public IEnumerator ShowInternal(bool autoHide) {
		tweening = true;
		var tweener = Holoville.HOTween.HOTween.To(panel, tweenDuration, new Holoville.HOTween.TweenParms().Prop("anchoredPosition", new Vector2(0, 10)));
        if (slideAni)
        {
            slideAni = false;
            var _slide = new Vector2(-slideLength, 0);
            var textslide = textComponent.GetComponent<RectTransform>();
			// Scrolls at 50 units per second, starting after half the stay time plus the slide-in;
			// slideLength 100 takes 2 s.
			float timespan = slideLength / 50;
			Holoville.HOTween.HOTween.To(textslide, timespan, new Holoville.HOTween.TweenParms().Prop("anchoredPosition", _slide).Ease(Holoville.HOTween.EaseType.Linear).Delay(mData.stayTime / 2 + tweenDuration));
        }
		while (!tweener.isComplete) {
			yield return 0;
		}
		tweening = false;
		if (!autoHide) yield break;

		yield return StartCoroutine(HideInternal());
	}

	public void Hide() {
		if (gameObject.activeSelf) {
			StartCoroutine(HideInternal());
		}
	}

	protected IEnumerator HideInternal() {
		// Waits for a running slide-in, so a Hide called during it does not start the slide-up
		// early.
		while (tweening)
		{
			yield return 0;
		}
		// The banner stays 2 s, then a further stayTime + slideLength / 50: stayTime 3 with
		// slideLength 100 waits 5 s more. ShowForever's stayTime of -1 takes 1 s off that, floored
		// at 0.
		yield return new WaitForSeconds(2);
		tweening = true;
		float delay = Mathf.Max(0f, mData.stayTime + slideLength / 50);
		var tweener = Holoville.HOTween.HOTween.To(panel,tweenDuration, new Holoville.HOTween.TweenParms().Prop("anchoredPosition", new Vector2(0, 68)).Delay(delay));
		while (!tweener.isComplete) {
			yield return 0;
		}
		tweening = false;

		textComponent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        slideLength = 0;
        // Only the tip showing the queue head moves the queue on; a ShowForever tip's data is
        // never queued, so it does not.
        if (queue.Count != 0 && queue.Peek() == mData) {
			queue.Dequeue();
			ShowNext();
		}
		pool.Recycle(this.gameObject);
	}

	public static void Show(string message) {
		Show(message, defaultStayTime);
	}

	public static void Show(string message, float stayTime) {
		stayTime = Mathf.Max(0f, stayTime);
		// A message that is already waiting or on screen is dropped.
		foreach (TopTipData td in queue) {
			if (td.message == message) {
				return;
			}
		}
		var data = new TopTipData(message, stayTime);
		queue.Enqueue(data);
		if (queue.Count == 1) {
			ShowNext();
		}
	}

	public static TopTip ShowForever(string message) {
		var tip = GetTopTip();
		tip.data = new TopTipData(message, -1);
		CoroutineProxy.StartWithoutStop(tip.ShowInternal(false));
		return tip;
	}

	private static void ShowNext() {
		if (queue.Count > 0) {
			var topTip = GetTopTip();
			topTip.data = queue.Peek() as TopTipData;
			CoroutineProxy.StartWithoutStop(topTip.ShowInternal(true));
		}
	}

	public static TopTip GetTopTip() {
		if (pool == null || pool.pool == null) {
			canvas = CanvasSingleton.GetCanvas();
			prefab = Resources.Load<GameObject>("Prefabs/UI/TopTip");
			pool = new ObjectPool(prefab, 1, false, 1, true);
		}
		var g = pool.Retrive();
		var topTip = g.GetComponent<TopTip>();
		g.transform.SetParent(canvas, false);
		return topTip;
	}
}
