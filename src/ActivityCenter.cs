/*
 * Singleton panel for the activity buttons. Initialize loads and instantiates the panel prefab and
 * parses ACT_LIST into ActivityData records. It then loads the button prefab and adds one button
 * per record, one per frame. "ActivitiesUpdate" events patch a record's done and claim flags and
 * broadcast updateData to every button below. LateUpdate slides the panel in or out depending on
 * game and camera state.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using Holoville.HOTween;
using UnityEngine.UI;

public class ActivityCenter : MonoBehaviour
{
	public static ActivityCenter mInstance;

	private Transform container;
	private GameObject actBtnPre;
	private bool mVisible;
	private bool isInitialized;

	public ActivityData[] activitieDatas;

	void Awake()
	{
		container = transform.GetChild(0);
		Hide();
		EventCenter.AddListener<object>("ActivitiesUpdate", OnNumUpdate);
	}

	void OnDestroy()
	{
		EventCenter.RemoveListener<object>("ActivitiesUpdate", OnNumUpdate);
	}

	void OnNumUpdate(object obj)
	{
		if (activitieDatas == null || activitieDatas.Length == 0) {
			return;
		}

		// Expects a Hashtable with a string "id" and optional bool "done" and "claim" entries; ids
		// not in the list are ignored.
		Hashtable data = (Hashtable) obj;
		if(!data.ContainsKey("id")) {
			return;
		}

		string id = (string) data["id"];
		ActivityData activityData = null;
		for(int i = 0; i < activitieDatas.Length; i++) {
			if(id.Equals(activitieDatas[i].id)) {
				activityData = activitieDatas[i];
				break;
			}
		}
		if (activityData == null) {
			return;
		}
		
		if(data.ContainsKey("done")) {
			activityData.isDone = (bool) data["done"];
		}

		if(data.ContainsKey("claim")) {
			activityData.canClaim = (bool) data["claim"];
		}

		// BroadcastMessage reaches updateData on this object and on all of its children, whatever
		// the method's access level.
		BroadcastMessage("updateData");
	}

	void LateUpdate()
	{
		// Nothing moves until Initialize has finished, and only during play with guide at 0.
		if (!isInitialized || Global.gameStatus != GameStatus.Playing || Global.userData.guide != 0) {
			return;
		}
		
		// The panel is visible only when both flags are set and the camera is in one of the four
		// play or island states.
		if (!Global.activityVisible || !Global.topRightVisible || (Global.camera.status != CameraStatus.Play
		                                                           && Global.camera.status != CameraStatus.Island
		                                                           && Global.camera.status != CameraStatus.ToPlay
		                                                           && Global.camera.status != CameraStatus.ToIsland)) {
			if (mVisible) {
				Hide();
			}
		} else {
			if (!mVisible) {
				Show();
			}
		}
	}

	public void Show()
	{
		if ( activitieDatas == null || activitieDatas.Length <= 0) {
			return;
		}
		HOTween.Kill(container);
		// The panel is shown at anchored x 0 and hidden at x 130; Awake starts it hidden.
		HOTween.To(container, Config.MainUITweenDuration, new TweenParms().Prop("anchoredPosition", new Vector2(0f, 0)));
		mVisible = true;
	}
	
	public void Hide()
	{
		HOTween.Kill(container);
		HOTween.To(container, Config.MainUITweenDuration, new TweenParms().Prop("anchoredPosition", new Vector2(130, 0f)));
		mVisible = false;
	}

	public static IEnumerator Initialize(JsonData json)
	{
		ResourceRequest request = Resources.LoadAsync <GameObject> ("Prefabs/UI/ActivityCenter");
		yield return request;
		GameObject prefab = request.asset as GameObject;
		GameObject go = GameObject.Instantiate(prefab);
		mInstance = go.GetComponent<ActivityCenter> ();

		if (json.Keys.Contains ("ACT_LIST")) {
			mInstance.SetData(json ["ACT_LIST"]);
		}
		// The panel exists and is marked initialized even with no activities, but in that case no
		// buttons are built.
		mInstance.isInitialized = true;

		if(mInstance.activitieDatas == null || mInstance.activitieDatas.Length == 0)
		{
			yield break;
		}
		
		request = Resources.LoadAsync<GameObject>("Prefabs/UI/ActButton");
		yield return request;
		mInstance.actBtnPre = request.asset as GameObject;
		yield return 0;
		CoroutineProxy.Start(mInstance.InitList());
	}

	private IEnumerator InitList()
	{
		// Buttons go under the first child of the container's first child, at scale zero until the
		// list opens.
		Transform parent = container.GetChild(0).GetChild(0);
		foreach(ActivityData data in activitieDatas)
		{
			ActButton btn = GameObject.Instantiate(actBtnPre).GetComponent<ActButton>();
			btn.transform.SetParent(parent, false);
			btn.Init(data);
			btn.transform.localScale = Vector3.zero;
			yield return 0;
		}
		
		BroadcastMessage ("updateData");
	}

	protected void SetData(JsonData json)
	{
		JsonData[] jsons = JsonUtils.ToArray(json);
		// With no entries, activitieDatas stays null, which Show and OnNumUpdate treat as nothing
		// to do.
		if (jsons == null || jsons.Length == 0) {
			Debug.Log("No activity.");
			return;
		}

		int l = jsons.Length;
		activitieDatas = new ActivityData[l];
		for(int i = 0; i < l; i++) {
			ActivityData data = new ActivityData();
			data.Parse(jsons[i]);
			activitieDatas[i] = data;
			// The entry with exactly this name also creates the first-pay UI with its remaining
			// time.
			if(activitieDatas[i].name == "首充")
			{
				UIFirstPay.instantiate(activitieDatas[i].remainTime);
			}
		}
	}
}
