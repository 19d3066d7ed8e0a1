/*
 * Drives the main camera between game views by pairing an Animator, held at speed zero while idle,
 * with a status value that listeners receive through EventCenter. Play is a coroutine. It waits
 * for any running shake, animator toggle or focus move and eases back twist and pinch. It then
 * fires an animator trigger, sets an intermediate status and waits until a PauseAnimation call
 * stops the animator and records the settled status. While the status is Island the animator is
 * switched off, so LateUpdate can orbit the camera around the player's island from touch twists
 * and zoom it by pinches. Follow, StopFollow and FollowBack parent the camera to a target, record
 * its path each frame and replay that path in reverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Lean;
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : MonoBehaviour
{
	/// <summary>
	/// Animator parameter names; Play and PauseAnimation pass the same strings as literals.
	/// </summary>
	private class Parameters
	{
		public const string Play = "Play";

		public const string ToPlay = "ToPlay";

		public const string ToIsland = "ToIsland";

		public const string ToAttack = "ToAttack";

		public const string ToSteal = "ToSteal";

		public const string StealIndex = "StealIndex";

		public const string ToNewIsland = "ToNewIsland";

		public const string ToFriendsIsland = "ToFriendsIsland";

		public const string Island2Pet = "Island2Pet";

		public const string Pet2Island = "Pet2Island";
	}

	private CameraStatus mStatus = CameraStatus.Play;

	/// <summary>
	/// Status held before the latest change through the status setter; PauseAnimation reads it to
	/// tell a return from Pet.
	/// </summary>
	private CameraStatus mPreviousStatus;

	/// <summary>
	/// Target of the latest Play request; a repeated request for the same target only waits for
	/// status to reach it, except NewIsland, which always proceeds.
	/// </summary>
	private CameraStatus mDestStatus = CameraStatus.Play;

	private Animator animator;

	private Camera cameraComponent;

	private Shaker shaker;

	/// <summary>
	/// Animator state saved when the animator is disabled, so that re-enabling resumes that state
	/// at the same normalized time.
	/// </summary>
	private AnimatorStateInfo currentStateInfo;

	/// <summary>
	/// One-based value sent to the StealIndex animator integer; StealToPlay sets the animator value
	/// back to zero.
	/// </summary>
	private int stealIndex;

	[HideInInspector]
	public bool stealing;

	/// <summary>
	/// Last value given to PauseAnimation, used to ignore a repeated pause for the same status.
	/// </summary>
	private CameraStatus mPreviousPauseStatus;

	/// <summary>
	/// Camera position captured on the first entry to Island; every focus move returns here.
	/// </summary>
	private Vector3 positionForIsland;

	/// <summary>
	/// Offset from a focused point to the camera position used while focusing, computed once in
	/// Awake.
	/// </summary>
	private Vector3 focusRelativPosition;

	private Coroutine focusCoroutine;

	private Tweener focusTweener;

	private bool mTwistEnabled;

	private Vector3 initialEulerAngles;

	private float mTwistDegrees;

	/// <summary>
	/// -1 marks that the orbit has not been captured yet; the status setter fills it in on the
	/// first entry to Island.
	/// </summary>
	private float initialTwistDegrees = -1f;

	/// <summary>
	/// At 180 or more the twist wraps around freely; below that it is clamped to this many degrees
	/// either side of the start angle.
	/// </summary>
	private float twistDegreesRange = 180f;

	private float twistRadius;

	private Vector3 twistCenter;

	private bool mPinchEnabled;

	private float mPinchScale = 1f;

	private float initialFieldOfView;

	/// <summary>
	/// Frame of the last twist or pinch input; SwipeValidTest ignores right swipes within five
	/// frames of it, so a two-finger gesture does not also leave the island view.
	/// </summary>
	private int twistOrPinchFrameCount;

	/// <summary>
	/// True while TwistAndPitchBack is easing the view back; it blocks new touch input and a second
	/// easing.
	/// </summary>
	private bool twistAndPinchBacking;

	private const float twistBackMaxDuration = 1f;

	private const float maxPinchScale = 1.5f;

	private const float minPinchScale = 0.75f;

	private const float pinchBackMaxDuration = 0.5f;

	private Vector3 petPosition;

	private Vector3 petEulerAngles;

	private Vector3 petHatchPosition;

	private Vector3 petHatchEulerAngles;

	/// <summary>
	/// Set by Shake and EnableAnimator while they run; Play waits for it to clear.
	/// </summary>
	private bool busy;

	private Transform followTarget;

	/// <summary>
	/// Camera positions and angles recorded each LateUpdate while following, replayed in reverse by
	/// FollowBack.
	/// </summary>
	private List<Vector3> followPositionMap = new List<Vector3>();

	private List<Vector3> followeulerAnglesMap = new List<Vector3>();

	public bool focusing => focusCoroutine != null;

	public bool cameraEnabled
	{
		get
		{
			return cameraComponent.enabled;
		}
		set
		{
			cameraComponent.enabled = value;
		}
	}

	public bool animatorEnabled
	{
		get
		{
			return animator.enabled;
		}
		set
		{
			// Disabling stores the current state; enabling cross-fades with zero duration into
			// that stored state at its stored normalized time, so the animation resumes where it
			// stopped instead of restarting.
			if (animatorEnabled != value)
			{
				if (value)
				{
					animator.enabled = true;
					animator.CrossFade(currentStateInfo.shortNameHash, 0f, 0, currentStateInfo.normalizedTime);
				}
				else
				{
					currentStateInfo = animator.GetCurrentAnimatorStateInfo(0);
					animator.enabled = false;
				}
			}
		}
	}

	public CameraStatus destStatus => mDestStatus;

	public CameraStatus previousStatus => mPreviousStatus;

	public CameraStatus status
	{
		get
		{
			return mStatus;
		}
		set
		{
			// Only a real change updates mPreviousStatus and broadcasts CameraStatus. Entering
			// Island hides the wheel, captures the orbit once and disables the animator a frame
			// later, so the transform can be driven by touch.
			if (value != mStatus)
			{
				if (value == CameraStatus.Island)
				{
					EventCenter.Invoke("WheelActive", false);
					if (initialTwistDegrees == -1f)
					{
						// The orbit is measured on the XZ plane around the self island's position,
						// taking the current camera position as the start angle.
						twistCenter = Global.selfIsland.transform.position;
						Vector3 offset = base.transform.position - twistCenter;
						twistRadius = new Vector2(offset.x, offset.z).magnitude;
						// For example, an offset of x=0, z=10 gives 90 degrees at radius 10.
						mTwistDegrees = Mathf.Rad2Deg * Mathf.Atan2(offset.z, offset.x);
						initialTwistDegrees = mTwistDegrees;
						initialEulerAngles = base.transform.eulerAngles;
						positionForIsland = base.transform.position;
					}
					StartCoroutine(EnableAnimator(false));
				}
				mPreviousStatus = mStatus;
				mStatus = value;
				EventCenter.Invoke("CameraStatus", mStatus);
			}
		}
	}

	public float twistDegrees
	{
		get
		{
			return mTwistDegrees;
		}
		set
		{
			if (twistDegreesRange >= 180f)
			{
				// With full range, values more than 180 from the start are folded back into start
				// ±180; for example, start 90 and value 300 give 210 % 360 + 90 = 300, then minus
				// 360 gives -60.
				if (value - initialTwistDegrees > 180f || value - initialTwistDegrees < -180f)
				{
					value = (value - initialTwistDegrees) % 360f + initialTwistDegrees;
					if (value - initialTwistDegrees > 180f)
					{
						value -= 360f;
					}
					else if (value - initialTwistDegrees < -180f)
					{
						value += 360f;
					}
				}
			}
			else
			{
				value = Mathf.Clamp(value, initialTwistDegrees - twistDegreesRange, initialTwistDegrees + twistDegreesRange);
			}
			// A new angle moves the camera onto the circle and yaws it by the opposite of the
			// angle change; for example, starting at 90, a twist to 60 adds 30 degrees to the Y
			// rotation.
			if (mTwistDegrees != value)
			{
				mTwistDegrees = value;
				Vector3 zero = Vector3.zero;
				zero.x = twistRadius * Mathf.Cos(Mathf.Deg2Rad * mTwistDegrees) + twistCenter.x;
				zero.z = twistRadius * Mathf.Sin(Mathf.Deg2Rad * mTwistDegrees) + twistCenter.z;
				base.transform.position = zero;
				base.transform.eulerAngles = initialEulerAngles + (initialTwistDegrees - mTwistDegrees) * Vector3.up;
			}
		}
	}

	public float pinchScale
	{
		get
		{
			return mPinchScale;
		}
		set
		{
			// Scale is clamped to 0.75..1.5 and divides the starting field of view, so 1.5 narrows
			// it to two thirds and 0.75 widens it by a third.
			value = Mathf.Clamp(value, minPinchScale, maxPinchScale);
			if (mPinchScale != value)
			{
				mPinchScale = value;
				cameraComponent.fieldOfView = initialFieldOfView / mPinchScale;
			}
		}
	}

	private void Awake()
	{
		animator = GetComponent<Animator>();
		shaker = GetComponent<Shaker>();
		// Speed zero holds the animator still until Play starts a transition.
		animator.speed = 0f;
		currentStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		float focusDistance = 2.5f;
		float focusAngle = 20f;
		// Puts the camera 2.5 units back along a direction 20 degrees off the Z axis and 1.6 units
		// up from a focused point, about (-0.86, 1.6, -2.35).
		focusRelativPosition = new Vector3((0f - focusDistance) * Mathf.Sin(Mathf.Deg2Rad * focusAngle), 1.6f, (0f - focusDistance) * Mathf.Cos(Mathf.Deg2Rad * focusAngle));
		cameraComponent = GetComponent<Camera>();
		initialFieldOfView = cameraComponent.fieldOfView;
		Global.camera = this;
		// The camera starts switched off; cameraEnabled turns it on.
		cameraEnabled = false;
	}

	private void LateUpdate()
	{
		if (followTarget != null)
		{
			// Records the pose after the frame's movement while following, for FollowBack to
			// replay.
			followPositionMap.Add(base.transform.position);
			followeulerAnglesMap.Add(base.transform.eulerAngles);
		}
		// Touch orbit and zoom run only in the settled island view, with no popup, no easing back
		// and no focus move in progress.
		if (status == CameraStatus.Island && !Global.isPopup && !twistAndPinchBacking && focusCoroutine == null)
		{
			if (mPinchEnabled && LeanTouch.PinchScale != 1f)
			{
				twistOrPinchFrameCount = Time.frameCount;
				// Half of each frame's pinch change is applied: a pinch of 1.1 multiplies the
				// scale by 1.05.
				pinchScale *= 1f + (LeanTouch.PinchScale - 1f) * 0.5f;
			}
			if (mTwistEnabled && LeanTouch.TwistDegrees != 0f)
			{
				twistOrPinchFrameCount = Time.frameCount;
				twistDegrees -= LeanTouch.TwistDegrees;
			}
		}
	}

	private void OnDisable()
	{
		// Listeners are added in AddLitener rather than OnEnable, so AddLitener has to be called
		// again after the component is re-enabled.
		EventCenter.RemoveListener("Play", OnPlay);
		EventCenter.RemoveListener("Island", OnIsland);
		LeanTouch.OnFingerSwipe -= OnFingerSwipe;
	}

	public void AddLitener()
	{
		EventCenter.AddListener("Play", OnPlay);
		EventCenter.AddListener("Island", OnIsland);
		LeanTouch.OnFingerSwipe += OnFingerSwipe;
	}

	public void OnFingerSwipe(LeanFinger finger)
	{
		// Left swipes move Play to Island and Island to Pet; right swipes move Island to Play and
		// Pet to Island. The Play and Island changes go through EventCenter, so other listeners
		// see them too.
		if (!Global.isPopup && SwipeValidTest(finger) && NewbieGuide.SwipeValidTest(finger))
		{
			switch (finger.Direction)
			{
			case SwipeDirection.Left:
				if (status == CameraStatus.Play)
				{
					EventCenter.Invoke("Island");
				}
				if (status == CameraStatus.Island)
				{
					StartCoroutine(Play(CameraStatus.Pet));
				}
				break;
			case SwipeDirection.Right:
				if (status == CameraStatus.Island)
				{
					EventCenter.Invoke("Play");
				}
				if (status == CameraStatus.Pet)
				{
					StartCoroutine(Play(CameraStatus.Island));
				}
				break;
			}
		}
	}

	private bool SwipeValidTest(LeanFinger finger)
	{
		// Only right swipes in the island view are filtered, since those are the ones that leave
		// it.
		if (finger.Direction == SwipeDirection.Right && status == CameraStatus.Island && (Time.frameCount - twistOrPinchFrameCount < 5 || focusCoroutine != null))
		{
			return false;
		}
		return true;
	}

	private void OnPlay(object args)
	{
		if (status == CameraStatus.Island)
		{
			StartCoroutine(Play(CameraStatus.Play));
		}
	}

	private void OnIsland(object args)
	{
		if (status == CameraStatus.Play && !WheelButton.IsWheeling())
		{
			StartCoroutine(Play(CameraStatus.Island));
		}
	}

	/// <summary>
	/// Waits in turn for the delay, then for Shake or EnableAnimator to finish and the animator to
	/// be idle, then in Island for any focus move and the twist and pinch easing, before it fires a
	/// transition.
	/// </summary>
	public IEnumerator Play(CameraStatus destStatus, float delay = 0f)
	{
		// A repeated request for the current target only waits for it; NewIsland is exempt so that
		// it can be replayed.
		if (destStatus != CameraStatus.NewIsland && mDestStatus == destStatus)
		{
			while (status != destStatus)
			{
				yield return null;
			}
			yield break;
		}
		mDestStatus = destStatus;
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		while (busy || animator.speed != 0f)
		{
			yield return null;
		}
		if (status == CameraStatus.Island)
		{
			while (focusCoroutine != null)
			{
				yield return null;
			}
			yield return StartCoroutine(TwistAndPitchBack());
		}
		if (!animator.enabled)
		{
			// The animator is re-enabled at the end of the frame, resuming its saved state.
			yield return new WaitForEndOfFrame();
			animatorEnabled = true;
		}
		CameraStatus newStatus = CameraStatus.None;
		switch (destStatus)
		{
			case CameraStatus.Play:
				// Only from Steal is the ToPlay trigger fired; from other states the status
				// changes and the speed is restored without a trigger here.
				if (status == CameraStatus.Steal)
				{
					animator.SetTrigger("ToPlay");
				}
				newStatus = CameraStatus.ToPlay;
				EventCenter.Invoke("WheelActive", true);
				break;
			case CameraStatus.Island:
				if (status == CameraStatus.Pet)
				{
					newStatus = CameraStatus.Pet2Island;
					animator.SetTrigger("Pet2Island");
				}
				else
				{
					newStatus = CameraStatus.ToIsland;
					animator.SetTrigger("ToIsland");
				}
				break;
			case CameraStatus.Attack:
				newStatus = CameraStatus.ToAttack;
				animator.SetTrigger("ToAttack");
				break;
			case CameraStatus.Steal:
				newStatus = CameraStatus.ToSteal;
				animator.SetTrigger("ToSteal");
				AudioPlayer.Play(new AudioParms("FlyToOtherIsland.mp3").Delay(1.5f));
				break;
			case CameraStatus.StealSelected:
				// StealSelected uses the StealIndex integer set by SetStealIndex instead of a
				// trigger.
				stealing = true;
				newStatus = CameraStatus.ToStealSelected;
				animator.SetInteger("StealIndex", stealIndex);
				break;
			case CameraStatus.NewIsland:
				if (status != CameraStatus.NewIsland)
				{
					animator.SetTrigger("ToNewIsland");
				}
				newStatus = CameraStatus.NewIsland;
				break;
			case CameraStatus.ToFriendIsland:
				if (status != CameraStatus.FriendIsland)
				{
					animator.SetTrigger("ToFriendsIsland");
				}
				newStatus = CameraStatus.ToFriendIsland;
				break;
			case CameraStatus.Pet:
				// Pet can only be reached from Island; otherwise the request ends with no status
				// change, though mDestStatus already holds Pet.
				if (status != CameraStatus.Island)
				{
					yield break;
				}
				animator.SetTrigger("Island2Pet");
				newStatus = CameraStatus.Island2Pet;
				break;
		}
		// newStatus stays None (0) for a target with no case, which logs an error and leaves the
		// animator stopped.
		if (newStatus != 0)
		{
			// The transition sound plays unless the camera is leaving NewIsland.
			if (status != CameraStatus.NewIsland && (status != CameraStatus.NewIsland || newStatus != CameraStatus.ToPlay))
			{
				AudioPlayer.Play("Transition.mp3");
			}
			status = newStatus;
			// Speed 1 runs the transition; the loop below then waits until PauseAnimation sets it
			// back to zero.
			animator.speed = 1f;
		}
		else
		{
			Debug.LogError("Invalid param.");
		}
		while (animator.speed != 0f)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Ends a transition by stopping the animator and setting the settled status. A repeated call
	/// for the same status is ignored, except for NewIsland.
	/// </summary>
	public void PauseAnimation(CameraStatus value)
	{
		if (mPreviousPauseStatus == value && value != CameraStatus.NewIsland)
		{
			Debug.Log("Pause again.");
			return;
		}
		mPreviousPauseStatus = value;
		if (value == CameraStatus.Play)
		{
			animator.SetTrigger("Play");

		}
		else if (value == CameraStatus.Island && previousStatus == CameraStatus.Pet)
		{
			// On a return from Pet, the animator jumps straight into the ToIsland state at
			// normalized time 0.51.
			animator.CrossFade("ToIsland", 0f, 0, 0.51f);

		}
		animator.speed = 0f;
		status = value;
	}

	public void StealToPlay()
	{
		stealing = false;
		animator.SetInteger("StealIndex", 0);
	}

	public void SetStealIndex(int stealIndex)
	{
		// Stored one higher than the given index; StealToPlay resets the animator value to zero.
		this.stealIndex = stealIndex + 1;
	}

	public void StealSeparateHead()
	{
		EventCenter.Invoke("StealSeparateHead");
	}

	/// <summary>
	/// Freezes the animator in its saved state while the Shaker moves the camera, and keeps busy
	/// set so Play waits.
	/// </summary>
	public IEnumerator Shake(float duration)
	{
		busy = true;
		animatorEnabled = false;
		shaker.Shake();
		yield return new WaitForSeconds(duration);
		shaker.Stop();
		if (animatorEnabled)
		{
			yield return new WaitForEndOfFrame();
			animatorEnabled = true;
		}
		busy = false;
	}

	/// <summary>
	/// Tweens pinchScale to 1 and twistDegrees back to the start angle through their setters, in
	/// time proportional to the distance. For example, a twist 90 degrees off with range 180 takes
	/// 0.5 s, and a pinch of 1.5 takes 0.5 × 1 = 0.5 s.
	/// </summary>
	public IEnumerator TwistAndPitchBack()
	{
		if (twistAndPinchBacking || status != CameraStatus.Island)
		{
			yield break;
		}
		twistAndPinchBacking = true;
		float pinchDuration = 0f;
		Tweener pinchTweener = null;
		if (pinchScale != 1f)
		{
			float pinchDurationPerScale = pinchBackMaxDuration / Mathf.Max(0.5f, 0.25f);
			pinchDuration = Mathf.Abs(pinchScale - 1f) * pinchDurationPerScale;
			// HOTween finds the property by its name string, so renaming pinchScale or
			// twistDegrees breaks these tweens.
			pinchTweener = HOTween.To(this, pinchDuration, "pinchScale", 1);
		}
		float twistDuration = 0f;
		Tweener twistTweener = null;
		if (twistDegrees != initialTwistDegrees)
		{
			float twistDurationPerDegree = twistBackMaxDuration / twistDegreesRange;
			twistDuration = Mathf.Abs(twistDegrees - initialTwistDegrees) * twistDurationPerDegree;
			twistTweener = HOTween.To(this, twistDuration, "twistDegrees", initialTwistDegrees);
		}
		// Returns only after both tweens have finished.
		while ((pinchTweener != null && !pinchTweener.isComplete) || (twistTweener != null && !twistTweener.isComplete))
		{
			yield return null;
		}
		twistAndPinchBacking = false;
	}

	/// <summary>
	/// Disables the animator and parents the camera to the target so it moves with it; LateUpdate
	/// records the path until StopFollow.
	/// </summary>
	public void Follow(Transform target)
	{
		animatorEnabled = false;
		followTarget = target;
		base.transform.SetParent(followTarget);
	}

	public void StopFollow()
	{
		// Detaching keeps the camera's world pose; the recorded path stays for FollowBack.
		base.transform.SetParent(null);
		followTarget = null;
	}

	public IEnumerator FollowBack()
	{
		// Reverses the recorded path for MoveByMap and clears the lists for the next follow, then
		// re-enables the animator at the end of the frame.
		Vector3[] positionMap = followPositionMap.ToArray();
		Vector3[] eulerAnglesMap = followeulerAnglesMap.ToArray();
		Array.Reverse(positionMap);
		Array.Reverse(eulerAnglesMap);
		followPositionMap.Clear();
		followeulerAnglesMap.Clear();
		yield return StartCoroutine(new MoveByMap(base.transform, positionMap, eulerAnglesMap, false));
		yield return new WaitForEndOfFrame();
		animatorEnabled = true;
	}

	/// <summary>
	/// Works only in the island view. A new focus replaces any running one by stopping its
	/// coroutine and killing its tween and all tweens on the transform.
	/// </summary>
	public void Focus(Vector3 position, float duration)
	{
		if (status == CameraStatus.Island)
		{
			if (focusCoroutine != null)
			{
				StopCoroutine(focusCoroutine);
				focusCoroutine = null;
			}
			if (focusTweener != null)
			{
				focusTweener.Kill();
				focusTweener = null;
			}
			HOTween.Kill(base.transform);
			focusCoroutine = StartCoroutine(FocusRoutine(position, duration));
		}
	}

	private IEnumerator FocusRoutine(Vector3 position, float duration)
	{
		// Before moving, eases twist and pinch back to their start values, starting the easing if
		// none is running.
		while (pinchScale != 1f || twistDegrees != initialTwistDegrees)
		{
			if (!twistAndPinchBacking)
			{
				StartCoroutine(TwistAndPitchBack());
			}
			yield return null;
		}
		float averageSpeed = 5f;
		Vector3 focusPosition = position + focusRelativPosition;
		float toDuration = 0f;
		if (focusPosition != base.transform.position)
		{
			// Travel runs at 5 units per second; for example, 10 units take 2 s.
			toDuration = Mathf.Abs((base.transform.position - focusPosition).magnitude / averageSpeed);
			focusTweener = HOTween.To(base.transform, toDuration, new TweenParms().Prop("position", focusPosition).Ease(EaseType.EaseInOutSine));
			while (!focusTweener.isComplete)
			{
				yield return null;
			}
		}
		float backDuration = Mathf.Abs((positionForIsland - focusPosition).magnitude / averageSpeed);
		// The return is delayed so that the stay, counted from the start of the move, lasts
		// duration; for example, duration 3 with a 2 s move holds for 1 s.
		focusTweener = HOTween.To(base.transform, backDuration, new TweenParms().Prop("position", positionForIsland).Delay(duration - toDuration).Ease(EaseType.EaseInOutSine));
		while (!focusTweener.isComplete)
		{
			yield return null;
		}
		focusTweener = null;
		focusCoroutine = null;
		// BuildComplete is sent only when a focus runs to its end, not when Focus replaces it.
		EventCenter.Invoke("BuildComplete");
	}

	/// <summary>
	/// Applies the change after the end of the next frame with busy set, so Play does not start a
	/// transition in between.
	/// </summary>
	public IEnumerator EnableAnimator(bool value)
	{
		busy = true;
		yield return null;
		yield return new WaitForEndOfFrame();
		animatorEnabled = value;
		busy = false;
	}

	public void WheelChangeFocus()
	{
		animator.Play("PlayToWheelChange");
	}
}
