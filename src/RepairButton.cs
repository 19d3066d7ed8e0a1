/*
 * A floating repair button over one damaged building slot. RepairPanel assigns index and calls
 * Show or Hide every frame. Show places the button at that slot's damage point and tweens its
 * scale up; Hide tweens it down and deactivates it at the end. The final scale is tweenScale
 * divided by the camera's pinchScale, which keeps it a constant size as the camera zooms. It
 * copies the camera rotation so it faces the view. A click raises RequestRepair with the index
 * only while visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class RepairButton : MonoBehaviour {
    [HideInInspector]
    public int index;
    private bool mVisible = false;
    private bool visible {
        get { return mVisible; }
        set {
            if (value == mVisible) {
                return;
            }
            if (value) {
                // Becoming visible makes the panel re-sort all buttons by depth.
                GetComponentInParent<RepairPanel>().Sort();
            }
            mVisible = value;
        }
    }
    private float mPinchScale = 1;
    private Vector3 mTweenScale = Vector3.one;
    void Awake() {
        // Starts at zero scale so the first Show grows from nothing.
        tweenScale = Vector3.zero;
        gameObject.SetActive(false);
    }
    void Start() {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }
    public void Show() {
        if (visible) {
            return;
        }
        transform.position = Global.selfIsland.transform.TransformPoint(Island.GetDamageConfig(Global.islandData.islandId, index)) + Vector3.up * 0.3f;
        visible = true;
        gameObject.SetActive(true);

        // Killing the running Hide tween keeps its OnComplete from deactivating a button that was
        // just shown again.
        HOTween.Kill(this);
        HOTween.To(this, 0.3f, new TweenParms().Prop("tweenScale", Vector3.one).Ease(EaseType.EaseOutQuad));
    }
    public void Hide() {
        if (!visible) {
            return;
        }
        visible = false;

        HOTween.Kill(this);
        HOTween.To(this, 0.3f, new TweenParms().Prop("tweenScale", Vector3.zero).Ease(EaseType.EaseOutQuad).OnComplete(OnHideComplete));
    }
    private void OnHideComplete() {
        gameObject.SetActive(false);
    }
    void LateUpdate() {
        if (transform.eulerAngles != Global.camera.transform.eulerAngles) {
            transform.eulerAngles = Global.camera.transform.eulerAngles;
        }
        pinchScale = Global.camera.pinchScale;
    }
    private void OnClick() {
        if (!visible) {
            return;
        }
        EventCenter.Invoke("RequestRepair", index);
    }
    public Vector3 tweenScale {
        get { return mTweenScale; }
        set {
            if (mTweenScale == value) {
                return;
            }
            mTweenScale = value;
            // Example: tweenScale 1 with pinchScale 2 gives localScale 0.5.
            transform.localScale = mTweenScale / mPinchScale;
        }
    }
    public float pinchScale {
        get { return mPinchScale; }
        set {
            if (mPinchScale == value) {
                return;
            }
            mPinchScale = value;
            transform.localScale = mTweenScale / mPinchScale;
        }
    }
}
