using UnityEngine;

public class SeaEffect : MonoBehaviour {

	private Material mat ;
	void Awake(){
		mat = GetComponent<MeshRenderer> ().material;
	}
	// Update is called once per frame
	void Update () {
		// Displacement swings within ±0.04, with a period of about 78.5 s (2π / 0.08).
		float v = Mathf.Sin (Time.time * 0.08f)*0.04f;
		mat.SetFloat ("_uvDisplacement", v);
	}
}
