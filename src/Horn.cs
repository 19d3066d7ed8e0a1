/*
 * Scrolls broadcast messages one after another across a banner on the canvas. Show loads the
 * banner prefab the first time and queues the message. If the banner is hidden or fading out, it
 * fades in, scrolls every queued message and fades out. A message added while the banner is fading
 * in or shown only joins the queue that the running loop is draining. Nothing is shown while a
 * guide is active.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 滚动喇叭
public class Horn : MonoBehaviour
{
	enum status
	{
		none,
		fadingIn,
		show,
		fadingOut
	}

	/// <summary>
	/// Set by Awake when the prefab is instantiated; ShowPanel depends on that for the new
	/// instance.
	/// </summary>
	static Horn horn;

	static bool isGuiding
	{
		get { return Global.userData.guide > 0 || NewbieGuide.petGuiding || UIMap.isGuiding; }
	}

	// 属性
	private Text txt; // 文本
	private CanvasGroup cg; // 画布组
	private GameObject root;
	private List<string> msgs;
	private status state;

	void Awake()
	{
		horn = this;

		txt = GetComponentInChildren<Text>();
		cg = GetComponent<CanvasGroup>();
		cg.alpha = 0.0f;

		root = gameObject;
		root.SetActive(false);

		msgs = new List<string>();
		state = status.none;
	}

	public static bool visible
	{
		get
		{
			return horn != null && horn.state != status.none;
		}
	}

	public static void Show(string msg)
	{
		if (isGuiding) { return; }
		CoroutineProxy.StartWithoutStop(ShowPanel(msg));
	}

	static IEnumerator ShowPanel(string msg)
	{
		if (horn == null)
		{
			ResourceRequest request = Resources.LoadAsync("Prefabs/UI/Horn");
			yield return request;
			// Instantiating runs Awake, which sets horn before the queue is used below.
			GameObject go = Instantiate(request.asset as GameObject) as GameObject;
			go.transform.SetParent(CanvasSingleton.GetCanvas(), false);
		}

		if (string.IsNullOrEmpty(msg))
			yield break;

		horn.msgs.Add(msg);
		Debug.Log("MSG 1");
		switch (horn.state)
		{
			case status.none:
				horn.FadeIn();
				yield return horn.StartCoroutine(horn.DesposeMSG());
				horn.FadeOut();
				Debug.Log("horn.FadeOut1");
				break;

			case status.fadingOut:
				// Kills the fade-out so its completion does not hide the banner after it fades
				// back in.
				HOTween.Kill(horn.cg);
				horn.FadeIn();
				yield return horn.StartCoroutine(horn.DesposeMSG());
				horn.FadeOut();
				Debug.Log("horn.FadeOut2");
				break;
		}
	}

	IEnumerator DesposeMSG()
	{
		RectTransform rect = txt.GetComponent<RectTransform>();
		float rectLength = 0.0f;
		// Each message crosses twice, from the right edge until it is past the left; for example,
		// text 300 wide in a 400-wide parent travels 700 units, and each pass lasts (300 + 800) /
		// 50 = 22 s.
		while (msgs.Count > 0)
		{
			txt.text = msgs[0];
			msgs.RemoveAt(0);
			rectLength = txt.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
			Reset2RightUp();
			HOTween.To(rect, (txt.preferredWidth + 2.0f * rectLength) / 50.0f, new TweenParms().Prop("anchoredPosition", new Vector2(-(txt.preferredWidth + rectLength), 18.0f)).Ease(EaseType.Linear));
			yield return new WaitForSeconds((txt.preferredWidth + 2.0f * rectLength) / 50.0f);
			Reset2RightUp();
			HOTween.To(rect, (txt.preferredWidth + 2.0f * rectLength) / 50.0f, new TweenParms().Prop("anchoredPosition", new Vector2(-(txt.preferredWidth + rectLength), 18.0f)).Ease(EaseType.Linear));
			yield return new WaitForSeconds((txt.preferredWidth + 2.0f * rectLength) / 50.0f);
			// A guide that starts mid-queue stops the loop after the current message; the
			// remaining messages stay queued.
			if (isGuiding)
				yield break;
		}
	}

	// 显示
	void FadeIn()
	{
		state = status.fadingIn;

		gameObject.SetActive(true);

		// Duration scales with the fade still left: 0.5 s from alpha 0, less if the banner was
		// partly visible.
		HOTween.To(cg, Mathf.Lerp(0.5f, 0, cg.alpha), new TweenParms().Prop("alpha", 1)
							.OnComplete(() =>
							{
								state = status.show;
							}));
	}

	// 隐藏
	void FadeOut()
	{
		state = status.fadingOut;

		// Takes 0.5 s from full alpha; on completion the state returns to none, which visible
		// reports as hidden.
		HOTween.To(cg, Mathf.Lerp(0f, 0.5f, cg.alpha), new TweenParms().Prop("alpha", 0)
							.OnComplete(() =>
							{
								state = status.none;
								gameObject.SetActive(false);
							}));
	}

	void Reset2Center()
	{
		RectTransform rect = txt.GetComponent<RectTransform>();
		rect.anchorMin = new Vector2(0.5f, 0.5f);
		rect.anchorMax = rect.anchorMin;
		rect.pivot = rect.anchorMin;
		rect.anchoredPosition = Vector2.zero;
	}

	void Reset2LeftUp()
	{
		RectTransform rect = txt.GetComponent<RectTransform>();
		rect.anchorMin = Vector2.up;
		rect.anchorMax = Vector2.up;
		rect.pivot = Vector2.up;
		rect.anchoredPosition = Vector2.zero;
	}

	void Reset2RightUp()
	{
		RectTransform rect = txt.GetComponent<RectTransform>();
		rect.anchorMin = new Vector2(1.0f, 0.5f);
		rect.anchorMax = new Vector2(1.0f, 0.5f);
		// The text's left-top pivot sits on the parent's right edge, so the text starts just
		// outside the right side.
		rect.pivot = new Vector2(0.0f, 1.0f);
		rect.anchoredPosition = new Vector2(0.0f, 18.0f);
	}
}
