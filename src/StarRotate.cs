/*
 * Spins the object about its local z axis at 720 degrees per second.
 */
using UnityEngine;

public class StarRotate : MonoBehaviour {
    void Update()
    {
        Vector3 s = transform.localEulerAngles;
        s.z += 720 * Time.deltaTime;
        transform.localEulerAngles = s;
    }
}
