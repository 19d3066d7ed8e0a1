using UnityEngine;
using LitJson;

/// <summary>
/// Spins the object about z by one degree per frame, so the speed depends on frame rate.
/// </summary>
public class TestRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 vec = transform.localEulerAngles;
		vec.z++;
		transform.localEulerAngles = vec;
	}
}
