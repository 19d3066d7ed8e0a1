/*
 * Manages a single popup. Show and Hide requests only set isShow, and Update applies a change on
 * the next frame by comparing isShow with currentShow. Init creates the instance on first use, and
 * a Logout event clears it so the next Show creates it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIToPlay : MonoBehaviour {

	private static Popup popup;
	//0=未初始化；1=正在初始化
	private static int initStatus = 0;
	private static GameObject root = null;
	private static UnityEngine.Events.UnityAction _onClose;
	private static bool isShow;
	private static bool currentShow;

	public static void Show (UnityEngine.Events.UnityAction onClose = null) {
		if (initStatus == 0) {
			Init ();
		}

		isShow = true;
		_onClose = onClose;
	}

	static void Init () {
		initStatus = 1;
		if (root == null) {
			root = Instantiate (Resources.Load<GameObject> ("Prefabs/UI/UI_ToPlay")) as GameObject;
			root.name = "UI_ToPlay";
			RectTransform rect = root.GetComponent<RectTransform>();
			rect.localScale = Vector3.one;
			rect.anchoredPosition = Vector2.zero;
		}
		EventCenter.AddListener ("Logout", OnLogout);
	}

	private static void OnLogout (object o) {
		root = null;
		popup = null;
		initStatus = 0;
	}

	void Awake () {
		popup = GetComponentInChildren<Popup>();
		// When the popup closes itself, both flags are cleared before _Hide runs, so a later
		// Show reopens it.
		popup.autoHide = () => { isShow = false; currentShow = false; _Hide (); };
	}

	void Update () {
		// currentShow records what was last applied, so several requests within one frame lead to
		// at most one transition.
		if (isShow != currentShow) {
			currentShow = isShow;
			if (isShow) {
				_Show ();
			} else {
				_Hide ();
			}
		}
	}

	public void Hide () {
		isShow = false;
		// The close callback runs right away, before Update hides the popup.
		if (_onClose != null) {
			_onClose ();
		}
	}

	void _Show () {
		CoroutineProxy.Start(popup.Show(false));
		BackInfo info = new BackInfo (name);
		info.close = Hide;
		EventCenter.Invoke ("WindowChange", info);
	}

	void _Hide () {
		BackInfo info = new BackInfo (name);
		info.isCleanList = true;
		EventCenter.Invoke ("CloseWindow", info);
		CoroutineProxy.Start(popup.Hide(false));
	}

	public void Go () {
		StartCoroutine(_GoToPlay ());
	}

	IEnumerator _GoToPlay () {
		isShow = false;
		// Requests the hide first and waits 0.1 seconds before raising Play.
		yield return new WaitForSeconds (0.1f);
		EventCenter.Invoke ("Play", null);
	}

	public void More () {
		isShow = false;
		// Opens the shop on its default tab 1 after requesting the hide.
		UIShop.Show ();
	}
}
