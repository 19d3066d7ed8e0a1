/*
 * Clicking the child button raises BindAccount with argument 1 through the event center.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFreeSpinsConnect : MonoBehaviour {

	Button btnConnect;

	void Awake() {
		btnConnect = GetComponentInChildren<Button>();
		btnConnect.onClick.AddListener(OnBtnConnectClick);
	}
	void OnBtnConnectClick() {
		EventCenter.Invoke("BindAccount", 1);
	}
}
