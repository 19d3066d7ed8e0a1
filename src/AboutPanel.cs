/*
 * Shows an about dialog that fills in the user id and client version from localized templates,
 * with a close button and a button that starts an update check. The static Show coroutine loads
 * and instantiates the prefab once, caches its component, and then calls ShowInternal.
 * ShowInternal darkens the shared settings mask and announces the window so that back handling can
 * close it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AboutPanel : MonoBehaviour {

	private static AboutPanel mInstance = null;

	public Button closeButton;
	public Button updateButton;
	public Text userId;
	public Text version;

	void Start() {
		userId.text = Language.GetText("About.userId").Replace("{UID}", Global.userData.uid.ToString());
		version.text = Language.GetText("About.version").Replace("{VERSION}", Global.userData.version);
		closeButton.onClick.AddListener(HideInternal);
		updateButton.onClick.AddListener(OnUpdate);
	}

	public static IEnumerator Show () {
		if (mInstance == null) {
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/AboutPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<AboutPanel>();
		}
		yield return 0;
		mInstance.ShowInternal();
	}

	public void ShowInternal() {
		SettingsPanel.FadeMask(true);
		gameObject.SetActive(true);
		BackInfo info = new BackInfo(name);
		info.close = HideInternal;
		EventCenter.Invoke("WindowChange", info);
	}

	public void HideInternal() {
		SettingsPanel.FadeMask(false);
		gameObject.SetActive(false);
		BackInfo info = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", info);
	}

	private void OnUpdate() {
		// HideInternal runs right after this and deactivates this object, so the update check is
		// not started with this component's own StartCoroutine.
		CoroutineProxy.Start(UpdatePanel.CheckUpdate(true, true));
		HideInternal();
	}
}
