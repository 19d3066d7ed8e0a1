/*
 * Shows an attack target's nickname and head in a container that spins and scales in or out
 * through HOTween tweens, optionally after a fading shield or pet image. The rotation property is
 * what the tweens animate: it stores a fraction of a turn and writes it to the container's z
 * angle, so 0.25 is 90 degrees. Show and Hide each kill the running tweens on the container and on
 * this component before starting new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class AttackTargetUser : MonoBehaviour {
	public Transform container;
	public Transform shield;
	public Transform pet;
	public Text nick;
	private AttackTargetData mData;
	private Vector3 showScale;
	private float mRotation;

	void Awake() {
		// The scale set in the editor is kept as the full size that Show grows to.
		showScale = transform.localScale;
		container.gameObject.SetActive(false);
		shield.gameObject.SetActive(false);
		pet.gameObject.SetActive(false);
	}

	public AttackTargetData data {
		get {
			return mData;
		}
		set {
			mData = value;
			if (null != mData) {
				// The container is switched on briefly so the broadcast reaches its children even
				// while hidden, then restored to its prior state.
				bool visible = container.gameObject.activeSelf;
				container.gameObject.SetActive(true);
				nick.text = mData.nick;
				// A positive head number becomes a "head/" path; otherwise the head URL is sent.
				gameObject.BroadcastMessage("updateData", Utils.Hash("head", mData.head > 0 ? "head/" + mData.head : mData.headUrl));
				container.gameObject.SetActive(visible);
			}
		}
	}

	public void Show(bool isShowShield = false, bool isPet = false) {
		float showShieldDuration = 2f;

		container.localScale = showScale * 0.1f;
		rotation = 0.25f;
		HOTween.Kill(container);
		HOTween.Kill(this);
		// With showShieldDuration 2, the image fades in over 0.6 s and fades out over 1.8 s
		// starting at 1.2 s, and the grow and unspin also wait 1.2 s.
		if (isShowShield) {
			(isPet ? pet : shield).gameObject.SetActive(true);
			(isPet ? pet : shield).GetComponent<Image>().color = new Vector4(1, 1, 1, 0);
			HOTween.To((isPet ? pet : shield).GetComponent<Image>(), showShieldDuration * 0.3f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
			HOTween.To((isPet ? pet : shield).GetComponent<Image>(), showShieldDuration * 0.9f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Delay(showShieldDuration * 0.6f));
		}
		// This overrides the 0.1 scale set above, so the grow always starts from zero.
		container.localScale = Vector3.zero;
		container.gameObject.SetActive(true);
		HOTween.To(container, 0.5f, new TweenParms().Prop("localScale", showScale).Delay(isShowShield ? showShieldDuration * 0.6f : 0f));
		HOTween.To(this, 0.5f, new TweenParms().Prop("rotation", 0).Delay(isShowShield ? showShieldDuration * 0.6f : 0f));
	}

	public void Hide() {
		if (!container.gameObject.activeSelf)
			return;
		HOTween.Kill(container);
		HOTween.Kill(this);
		HOTween.To(container, 0.3f, new TweenParms().Prop("localScale", showScale * 0.1f));
		// Only the rotation tween's completion deactivates the objects; both tweens last 0.3 s.
		HOTween.To(this, 0.3f, new TweenParms().Prop("rotation", 0.25f).OnComplete(OnHideComplete));
	}

	private void OnHideComplete() {
		container.gameObject.SetActive(false);
		shield.gameObject.SetActive(false);
		pet.gameObject.SetActive(false);
	}

	public float rotation {
		get {
			return mRotation;
		}
		set {
			if (mRotation == value)
				return;
			mRotation = value;
			container.localEulerAngles = Vector3.forward * mRotation * 360;
		}
	}
}
