/*
 * Restores the layer recorded in Awake whenever something changes it.
 */
using UnityEngine;
public class KeepLayer : MonoBehaviour {
	private int layer;
	void Awake() {
		layer = gameObject.layer;
	}
	void LateUpdate() {
		if(gameObject.layer != layer) {
			gameObject.layer = layer;
		}
	}
}
