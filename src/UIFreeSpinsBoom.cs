/*
 * Drives the extra row's widgets: Init records whether it is collectable, and OnEnable waits until
 * Init has run before showing either the get button with socket or the hook with plug. A Get
 * update switches it to the collected look, and other updates are ignored. Its uid is 0, matching
 * how the panel addresses it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIFreeSpinsBoom : FreeSpinsBase {

	public GameObject Get;
	public GameObject Hook;
	public GameObject socket;
	public GameObject plug;

	bool isInited = false;
	bool canGet = false;
	Button btnGet;
	Button BtnGet {get {
			if (btnGet == null) {
				btnGet = Get.GetComponent<Button>();
			}
			return btnGet;
		}
	}

	public override bool CanGet { get {return canGet;} }
	public override bool CanSend { get { return false;} }
	public override int Puid { get { return 0;} }

	public override void UpdateState(SpinsChangeType type) {
		switch (type) {
		case SpinsChangeType.Get:
			Get.SetActive(false);
			Hook.SetActive(true);
			canGet = false;
			socket.SetActive(false);
			plug.SetActive(true);
			break;
		default:break;
		}
	}
	public override void Init(object data) {
		canGet = data != null;
		isInited = true;
	}
	void OnEnable() {
		StartCoroutine(InitWidget());
	}
	void OnDisable() {
		BtnGet.onClick.RemoveAllListeners();
		Get.SetActive(false);
		Hook.SetActive(false);
	}
	IEnumerator InitWidget() {
		while (!isInited)
			yield return 0;
		if (CanGet) {
			Get.SetActive(true);
			BtnGet.onClick.AddListener(GetSpins);
			socket.SetActive(true);
		} else {
			Hook.SetActive(true);
			plug.SetActive(true);
		}
	}
}
