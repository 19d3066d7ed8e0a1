/*
 * Card for a steal target. Setting data fills the crown, nick and head picture, then restores the
 * object's earlier active state. Show pops the card in from a tenth of its scale while spinning a
 * quarter turn back to upright; for a cash king it also shows the panel's effect. Hide reverses
 * the animation, hides the effect and deactivates the card when the rotation tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
public class StealUser : MonoBehaviour {
    public GameObject crown;
    public Text nick;
    private StealData mData;
    private Vector3 showScale;
    void Awake() {
        showScale = transform.localScale;
        gameObject.SetActive(false);
    }
    public StealData data {
        get { return mData; }
        set {
            mData = value;
            if (mData != null) {
                // BroadcastMessage reaches only active objects, so the card is switched on for the
                // call and then restored.
                bool active = gameObject.activeSelf;
                gameObject.SetActive(true);
                crown.SetActive(mData.cashKing);
                nick.text = mData.name;
                gameObject.BroadcastMessage("updateData", Utils.Hash("head", mData.head > 0 ? "head/" + mData.head : mData.platformHeadURL));    
                gameObject.SetActive(active);
            }
        }
    }
    public void Show() {
        transform.localScale = showScale * 0.1f;
        rotation = 0.25f;
        gameObject.SetActive(true);
        HOTween.Kill(transform);
        HOTween.Kill(this);
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", showScale));
        HOTween.To(this, 0.5f, new TweenParms().Prop("rotation", 0));

        // Show reads data, so data must be assigned before the first Show.
        if (data.cashKing) {
            transform.parent.GetComponent<StealUserPanel>().ShowEffect();
        }
    }
    public void Hide() {
        if (!gameObject.activeSelf) {
            return;
        }
        HOTween.Kill(transform);
        HOTween.Kill(this);
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", showScale * 0.1f));
        HOTween.To(this, 0.3f, new TweenParms().Prop("rotation", 0.25f).OnComplete(HideInternal));

        transform.parent.GetComponent<StealUserPanel>().HideEffect();
    }
    private void HideInternal() {
        gameObject.SetActive(false);
    }
    private float mRotation;
    public float rotation {
        get { return mRotation; }
        set {
            if (mRotation == value) {
                return;
            }
            mRotation = value;
            // rotation is in turns: 0.25 gives 90 degrees about z.
            transform.localEulerAngles = Vector3.forward * mRotation * 360;
        }
    }
}
