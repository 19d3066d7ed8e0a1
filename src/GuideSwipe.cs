/*
 * Shows a swipe hint after a delay. Show records a future show time and turns the content to face
 * left or right, and Update activates the content each frame once that time has passed. Hide sets
 * the time to float.MaxValue, which hidden also tests. The visible setter toggles the object only
 * when the state changes.
 */
using UnityEngine;

public class GuideSwipe : MonoBehaviour {
    public Transform content;
    private bool mVisible;
    private float showTime = float.MaxValue;

    private void Awake() {
        content.gameObject.SetActive(false);
    }

    private void Update() {
        visible = Time.time > showTime;
    }

    public void Show(bool isLeft, float delay = 0) {
        this.isLeft = isLeft;
        showTime = Time.time + delay;
    }

    public void Hide() {
        showTime = float.MaxValue;
    }

    public bool hidden {
        get {
            return showTime == float.MaxValue;
        }
    }

    public bool isLeft {
        set {
            content.localEulerAngles = Vector3.up * (value ? 0 : 180);
        }
    }

    private bool visible {
        get {
            return mVisible;
        }

        set {
            if (mVisible == value) {
                return;
            }

            mVisible = value;
            content.gameObject.SetActive(mVisible);
        }
    }
}
