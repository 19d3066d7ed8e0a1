/*
 * Shield bubble around the island or a building. TransformScale places and sizes it from a
 * building's MiniShield, or centres it at scale 1 otherwise. PlayFlicker runs the child animator
 * for 2 seconds. With autoActive it also turns the shield on for the flicker and off afterwards. A
 * nonzero breakPosition shows the break mark turned toward that point; zero hides it, and
 * disabling the shield resets it. PlayBomb spawns a pooled effect with the same break rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Shield : MonoBehaviour {
    public Transform shieldBreak;
    private Animator flicker;
    private float mScale = 1;
    void Awake() {
        flicker = GetComponentInChildren<Animator>();
        shieldBreak.gameObject.SetActive(false);
        flicker.gameObject.SetActive(false);
    }
    void OnDisable() {
        breakPosition = Vector3.zero;
    }
    public void TransformScale(GameObject building, Vector3 position) {
        if (building != null) {
            MiniShield miniShield = building.GetComponentInChildren<MiniShield>();
            if (miniShield != null) {
                transform.localPosition = position;
                // The position applies only when a MiniShield is found; without one the shield
                // returns to the origin.
                scale = miniShield.scale;
                return;
            }
        }
        transform.localPosition = Vector3.zero;
        scale = 1;
    }
    public void PlayFlicker(bool autoActive) {
        if(autoActive){
            gameObject.SetActive(true);
        }
        // Coroutines cannot start on an inactive object, so without autoActive the shield must
        // already be active.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(PlayFlickerInternal(autoActive));
        } else {
            Debug.LogError("Shield is not active on play flicker.");
        }
    }
    private IEnumerator PlayFlickerInternal(bool autoActive) {
        flicker.gameObject.SetActive(true);
        flicker.enabled = true;
        yield return new WaitForSeconds(2);
        flicker.enabled = false;
        yield return new WaitForSeconds(0.5f);
        if (autoActive) {
            gameObject.SetActive(false);
        }
        flicker.gameObject.SetActive(false);
    }

    private Vector3 mBreakPosition = Vector3.zero;
    Quaternion breakRotation = Quaternion.identity;
    Vector3 originalBreakEulerAngles = Vector3.back;
    public Vector3 breakPosition {
        get { return mBreakPosition; }
        set {
            if (mBreakPosition == value) {
                return;
            }
            mBreakPosition = value;
            if (mBreakPosition == Vector3.zero) {
                shieldBreak.gameObject.SetActive(false);
            } else {
                shieldBreak.gameObject.SetActive(true);
                // Turns the back direction onto the direction from the shield's local position to
                // the break point.
                breakRotation.SetFromToRotation(originalBreakEulerAngles, mBreakPosition - transform.localPosition);
                shieldBreak.localRotation = breakRotation;
            }
        }
    }
    public float scale {
        get { return mScale; }
        set {
            if (mScale == value) {
                return;
            }
            mScale = value;
            transform.localScale = Vector3.one * mScale;
        }
    }
    public void PlayBomb() {
        GameObject effect = Effects.defendBombPool.Retrive();
        Effects.defendBombPool.RecycleOnDeactive(effect);
        effect.transform.localPosition = Vector3.zero;
        // The effect is placed under the shield and then detached with its world pose kept. It
        // ends at the shield's origin, rotated by the shield rotation combined with breakRotation.
        effect.transform.SetParent(transform, false);
        effect.transform.localRotation = breakRotation;
        effect.transform.SetParent(null);
    }
}
