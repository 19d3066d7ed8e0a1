/*
 * Loads the login button set for the current platform asynchronously and wires its buttons to
 * LoginController handlers. Line gets guest and Line buttons, Tencent gets QQ and WX buttons, and
 * every other platform gets guest and Facebook buttons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoginButtons : MonoBehaviour
{

    private LoginController controller;
    private FacebookButtons facebookButtons;
	private TencentButtons tencentButtons;
	private LineButtons lineButtons;


	void Awake()
	{
		// The controller is found in Awake, so it is already set when Start subscribes its
		// handlers to the buttons.
		controller = gameObject.GetComponentInParent<LoginController>();
	}

	IEnumerator Start()
    {
		ResourceRequest request;
		GameObject prefab;
		GameObject go;
		if(Global.platform == Platform.Line)
		{
			request = Resources.LoadAsync<GameObject>("Prefabs/Login/LineButtons");
			// Start resumes here once the prefab has loaded, so the buttons appear only after
			// loading finishes.
			yield return request;
			prefab = request.asset as GameObject;
			go = Instantiate(prefab) as GameObject;
			// Passing false keeps the prefab's local position and scale under this panel.
			go.transform.SetParent(transform, false);
			lineButtons = go.GetComponent<LineButtons>();
			lineButtons.guestButton.onClick.AddListener(controller.OnGuestLogin);
			lineButtons.lineButton.onClick.AddListener(controller.OnLineLogin);
		}
		else if(Global.platform == Platform.Tencent)
		{
			request = Resources.LoadAsync<GameObject>("Prefabs/Login/TencentButtons");
			yield return request;
            prefab = request.asset as GameObject;
            go = Instantiate(prefab) as GameObject;
			go.transform.SetParent(transform, false);
			tencentButtons = go.GetComponent<TencentButtons>();
			tencentButtons.QQButton.onClick.AddListener(controller.OnQQLogin);
			tencentButtons.WXButton.onClick.AddListener(controller.OnWXLogin);
		}
		else
		{
			request = Resources.LoadAsync<GameObject>("Prefabs/Login/FacebookButtons");
			yield return request;

			prefab = request.asset as GameObject;
			go = Instantiate(prefab) as GameObject;
			go.transform.SetParent(transform, false);
			facebookButtons = go.GetComponent<FacebookButtons>();
			facebookButtons.guestButton.onClick.AddListener(controller.OnGuestLogin);
			facebookButtons.facebookButton.onClick.AddListener(controller.OnFBLogin);
		}
		// Clears the local references before asking Resources to unload assets that nothing uses.
		prefab = null;
		go = null;
		Resources.UnloadUnusedAssets();
    }
}
