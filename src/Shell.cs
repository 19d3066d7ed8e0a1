/*
 * A projectile pushed by a constant force each physics step while force is nonzero. It drags a
 * separate follower transform along and, once lookAtFactor is set, aims that transform along the
 * velocity scaled per axis. Reaching sea level plays the shared splash there and deactivates the
 * shell. Touching an Island-tagged trigger raises AttackDefend. Reset clears motion, destroys the
 * follower and disables the collider so the shell can be reused.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
public class Shell : MonoBehaviour {
    public Vector3 force;
    private BoxCollider mCollider;
    private Rigidbody mRigidbody;
    private Autorotation mAutorotation;
    void Awake() {
        mCollider = gameObject.GetComponent<BoxCollider>();
        mRigidbody = GetComponent<Rigidbody>();
        mAutorotation = GetComponent<Autorotation>();
    }
    void OnTriggerEnter(Collider other) {
        Debug.Log("OnTriggerEnter:" + other.tag);
        if (other.tag != "Island") {
            return;
        }
        EventCenter.Invoke("AttackDefend", null);
    }

    void FixedUpdate() {
        // A zero force is the idle state: no push, follower update or sea check happens.
        if (force != Vector3.zero) {
            mRigidbody.AddForce(force);
            follower.position = transform.position;
            if (mLookAtFactor != Vector3.zero) {
                follower.LookAt(transform.position + Vector3.Scale(mRigidbody.velocity, mLookAtFactor));
            }
            if (transform.position.y <= Global.seaPlaneY) {
                PlaySplash();
                gameObject.SetActive(false);
            }
        }
    }
    private void PlaySplash() {
        GameObject effect = Effects.splash;
        effect.gameObject.SetActive(true);
        effect.transform.position = new Vector3(transform.position.x, Global.seaPlaneY, transform.position.z);
    }
    private Vector3 mLookAtFactor;
    public Vector3 lookAtFactor {
        set {
            if (mLookAtFactor == value) {
                return;
            }
            mLookAtFactor = value;
            follower.LookAt(transform.position + Vector3.Scale(mRigidbody.velocity, mLookAtFactor));
        }
    }
    private Transform mFollower;
    public Transform follower {
        // Created lazily as a new root object. After Reset destroys it, the reference compares
        // equal to null, so the next access makes a fresh one.
        get {
            if (mFollower == null) {
               GameObject obj = new GameObject("ShellFollower");
               mFollower = obj.transform;
            }
            return mFollower;
        }
    }
    public Vector3 velocity {
        get { return mRigidbody.velocity; }
        set { mRigidbody.velocity = value; }
    }
    public Vector3 pushBackleForce {
        set {
            // Example: value (0,0,-1) cuts velocity to one fifth and sets force to (0,0,-15) for
            // 0.13 seconds.
            velocity *= 0.2f;
            force = value * 15;
            StartCoroutine(PushBackTimer());
        }
    }
    private IEnumerator PushBackTimer() {
        yield return new WaitForSeconds(0.13f);
        // The downward force keeps FixedUpdate active until the shell falls to the sea.
        force = Vector3.down * 9.81f;
    }
    public Vector3 eulerAnglesVelocity {
        get { return mAutorotation.eulerAnglesVelocity; }
        set { mAutorotation.eulerAnglesVelocity = value; }
    }
    public bool colliderEnabled {
        get { return mCollider.enabled; }
        set { mCollider.enabled = value; }
    }
    public void Reset() {
        if (mFollower != null) {
            Destroy(mFollower.gameObject);
        }
        mLookAtFactor = Vector3.zero;
        colliderEnabled = false;
        velocity = Vector3.zero;
        eulerAnglesVelocity = Vector3.zero;
        force = Vector3.zero;
    }
}
