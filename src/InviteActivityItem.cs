/*
 * One row of the invite list. Parse shows the step number, the border by whether a friend joined,
 * the avatar when a picture is given, and a reward description chosen from the reward fields. The
 * button posts the step to "action/reward/"; on success it marks the step rewarded, closes the
 * panel and adds the reward to the user's properties, and otherwise reports a bad network.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteActivityItem : MonoBehaviour {
	/// <summary>
	/// 描述序号
	/// </summary>
	public Text index;
	/// <summary>
	/// 活动边框
	/// </summary>
	public GameObject invitedBorder;
	/// <summary>
	/// 没有参加活动的边框
	/// </summary>
	public GameObject notInviteBorder;
	/// <summary>
	/// 默认头像
	/// </summary>
	public GameObject defaultIcon;
	/// <summary>
	/// 玩家头像
	/// </summary>
	public GameObject icon;
	/// <summary>
	/// 描述
	/// </summary>
	public GameObject description;
	/// <summary>
	/// 更多黄金标签图片
	/// </summary>
	public GameObject iconFish;
	/// <summary>
	/// 通缉令标签图片
	/// </summary>
	public GameObject iconWanted;
	/// <summary>
	/// 描述
	/// </summary>
	public Text des;
	/// <summary>
	/// 确认图片
	/// </summary>
	public GameObject hook;
	/// <summary>
	/// 按钮
	/// </summary>
	public GameObject btn;

	InviteInfo info;
	void Awake(){
		btn.GetComponentInChildren<Button> ().onClick.AddListener (OnBtnClick);
	}

	void OnBtnClick(){
		WWWForm form = new WWWForm();
		form.AddField ("id", "invite");
		form.AddField ("step", info.step);
		EventCenter.Invoke ("LoadingActive", true);
		HTTP.Submit ("action/reward/", form,(LitJson.JsonData json)=> {
			if (json.GetInt ("ret") == 0) {
				info.isRewarded=true;
				// isRewarded is set first, so the done/claim state close reports counts this step.
				InviteActivities.mInstance.close();
				PlayReward();
			}
			else {
				NetUtils.BadNetwork ();
			}
			EventCenter.Invoke ("LoadingActive", false);
		});

	}

	void PlayReward(){
		UserProperty.Add (info.reward, UserPropertyType.Default);
		
	}

	/// <summary>
	/// Parse the specified invite info.
	/// </summary>
	public void Parse(InviteInfo info){
		this.info = info;

		index.text= string.Format (Language.GetText ("UI.activities.step"), info.step);

		// A step counts as joined when the server sent a uid.
		bool isJoined = !string.IsNullOrEmpty (info.uid);
		invitedBorder.SetActive (isJoined);
		notInviteBorder.SetActive (!isJoined);

		defaultIcon.SetActive (string.IsNullOrEmpty (info.fbpic));
		icon.SetActive (!string.IsNullOrEmpty (info.fbpic));
		if (!string.IsNullOrEmpty (info.fbpic)) {
			icon.BroadcastMessage ("updateData", Utils.Hash ("head", info.fbpic,"head_display",true));
			hook.SetActive(info.isRewarded);
			btn.SetActive(!info.isRewarded);
		}


		if (!info.isRewarded) {
			iconFish.SetActive(false);
			iconWanted.SetActive(false);
			long money=info.reward.GetLong("money",0);
			int tili=info.reward.GetInt("tili",0);
			int tongjiling=info.reward.GetInt("tongjiling",0);
			// Precedence is money and spins together, then money, spins, wanted count, and finally
			// the buy item; e.g. money 5000 with no spins shows the gold text.
			if(money>0 && tili>0){
				des.text=Utils.Format(Language.GetText("UI.activities.spins&golds"),tili,Utils.FormatNum(money));
			}else if(money>0){
				des.text=Utils.Format(Language.GetText("UI.activities.golds"),Utils.FormatNum(money));
			}else if(tili>0){
				des.text=Utils.Format(Language.GetText("UI.activities.spins"),tili);
			}else if(tongjiling>0)
			{
				des.text=string.Format("X {0}",tongjiling);
				iconWanted.SetActive(true);

			}else{
				long count=0;
				// Only the first key's count is shown; without items the text is "X 0".
				LitJson.JsonData data= info.reward.GetJson("buyItem");
				if(data!=null){
					foreach(string key in data.Keys){
						count=data.GetInt(key,0);
						break;
					}
				}
				des.text=string.Format("X {0}",count);
				iconFish.SetActive(true);

			}
		}
		description.SetActive (!info.isRewarded);
		hook.SetActive (info.isRewarded);
		// The claim button shows only for joined, unrewarded steps, whatever was set above.
		btn.SetActive (isJoined && !info.isRewarded);	
	}
}
