/*
 * Loads a free-energy tutorial popup from a prefab once and shows it. Claiming the reward submits
 * to a guide endpoint. When the response's "ret" is zero, the code hides the popup and raises an
 * "AddEnergy" event with the returned "tili" amount. The panel is destroyed afterwards whether or
 * not the request succeeded.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class GuideFreeEnergy : MonoBehaviour
{
	private static GuideFreeEnergy mInstance;
	private Popup popup;

	void Awake(){
		popup = GetComponentInChildren<Popup>();
	}

	public static IEnumerator Initialize()
	{
		if(mInstance == null){
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/GuideFreeEnergy");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<GuideFreeEnergy>();
		}
	}
	
	public static GameObject Show(){
		if(mInstance != null){
			mInstance.ShowInternal();
			return mInstance.gameObject;
		}
		return null;
	}
	
	protected void ShowInternal(){
		StartCoroutine(popup.Show(false));
	}

	public void OnGetReward(){
		StartCoroutine(GetReward());
	}

	private IEnumerator GetReward(){
		HTTPOperation operation = HTTP.Submit("guideLocal/freeEnergy/", null);
		yield return StartCoroutine(operation);

		JsonData json = operation.GetJsonData();

		// With int.MinValue as the default, a missing "ret" counts as failure.
		if(JsonUtils.GetInt(json, "ret", int.MinValue) == 0){
			yield return StartCoroutine(popup.Hide(false));
			int energy = JsonUtils.GetInt(JsonUtils.GetJson(json, "data"), "tili", 0);
			EventCenter.Invoke("AddEnergy", Utils.Hash("energy", energy, "effect", 1));
		}

		Destroy(gameObject);
	}
}
