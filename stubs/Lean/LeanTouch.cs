// Stands in for the Lean Touch plug-in: fingers from UnityEngine.Input (touches, or the left mouse button), giving swipes, pinch and twist.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	public class LeanFinger
	{
		internal int Index;
		internal float Age;
		internal Vector2 StartScreenPosition;
		internal Vector2 LastScreenPosition;
		internal Vector2 ScreenPosition;
		public SwipeDirection Direction;
	}

	/// <summary>
	/// Made on first use as a hidden object kept across scenes (and again after a destroy); its
	/// Update reads Input once a frame.
	/// </summary>
	public class LeanTouch : MonoBehaviour
	{
		/// <summary>
		/// A finger lifted within this many seconds after moving this many pixels is a swipe.
		/// </summary>
		const float SwipeTime = 0.5f;
		const float SwipeDistance = 50f;

		static LeanTouch instance;
		static Action<LeanFinger> onFingerSwipe;
		static float pinchScale = 1f;
		static float twistDegrees;
		readonly List<LeanFinger> fingers = new List<LeanFinger>();

		public static event Action<LeanFinger> OnFingerSwipe
		{
			add { Ensure(); onFingerSwipe += value; }
			remove { onFingerSwipe -= value; }
		}

		/// <summary>
		/// This frame's change in the distance between the first two fingers (1 when unchanged).
		/// </summary>
		public static float PinchScale
		{
			get { Ensure(); return pinchScale; }
		}

		/// <summary>
		/// This frame's turn of the line between the first two fingers, in degrees (counter-clockwise positive).
		/// </summary>
		public static float TwistDegrees
		{
			get { Ensure(); return twistDegrees; }
		}

		static void Ensure ()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("LeanTouch");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<LeanTouch>();
			}
		}

		void Update ()
		{
			Dictionary<int, Vector2> down = new Dictionary<int, Vector2>();
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					down[touch.fingerId] = touch.position;
				}
			}
			if (Input.touchCount == 0 && Input.GetMouseButton(0))
			{
				down[-1] = Input.mousePosition;
			}

			// Lifted fingers: a quick, long enough move is a swipe in its main direction.
			for (int i = fingers.Count - 1; i >= 0; i--)
			{
				LeanFinger finger = fingers[i];
				if (down.ContainsKey(finger.Index))
				{
					continue;
				}
				fingers.RemoveAt(i);
				Vector2 move = finger.ScreenPosition - finger.StartScreenPosition;
				if (finger.Age <= SwipeTime && move.magnitude >= SwipeDistance)
				{
					if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
					{
						finger.Direction = move.x < 0 ? SwipeDirection.Left : SwipeDirection.Right;
					}
					else
					{
						finger.Direction = move.y < 0 ? SwipeDirection.Down : SwipeDirection.Up;
					}
					if (onFingerSwipe != null)
					{
						onFingerSwipe(finger);
					}
				}
			}

			foreach (KeyValuePair<int, Vector2> point in down)
			{
				LeanFinger finger = fingers.Find(f => f.Index == point.Key);
				if (finger == null)
				{
					finger = new LeanFinger { Index = point.Key, StartScreenPosition = point.Value, ScreenPosition = point.Value };
					fingers.Add(finger);
				}
				else
				{
					finger.Age += Time.deltaTime;
				}
				finger.LastScreenPosition = finger.ScreenPosition;
				finger.ScreenPosition = point.Value;
			}

			pinchScale = 1f;
			twistDegrees = 0f;
			if (fingers.Count >= 2)
			{
				Vector2 last = fingers[1].LastScreenPosition - fingers[0].LastScreenPosition;
				Vector2 now = fingers[1].ScreenPosition - fingers[0].ScreenPosition;
				if (last.magnitude > 0f && now.magnitude > 0f)
				{
					pinchScale = now.magnitude / last.magnitude;
					twistDegrees = Mathf.DeltaAngle(Mathf.Atan2(last.y, last.x) * Mathf.Rad2Deg, Mathf.Atan2(now.y, now.x) * Mathf.Rad2Deg);
				}
			}
		}
	}
}
