using UnityEngine;

public class BackgroundRotate : MonoBehaviour {

    public float speed = 1;
	// Update is called once per frame
	void Update () {
        Vector3 now = transform.localEulerAngles;
        // speed is degrees per frame, not scaled by deltaTime, so the spin rate follows the frame
        // rate.
        now.y += speed;
        transform.localEulerAngles = now;
	}
}
