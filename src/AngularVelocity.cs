/*
 * Copies the inspector angular velocity onto this object's Rigidbody once, on Awake, if it has
 * one.
 */
using UnityEngine;
//角速度组件
public class AngularVelocity : MonoBehaviour {
    //角速度
    public Vector3 angularVelocity;
	
	void Awake ()
    {
        Rigidbody r = GetComponent<Rigidbody>();
        if (r != null)
        {
            r.angularVelocity = angularVelocity;
        }
	}
}
