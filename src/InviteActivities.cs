/*
 * Invite-friends activity panel with a single instance built from a Resources prefab. Init loads
 * the prefab and an item pool, then asks the server for the "invite" activity detail and raises
 * "ActivitiesUpdate" with a claim flag. The "Activities" event opens the panel, which requests the
 * detail again, rebuilds the InviteInfo list and the progress bar, and feeds the VirtualList
 * through RequestItem. close hides the panel, stops a pending request and reports done/claim
 * state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;

public class InviteActivities : MonoBehaviour {
	public const string id="invite";
	public VirtualList virtualList;
	public RectTransform fill;
	public GameObject loading;
	ObjectPool itemPool;

	List<InviteInfo> datas = new List<InviteInfo>();

	bool isOpened = false;
	/// <summary>
	/// True only while ShowPanel waits for the server; it blocks a second open and tells close
	/// there is a request to stop.
	/// </summary>
	bool  requesting = false;

	HTTPOperation httpOperation;

	Popup popup;
	public static InviteActivities mInstance;
	void Awake(){
		popup=transform.FindChild("Container").GetComponent<Popup>();
		// The list asks for rows by index; indexes outside datas get null.
		virtualList.requestItem=RequestItem;
		loading.SetActive(false);
	}

	Transform RequestItem(int index){
		if(index>=datas.Count || index<0)
			return null;
		
		// Rows come from the pool, which ShowPanel recycles as a whole before reloading.
		InviteActivityItem activityItem = itemPool.Retrive().GetComponent<InviteActivityItem>();
		activityItem.Parse(datas[index]);
		return activityItem.transform;
	}

	public static InviteActivities instance{
		get{
			return mInstance;
		}
	}

	public static void AddListener(){
		// Opening only works once Init has created mInstance; before that the event is ignored.
		EventCenter.AddListener("Activities",(data)=>{
			show(data);
		});
	}

	public static void show(object data){
		if(mInstance!=null){
			CoroutineProxy.Start(mInstance.ShowPanel());
		}
	}

	public static void Init(){
		CoroutineProxy.Start(InitActivities());
	}

	static IEnumerator InitActivities(){
		yield return CoroutineProxy.Start(Activity());
		// Request runs after Activity has finished, so mInstance exists by then.
		CoroutineProxy.Start(mInstance.Request());
	}

	static IEnumerator Activity(){
		if (mInstance == null) {
			ResourceRequest request = Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_ActivityInvite");
			yield return request;
			mInstance = (Instantiate (request.asset) as GameObject).GetComponent<InviteActivities> ();

			request = Resources.LoadAsync<GameObject> ("Prefabs/UI/UI_ActivityInviteItem");
			mInstance.itemPool = new ObjectPool(request.asset as GameObject, 12, true, 10);
		}
	}

	public IEnumerator Request()
	{
		WWWForm form = new WWWForm();
		form.AddField ("id", id);
		httpOperation = HTTP.Submit ("action/detail/", form);
		yield return StartCoroutine(httpOperation);
		LitJson.JsonData json = httpOperation.GetJsonData();
		if (json.GetInt ("ret") == 0) {
			json = json ["data"];
			Parse (json.ToArray ());
			foreach (InviteInfo info in datas) {
				// Claim is reported true as soon as one step has a joined uid and is not yet
				// rewarded; otherwise it follows UIFriends.canInviteFriends.
				if (!(string.IsNullOrEmpty (info.uid)||info.isRewarded)) {
					EventCenter.Invoke ("ActivitiesUpdate", Utils.Hash("id",id,"claim",true));
					yield break;
				}
			}
			EventCenter.Invoke ("ActivitiesUpdate", Utils.Hash("id",id,"claim",UIFriends.canInviteFriends));
		}
	}

	void Parse(LitJson.JsonData[] json){

		datas.Clear();
		int isClaimed = 0;
		for (int i = 0; i<json.Length; i++) {
			//奖励
			InviteInfo invite = new InviteInfo();
			LitJson.JsonData data= json[i].GetJson("reward");
			invite.reward=data;
			data = data.GetJson("props");
			if(data!=null)
				invite.reward["buyItem"]=data;
			// Step is the 1-based position in the server array, and OnBtnClick sends it back when
			// claiming.
			invite.step=i+1;
			data=json[i].GetJson("info");
			invite.uid=data.GetString("uid",string.Empty);
			invite.name=data.GetString("name",string.Empty);
			invite.fbpic=data.GetString("fbpic",string.Empty);
			// A status of 2 marks the step as rewarded.
			invite.isRewarded=data.GetInt("status",0)==2;
			datas.Add(invite);

			if(invite.isRewarded)
				isClaimed++;
		}
		// Bar width is 467 × rewarded / 10 + 0.1, e.g. 3 rewarded steps tween to 140.2 over 1.2 s,
		// so ten rewarded steps fill it.
		HOTween.To(fill,1.2f,new TweenParms().Prop("sizeDelta",new Vector2(467*(isClaimed/10.0f)+0.1f,30)).Ease(EaseType.Linear));
	}

	protected IEnumerator ShowPanel(){
		// A second open while the request is pending does nothing.
		if(requesting)
			yield break;
		virtualList.ClearList();
		itemPool.Recycle();

		CoroutineProxy.Start(popup.Show(true));
		isOpened = true;
		BackInfo info=new BackInfo(name);
		info.close=close;
		// The BackInfo carries close as its callback.
		EventCenter.Invoke("WindowChange",info);

		WWWForm form = new WWWForm();
		form.AddField ("id", id);
		loading.SetActive(true);
		httpOperation = HTTP.Submit ("action/detail/", form);
		requesting = true;
		yield return StartCoroutine(httpOperation);
		loading.SetActive(false);
		requesting = false;

		LitJson.JsonData json = httpOperation.GetJsonData();
		if (json.GetInt ("ret") == 0) {
			json = json ["data"];
			Parse (json.ToArray ());
		}

		// When ret isn't 0, datas keeps the list from the last successful parse.
		virtualList.itemCount=datas.Count;

	 }

	public void close(){
		if (requesting) {
			// Stops coroutines started on this component, including the HTTP wait, and hides the
			// loading indicator.
			StopAllCoroutines ();
			loading.SetActive (false);
			requesting = false;
		}
		CoroutineProxy.Start (popup.Hide (true));
		bool claim = false;
		bool done=true;
		// Done stays true only if every step is rewarded, which includes an empty list; claim is
		// set by any joined, unrewarded step.
		foreach (InviteInfo info in datas) {
			if (!(string.IsNullOrEmpty (info.uid)||info.isRewarded)) {
				claim=true;
			}
			if(!info.isRewarded)
				done=false;
		}
		EventCenter.Invoke("ActivitiesUpdate",Utils.Hash("id",id,"done",done,"claim",claim));

		BackInfo info2=new BackInfo(name);
		info2.isCleanList=true;
		EventCenter.Invoke("CloseWindow",info2);
	}

	public void invite(){
		CoroutineProxy.Start (showInvite ());
	}

	IEnumerator showInvite(){
		// Waits for the hide to finish before showing the friends list.
		yield return CoroutineProxy.Start (popup.Hide (true));
		UIFriends.Show (null,true);
		BackInfo info = new BackInfo (name);
		EventCenter.Invoke("CloseWindow",info);
	}
}
/// <summary>
/// One invite step as parsed from the detail response; reward also carries a "buyItem" copy of its
/// props.
/// </summary>
public class InviteInfo{
	public LitJson.JsonData reward;
	public int step;
	public string uid;
	public string name;
	public string fbpic;
	public bool isRewarded;

}
