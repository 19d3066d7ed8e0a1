using UnityEngine;
using LitJson;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Has no behaviour. The two methods are empty.
/// </summary>
public class StealAniFinished : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
