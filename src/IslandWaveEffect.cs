/*
 * Sets a random yaw from 0 to 360 degrees, keeping pitch and roll.
 */
using UnityEngine;
public class IslandWaveEffect : MonoBehaviour {
    public void changeDirection() {
        Vector3 angle = gameObject.transform.localEulerAngles;
        angle.y = UnityEngine.Random.Range(0f, 360f);
        gameObject.transform.localEulerAngles = angle;
    }
}
