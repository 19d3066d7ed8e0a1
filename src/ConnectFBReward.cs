/*
 * Loads a reward popup prefab into one static instance, shows it on request, and claims the reward
 * from the server when the window is closed. Initialize must finish before Show returns anything
 * but null. GetReward hides and destroys the popup only when the server replies with ret 0; any
 * other reply shows the network notice and leaves the popup in place.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;


public class ConnectFBReward : MonoBehaviour
{
	private Popup popup;
	private static bool mIsNewbie;

	void Awake()
	{
		popup = GetComponentInChildren<Popup>();
	}

	static ConnectFBReward mInstance;
	public static IEnumerator Initialize(bool isNewbie)
	{
		mIsNewbie = isNewbie;
		// Destroying any earlier instance keeps a single popup alive; the static field is
		// reassigned once the new prefab loads.
		if (mInstance != null) Destroy(mInstance.gameObject);
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/ConnectFBReward");
		yield return request;
		GameObject prefab = request.asset as GameObject;
		GameObject go = Instantiate(prefab) as GameObject;
		mInstance = go.GetComponent<ConnectFBReward>();
	}

	public static GameObject Show()
	{
		if (mInstance != null)
		{
			mInstance.ShowInternal();
			return mInstance.gameObject;
		}
		else
		{
			return null;
		}
	}

	protected void ShowInternal()
	{
		StartCoroutine(popup.Show(false));
		BackInfo bInfo = new BackInfo(name);
		// Registering OnGetReward as the close action means dismissing this window claims the
		// reward.
		bInfo.close = OnGetReward;
		EventCenter.Invoke("WindowChange", bInfo);
	}

	public void OnGetReward()
	{
		StartCoroutine(GetReward());
	}

	IEnumerator GetReward()
	{
		HTTPOperation operation = HTTP.Submit("guideNew/conn/");
		EventCenter.Invoke("LoadingActive", true);
		yield return StartCoroutine(operation);
		EventCenter.Invoke("LoadingActive", false);
		JsonData json = operation.GetJsonData();
		// A missing ret field reads as int.MinValue, so only an explicit 0 counts as success.
		if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
		{
			BackInfo info = new BackInfo(name);
			EventCenter.Invoke("CloseWindow", info);
			yield return StartCoroutine(popup.Hide(false));
			UserProperty.Update(json, UserPropertyType.Default);
			Destroy(gameObject);
		}
		else
		{
			NetUtils.BadNetwork();
		}
	}
}
