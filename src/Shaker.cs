/*
 * Jitters a transform around the pose captured by Shake. Each frame picks a random position offset
 * and a random rotation offset within the configured ranges. Stop restores the captured pose.
 */
using UnityEngine;
using UnityEngine.Events;

public class Shaker : MonoBehaviour {
	public Vector3 positionRange;
	public Vector3 eulerAnglesRange;
	public float duration;

	private Vector3 originPosition;
	private Vector3 originEulerAngles;

	private bool shaking = false;
	private float startTime = Mathf.Infinity;

	void Update () {
		if (shaking) {
			// A duration of zero or less shakes until Stop is called.
			if (duration > 0 && startTime + duration <= Time.time) {
				Stop ();
			} else {
				transform.position = originPosition + Vector3.Scale (positionRange, Random.insideUnitSphere);
				// The rotation is reset to the origin before the random rotate, so offsets never
				// accumulate across frames.
				transform.eulerAngles = originEulerAngles;
				transform.Rotate (Vector3.Scale (eulerAnglesRange, Random.insideUnitSphere));
			}
		}
	}

	public void Shake () {
		shaking = true;
		startTime = Time.time;
		// Calling Shake again mid-shake captures the jittered pose as the new origin.
		originPosition = transform.position;
		originEulerAngles = transform.eulerAngles;
	}

	public void Stop () {
		shaking = false;
		transform.position = originPosition;
		transform.eulerAngles = originEulerAngles;
	}
}
