/*
 * While the camera is in Pet status, the pet guide is done and the pet UI is visible, a left click
 * whose ray hits a PetBody-tagged collider triggers Pet.NormalInteraction.
 */
using UnityEngine;

public class PetInteractTrigger : MonoBehaviour {
	Ray ray;
	RaycastHit hit;

	Camera mainCamera {
		get {
			if (_camera == null) {
				_camera = Global.camera.GetComponent<Camera>();
			}
			return _camera;
		}
	}
	Camera _camera;

	void Update() {
		if (Global.camera.status != CameraStatus.Pet) {
			return;
		}

		if (Input.GetMouseButtonDown(0) && NewbieGuide.isPetGuided) {
			if (!UIPet.isVisible) {
				return;
			}
			ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit)) {
				if (hit.transform.tag == "PetBody") {
					Pet.NormalInteraction();
				}
			}
		}
	}
}
