/*
 * Shows the player's profile popup. Name, level, energy, money, three shield icons and attack and
 * steal statistics are gathered from global state into a hashtable and broadcast to child views
 * through updateData. Initialize loads the prefab once into static fields, show opens the popup
 * and sets a flag so the next Update rebuilds the data, and a logout event clears the statics.
 * When friends are enabled, guests get a picker of 24 built-in heads; choosing one updates the
 * display at once and posts the choice to the server.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class UIProfile : MonoBehaviour {

	static GameObject root = null;
	static Popup popup;
	/// <summary>
	/// Set by show and consumed in the next Update, so the data is read on the main loop after the
	/// popup opens.
	/// </summary>
	private static bool refreshData = false;

	#region Monobehaviour Methodss

	public GameObject itemPrefab;
	public GameObject _FBTag, _FBConnected, _FBNotConnect, _EditHead, _BottomContainer, _StaticsDash;
	public RectTransform _StatisticTag, _StaticsContainer;
	public Button _EditButton;
	private bool headsInited = false, isEditHeadShow = false;
	static void OnLogout(object o){
		// Clears the statics so that Initialize creates a new root. The listener is removed here
		// because each Awake adds it again.
		EventCenter.RemoveListener("Logout", OnLogout);
		root = null;
		popup = null;
		refreshData = false;
	}

	// Use this for initialization
	void Awake () {
		EventCenter.AddListener("Logout", OnLogout);
	}

	void Start(){
	}

	// Update is called once per frame
	void Update () {
		if(refreshData){
			refreshData = false;
			DataHandler();
		}
	}

	#endregion

	public static IEnumerator Initialize(){
		if (root == null)
		{
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Profile");
			yield return request;
			GameObject prefab = request.asset as GameObject;

			root = Instantiate(prefab) as GameObject;
			root.name = "UI_Profile";
			// The lookup is by name, so the prefab needs a child called Container that carries a
			// Popup.
			popup = root.transform.FindChild("Container").GetComponent<Popup>();
		}
	}

	public static void show(){
		CoroutineProxy.Start(popup.Show(true));
		refreshData = true;
		BackInfo info = new BackInfo(root.name);
		// Back navigation calls the instance's hide, which also folds the head editor away.
		info.close = root.GetComponent<UIProfile>().hide;
		EventCenter.Invoke("WindowChange", info);
	}

	public void hide(){
		AutoHide();

		if(isEditHeadShow){
			_BottomContainer.SetActive(true);
			_EditHead.SetActive(false);
			// Sets the flag back to false, keeping it in step with which panel is visible.
			isEditHeadShow = !isEditHeadShow;
		}
	}

	public static void AutoHide(){
		CoroutineProxy.Start(popup.Hide(true));
		BackInfo info = new BackInfo(root.name);
		EventCenter.Invoke("CloseWindow", info);
    }

	private void DataHandler(){
		Hashtable data = new Hashtable();
		data["name"] = Global.userData.nick;
		data["level"] = Global.userData.stars;
		data["tili"] = Global.wheelData.energy;
		data["money"] = Utils.FormatNum(Global.userData.money);

		Sprite shildOn = UIMain.shields[0];
		Sprite shildOff = UIMain.shields[1];
		int shield = Global.islandData.shield;
		// The shield count maps to up to three filled icons; for example, shield 2 gives on, on,
		// off.
		data["dun1"] = shield > 0 ? shildOn : shildOff;
		data["dun2"] = shield > 1 ? shildOn : shildOff;
		data["dun3"] = shield > 2 ? shildOn : shildOff;
		data["dun1_display"] = true;
		data["dun2_display"] = true;
		data["dun3_display"] = true;

		data.Add("totalGet", Utils.FormatNum(Global.tj.fireGet + Global.tj.stealGet));
		data.Add("damageTimes", Global.tj.damageTimes);
		data.Add("destroyTimes", Global.tj.destroyTimes);

		data.Add("fireTimes", Global.tj.fireTimes);
		data.Add("fireGet", Utils.FormatNum(Global.tj.fireGet));
		// Blocked shots are the fire attempts that neither destroyed nor damaged. For example, 10
		// fires with 2 destroys and 3 damages give 5 blocked.
		data.Add("blockTimes", Global.tj.fireTimes - Global.tj.destroyTimes - Global.tj.damageTimes);
		data.Add("stealSucTimes", Global.tj.stealSucTimes);
		data.Add("stealFailTimes", Global.tj.stealFailTimes);

		data.Add("stealTimes", Global.tj.stealTimes);
		data.Add("stealGet", Utils.FormatNum(Global.tj.stealGet));
		data.Add("damagedTimes", Global.tj.damagedTimes);
        data.Add("destroyedTimes", Global.tj.destroyedTimes);
		data.Add("defensedTimes", Global.tj.defensedTimes);
        data.Add("StoledTimes", Global.tj.StoledTimes);
		data.Add("FBConnected", !Global.isGuest);

        // A nonzero head is a built-in index stored as the path head/N, while 0 means the account
        // picture at headUrl.
        if (Global.userData.head != 0)
        {
            data["head"] = "head/" + Global.userData.head.ToString();
        }
        else
        {
            data["head"] = Global.userData.headUrl;
        }

		// The root is activated before the data is broadcast to its children.
		gameObject.SetActive(true);
		gameObject.BroadcastMessage("updateData", data);

		if(!Config.friendEnabled)
		{
			_FBTag.SetActive(false);
			_FBNotConnect.SetActive(false);
			_FBConnected.SetActive(false);
			_StaticsDash.gameObject.SetActive(false);
			_EditButton.gameObject.SetActive(false);
			// With friends disabled, all account-binding parts are hidden and the statistics block
			// moves up into the tag's place.
			_StatisticTag.localPosition = _FBTag.transform.localPosition;
			_StaticsContainer.offsetMax = new Vector3(0, -30);
		}
		else
		{
			_FBNotConnect.SetActive(Global.isGuest);
			_FBConnected.SetActive(!Global.isGuest);
            if (Global.isGuest)
            {
				// Only guests get the head picker; bound accounts have the edit button hidden
				// instead.
				StartCoroutine(initHeads());
            }
            else
            {
                _EditButton.gameObject.SetActive(false);
            }
		}
	}

	public void ConnectFB(){
		EventCenter.Invoke("BindAccount", 1);
	}

	//button's click event handler
	private void clickDelegate(Hashtable ht){
		// Handles two kinds of clicks. Type profile with targetName h is a head choice whose index
		// is the parent object's name, and HeadEvt sends the head name as given.
		if (ht.ContainsKey("type") && ht.ContainsKey("targetName")) {
			string type = ht["type"] as string;
			string targetName = ht["targetName"] as string;

			if (type == "profile"){
				switch(targetName){
					case "Buy":
						StartCoroutine(Buy());
						break;

					case "h":	
						GameObject target = ht["target"] as GameObject;
						// initHeads names each head item by its index, so the parent name parses
						// as an int, and 0 selects the account picture.
						int value = System.Convert.ToInt32(target.transform.parent.name);
						WWWForm form = new WWWForm();
						form.AddField("cur_pic", value);

						Hashtable temp = Utils.Hash("head",value == 0 ? Global.userData.headUrl : "head/" + value);
						base.BroadcastMessage("updateData", temp);
						Global.userData.head = value;
						_EditHead.BroadcastMessage("updateData", Utils.Hash("selected_display", false));
						GameObject curSelected = _EditHead.transform.FindChild("Edit/Wrapper/" + value.ToString()).gameObject;

						curSelected.BroadcastMessage("updateData", Utils.Hash("selected_display", true));
						// The display and the local head change before the server replies, and a
						// reply with ret 0 clears UIMenu.headInited.
						HTTP.Submit("userinfo/update", form, delegate(JsonData ret) {
							int retValue = JsonUtils.GetInt(ret, "ret", int.MinValue);
							if(retValue == 0)
							{
								UIMenu.headInited = false;
							}
						});
						break;

				}
			}
			else if (type == "HeadEvt"){
				WWWForm form1 = new WWWForm();
				form1.AddField("cur_pic", targetName);

				HTTP.Submit("userinfo/update", form1, delegate(JsonData ret) {
					// In this path the display changes only after the server answers with ret 0.
					if((int)ret["ret"] == 0){
						UIMenu.headInited = false;
						Hashtable ht1 = new Hashtable();
						ht1["head"] = "head/" + targetName;
						base.BroadcastMessage("updateData", ht1);
						Global.userData.head = System.Convert.ToInt32(targetName);
					}
				});
			}
		}
	}
	private IEnumerator Buy(){
		hide();
		// Waits half a second after hiding before opening the shop's spin tab.
		yield return new WaitForSeconds(0.5f);
		UIShop.ShowSpinTab();
	}
	
	private IEnumerator initHeads(){
		// Runs once per instance; later calls return at once.
		if(headsInited) yield break;

		Transform headContainer = _EditHead.transform.FindChild("Edit/Wrapper");
		int i = 1;
		int t = 24;

		Hashtable ht = new Hashtable();

		// Item 0, showing the account picture, is added only for bound accounts, and it is
		// selected when head is 0.
		if(!Global.isGuest){
			ht["selected_display"] = Global.userData.head == 0;
			ht["img"] = Global.userData.headUrl;
			Debug.Log("image:" + Global.userData.headUrl);
			GameObject item = (GameObject)Instantiate(itemPrefab);
			item.name = "0";
			ImgUtils utils = item.GetComponent<ImgUtils>();
			utils.round = true;
			item.BroadcastMessage("updateData", ht);
			item.transform.SetParent(headContainer, false);
		}

		while(i <= t){
			ht["selected_display"] = Global.userData.head == i;
			ht["img"] = "head/" + i;
			GameObject item = (GameObject)Instantiate(itemPrefab);
			item.name = i.ToString();
			item.BroadcastMessage("updateData", ht);
			item.transform.SetParent(headContainer, false);
			yield return 0;
			i++;
		}
		if(!Global.isGuest) t++;
		RectTransform headContainerRect = headContainer.GetComponent<RectTransform>();
		Vector2 size = headContainerRect.sizeDelta;
		// Items sit in rows of four, each row 105 units high. For example, 24 heads give 6 rows
		// and a height of 630, while 25 give 7 rows and 735.
		size.y = 105 * Mathf.CeilToInt(t / 4f);
		headContainerRect.sizeDelta = size;
		headsInited = true;
	}

	public void ShowEditHead(){
		// The editor can open only after initHeads has finished.
		if(!headsInited) return;

		// The button stays disabled during the 0.5-second fade and is re-enabled when the tween
		// completes, so a second click cannot toggle mid-fade.
		_EditButton.enabled = false;
		isEditHeadShow = !isEditHeadShow;
		CanvasGroup editHeadCanvasGroup = _EditHead.GetComponent<CanvasGroup>();
		CanvasGroup bottomCanvasGroup = _BottomContainer.GetComponent<CanvasGroup>();


		if(isEditHeadShow){
			_BottomContainer.SetActive(false);
			_EditHead.SetActive(true);
			editHeadCanvasGroup.alpha = 0f;
			HOTween.To(editHeadCanvasGroup, 0.5f, new TweenParms().Prop("alpha", 1).OnComplete((p_callbackData)=>{
				_EditButton.enabled = true;
			}));
		}else{
			_EditHead.SetActive(false);
			_BottomContainer.SetActive(true);
			bottomCanvasGroup.alpha = 0f;
			HOTween.To(bottomCanvasGroup, 0.5f, new TweenParms().Prop("alpha", 1).OnComplete((p_callbackData)=>{
				_EditButton.enabled = true;
			}));
		}

	}

	public void InviteFriends(){
		StartCoroutine(_InviteFriends());
	}

	IEnumerator _InviteFriends(){
		hide();
		yield return new WaitForSeconds(0.5f);
		// Opens the friends window half a second after hiding the profile.
		UIFriends.Show(null, false);
	}
}
