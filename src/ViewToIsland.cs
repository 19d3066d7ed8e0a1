/*
 * Treats a release at exactly the press position as a tap. If no popup is open, the guide value is
 * 0 and the camera is in Play status, a raycast that hits an Island-tagged collider raises the
 * Island event.
 */
using UnityEngine;

public class ViewToIsland : MonoBehaviour {
    private Vector3 downPosition;
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            downPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0)) {
            // Any movement between press and release counts as a drag and is ignored.
            if (Input.mousePosition != downPosition) {
                return;
            }
            if (!Global.isPopup && Global.userData.guide == 0 && Global.camera.status == CameraStatus.Play && Camera.main != null) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit)) {
                    GameObject obj = hit.collider.gameObject;
                    if (obj.tag == "Island") {
                        EventCenter.Invoke("Island", null);
                    }
                }
            }
        }
    }
}
