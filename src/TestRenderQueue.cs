/*
 * Logs at start whether this object lacks a Renderer.
 */
using UnityEngine;

public class TestRenderQueue : MonoBehaviour {

	void Start()
	{
		Renderer renderer = GetComponent<Renderer>();
		Debug.Log(renderer == null, null);
	}
	
	void Update ()
	{
	}
}
