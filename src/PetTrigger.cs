/*
 * Turns a left click on an object tagged "Pet" into a camera move to the pet view, and disables
 * its box collider while the camera is in Forward status.
 */
using UnityEngine;

public class PetTrigger : MonoBehaviour {

	Ray ray;
	RaycastHit hit;
	BoxCollider boxCollider;
	Camera _camera;

	Camera mainCamera {
		get {
			// Caches the Camera component of Global.camera on first use.
			if (_camera == null) {
				_camera = Global.camera.GetComponent<Camera>();
			}
			return _camera;
		}
	}
	
	void Update() {
		if (Input.GetMouseButtonDown(0) && !Global.isPopup && NewbieGuide.isPetGuided && !Global.camera.focusing)
		{
			if (UIPet.isVisible) { return; }
			ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit)) {
				if (hit.transform.tag == "Pet") {
					StartCoroutine(Global.camera.Play(CameraStatus.Pet, 0F));
				}
			}
		}
	}

	void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
		EventCenter.AddListener("CameraStatus", OnCameraMove);
	}

	void OnCameraMove(object obj)
	{
		if (boxCollider != null)
		{
			boxCollider.enabled = (CameraStatus)obj != CameraStatus.Forward;
		}
	}
}
