/*
 * Moves a UI element along a short scripted path: it resets to a fixed anchored spot, drifts out
 * and up with random jitter while growing, then deactivates its GameObject. Update runs the
 * current state's step, then reassigns the state from the new anchored position, so position
 * thresholds decide most transitions. Because FadeOut leaves the state at none, re-enabling the
 * object restarts the cycle through FadeIn.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PetPaoPao : MonoBehaviour {
	private enum status
	{
		none,
		fadingIn,
		raiseUp,
		fadingOut
	}
	public bool show;
	private RectTransform rect;
	private static PetPaoPao paopao;
	private float speed_x;
	private float speed_y;
	private float distance_x;
	private float distance_y;
	private Vector2 distance_vec;
	private float maxHeight;
	private float maxWidth;
	private float coughtOutLength;
	private float coughtOutHeight;

	private float alpha;
	private float time;
	private status state;

	private float scaleSpeed;
	private Vector3 scale;

	void Awake()
	{
		maxHeight = 160f;
		maxWidth = 120f;
		coughtOutLength = 60f;
		coughtOutHeight = -20f;
		time = 0;
		show = true;
		paopao = this;
		state = status.none;
		rect = paopao.GetComponent<RectTransform>();
	}

	void Update()
	{
		switch (state)
		{
		case status.none:
			FadeIn();
			break;
		case status.fadingIn:
			CoughOut();
			break;
		case status.raiseUp:
			RaiseUP();
			break;
		case status.fadingOut:
			FadeOut();
			break;
		}
		// The start spot (12.3, -59.8) lies inside x < 60, y < -20, so the cycle begins in
		// fadingIn. Once out of that box and below y 160 it rises, and x above 120 or y above 160
		// fades it out.
		if (rect.anchoredPosition.x < coughtOutLength && rect.anchoredPosition.y < coughtOutHeight)
		{
			state = status.fadingIn;
		}
		else if ((rect.anchoredPosition.x > coughtOutLength ||  rect.anchoredPosition.y > coughtOutHeight) && rect.anchoredPosition.y < maxHeight)
		{
			state = status.raiseUp;
		}
		else if (rect.anchoredPosition.x > maxWidth)
		{
			state = status.fadingOut;
		}
		else if (rect.anchoredPosition.x > maxWidth || rect.anchoredPosition.y > maxHeight)
		{
			state = status.fadingOut;
		}
	}

	private void CoughOut()
	{
		// time grows by 2 per second, so alpha = 0.5^time halves every half second; after 1 s
		// alpha is 0.25, damping the sideways drift.
		time = time + Time.deltaTime * 2.0f;
		alpha = Mathf.Pow(0.5f, time);

		speed_x = UnityEngine.Random.Range(0f, 10f);
		distance_x = speed_x * Time.deltaTime * 20f * alpha;

		speed_y = UnityEngine.Random.Range(0f, 10f);
		distance_y = speed_y * Time.deltaTime * 14f;

		distance_vec = new Vector2(distance_x, distance_y);
		rect.anchoredPosition += distance_vec;
	}

	private void RaiseUP()
	{
		time = time + Time.deltaTime * 2.0f;
		alpha = Mathf.Pow(0.5f, time);
		
		speed_x = UnityEngine.Random.Range(0f, 10f);
		distance_x = speed_x * Time.deltaTime * 20f * alpha;
		
		// A minimum of 1 keeps the rise at least 14 units per second, so y reaches the 160 exit.
		speed_y = UnityEngine.Random.Range(1f, 10f);
		distance_y = speed_y * Time.deltaTime * 14f;
		
		distance_vec = new Vector2(distance_x, distance_y);
		rect.anchoredPosition += distance_vec;

		scaleSpeed = 0.2f * Time.deltaTime;
		scale = new Vector3(scaleSpeed, scaleSpeed, scaleSpeed);
		rect.localScale += scale;
	}

	private void FadeOut()
	{
		// Deactivating stops Update, and the reset runs now so the element is back at its start
		// spot when re-enabled.
		gameObject.SetActive(false);
		state = status.none;
		ResetPivot();
	}

	private void FadeIn()
	{
		ResetPivot();
		state = status.fadingIn;
	}

	private void ResetPivot()
	{
		rect.localScale = Vector3.one;
		rect.anchorMin = new Vector2(1f, 0.5f);
		rect.anchorMax = new Vector2(1f, 0.5f);
		rect.pivot = new Vector2(0.5f, 0.5f);
		rect.anchoredPosition = new Vector2(12.3f, -59.8f);
		time = 0;
	}
}
