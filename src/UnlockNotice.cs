/*
 * Static-instance notice panel. Awake records the instance, wires the close button, computes a fit
 * scale and hides the object, so Show works only after Awake has run. Enabling hides the main UI,
 * pops the content in from half size and registers with the window stack. Closing reverses this
 * and re-enables the map's Lock object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockNotice : MonoBehaviour {

	static UnlockNotice unlockNotice;
	
	Popup popUp;

	Button btnClose;

	float scale = 1f;

	public static void Show()
	{
		unlockNotice.gameObject.SetActive(true);
	}
	
	void Awake()
	{
		unlockNotice = this;

		btnClose = GetComponentInChildren<Button>();
		btnClose.onClick.AddListener(OnCloseClick);

		ScalePanel ();

		gameObject.SetActive (false);
	}

	void ScalePanel()
	{
		Vector2 canvasSize = transform.root.GetComponent<RectTransform> ().sizeDelta;
		// The panel shrinks on screens taller than 3:2; for example, 640×1136 gives a ratio of
		// 1.775 and a scale of about 0.845.
		if ((canvasSize.y / canvasSize.x) > (1.5f)) {
			scale = 1.5f / (canvasSize.y / canvasSize.x);
		}
	}

	void OnEnable()
	{
		EventCenter.Invoke("UIMainToggle", Utils.Hash("show", false));

		Transform trans = transform.GetChild (0);
		trans.localScale = Vector3.one * 0.5f * scale;
		Holoville.HOTween.HOTween.To (trans, 0.5f, new Holoville.HOTween.TweenParms ().Prop ("localScale", Vector3.one * scale).Ease (Holoville.HOTween.EaseType.EaseOutBack));
		BackInfo bi = new BackInfo(name);
		bi.close = OnCloseClick;
		EventCenter.Invoke("WindowChange", bi);
	}

	void OnCloseClick()
	{
		EventCenter.Invoke("UIMainToggle", Utils.Hash("show", true));

		GameObject.Find ("UI_Map/UI/Lock").SetActive (true);

		gameObject.SetActive(false);
		
		BackInfo bi = new BackInfo(name);
		EventCenter.Invoke("CloseWindow", bi);
	}
}
