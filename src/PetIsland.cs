/*
 * Moves the pet island and its two children, the land and the pet, between shown and sunken
 * heights, and slides it and the player's island when the camera changes view. Show and Hide share
 * one tweener: each flips mVisible first, waits out a running tween, then tweens positionY over
 * 0.8 seconds, giving up if the opposite call flips visibility meanwhile. LateUpdate re-layers
 * both children when the island crosses the undersea depth. Camera events also open or hide the
 * pet UI and toggle the main UI.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

public class PetIsland : MonoBehaviour {

	private GameObject mLand;
	private GameObject mPet;

	private Tweener tweener;

	private Vector3 islandPosition;
	private float showPositionY;
	private float hidePositionY;

	// true: 可见; false: 不可见
	private bool mVisible = true;

	// true: 在水下;false: 在水上
	private bool mUndersea = false;

	// 宠物岛岛屿视口处的宠物岛x坐标
	private float petViewPositionX;

	// 游戏岛岛屿视口处的宠物岛x坐标
	private float islandViewPositionX;

	void Awake() {
		Global.petIsland = this;

		showPositionY = transform.position.y;
		hidePositionY = showPositionY - 2f;

		islandViewPositionX = transform.position.x;
		// X that puts the island on the camera's line of sight at this yaw: x = tan(yaw) * z, e.g.
		// yaw 45° and z 10 give x 10.
		petViewPositionX = Mathf.Tan(Mathf.Deg2Rad * transform.localEulerAngles.y) * transform.position.z;
	}

	void Start() {
		// Base position of the player island; the Island2Pet slide offsets it by (-2, 0, 2) and
		// Pet2Island returns it here.
		islandPosition = Global.selfIsland.transform.position;
	}

	void OnEnable() {
		EventCenter.AddListener("CameraStatus", OnCameraChanged);
	}

	void OnDisable() {
		EventCenter.RemoveListener("CameraStatus", OnCameraChanged);
	}

	void LateUpdate() {
		// Below -4.2 the island counts as undersea; the setter only re-layers the children when
		// this state changes.
		undersea = transform.position.y < -4.2f;
	}

	void OnCameraChanged(object args) {
		CameraStatus status = (CameraStatus)args;
		if (status == CameraStatus.Island2Pet || status == CameraStatus.Pet2Island) {
			var endPosition = transform.position;
			endPosition.x = status == CameraStatus.Island2Pet ? petViewPositionX : islandViewPositionX;

			HOTween.To(transform, 0.8f, new TweenParms()
				.Prop("position", endPosition)
			);

			HOTween.To(Global.selfIsland.transform, 0.8f, new TweenParms()
				.Prop("position", islandPosition + (status == CameraStatus.Island2Pet ? new Vector3(-2, 0, 2) : Vector3.zero))
			);
		}

		if (status == CameraStatus.Pet && NewbieGuide.isPetGuided) {
			StartCoroutine(UIPet.Show());
			var form = new WWWForm();
			form.AddField("type", "pet");
			form.AddField("subType", "open");
			HTTP.Submit("report/unity/", form);
		}
		else if (status == CameraStatus.Pet2Island) {
			UIPet.Hide();
		}

		if (status == CameraStatus.Island2Pet) {
			Utils.SetMainUIActive(false);
		}
		else if (status == CameraStatus.Island && Global.camera.previousStatus == CameraStatus.Pet2Island) {
			Utils.SetMainUIActive(true);
		}
	}

	public IEnumerator Show(bool animation) {
		if (mVisible) {
			yield break;
		}
		mVisible = true;

		if (animation) {

			// Waits for a running tween; if Hide is called meanwhile, mVisible turns false and
			// this call gives up.
			while (tweener != null && !tweener.isComplete) {
				if (!mVisible) {
					yield break;
				}

				yield return 0;
			}

			// HOTween finds positionY by name, so renaming that property breaks the tween.
			tweener = HOTween.To(this, 0.8f, new TweenParms()
				.Prop("positionY", showPositionY)
				.Ease(EaseType.EaseOutSine)
			);

			while (tweener != null && !tweener.isComplete) {
				yield return 0;
			}
		}
		else {
			// Killing the running tween keeps it from overwriting the position set below.
			if (tweener != null) {
				HOTween.Kill(tweener);
			}
			positionY = showPositionY;
		}

		tweener = null;
	}

	public IEnumerator Hide(bool animation) {
		if (!mVisible) {
			yield break;
		}
		mVisible = false;

		if (animation) {

			while (tweener != null && !tweener.isComplete) {
				if (mVisible) {
					yield break;
				}

				yield return 0;
			}

			tweener = HOTween.To(this, 0.8f, new TweenParms()
				.Ease(EaseType.EaseInSine)
				.Prop("positionY", hidePositionY)
			);

			while (tweener != null && !tweener.isComplete) {
				yield return 0;
			}
		}
		else {
			if (tweener != null) {
				HOTween.Kill(tweener);
			}
			positionY = hidePositionY;
		}

		tweener = null;
	}

	public bool visible { get { return mVisible; } }

	bool undersea {

		get { return mUndersea; }

		set {
			if (mUndersea == value) {

				return;

			}
			mUndersea = value;

			SetLayer(mLand);
			SetLayer(mPet);

		}

	}

	public float positionY {

		get { return transform.position.y; }

		set {

			transform.position = new Vector3(transform.position.x, value, transform.position.z);

		}

	}

	void SetLayer(GameObject go) {

		Utils.SetMeshLayer(go, mUndersea ? "Undersea" : "Island");

	}

	public GameObject land {
		get { return mLand; }
		set {
			mLand = value;
			if (mLand != null) {
				// worldPositionStays false keeps the prefab's local transform relative to the
				// island.
				mLand.transform.SetParent(transform, false);
			}
		}
	}

	public GameObject pet {
		get { return mPet; }
		set {
			mPet = value;
			if (mPet != null) {
				mPet.transform.SetParent(transform, false);
			}
		}
	}
}
