/*
 * Fills one row of the attack target list from an AttackTargetData. Assigning the data property
 * shows one action button, picks a news line, fills the text fields and broadcasts the head image
 * to child components. Every button calls OnAttack. OnAttack raises AttackSwitchTarget directly,
 * except for Wanted targets: those first ask the server, and on refusal the row shows an error and
 * is removed from the panel.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class AttackTargetListItem : MonoBehaviour {
    public static string[] newsTexts;
    public static string attackNews;
    public static string stealNews;
    
    public Button[] buttons;
    public Text news;
    public Text nick;
    public Text level;
	public Image empty;
    public Text count;

    private AttackTargetData mData;

	/// <summary>
	/// Buttons start hidden, and the data setter turns exactly one back on.
	/// </summary>
	void Awake () {
        foreach (var item in buttons) {
            item.onClick.AddListener(OnAttack);
            item.gameObject.SetActive(false);
        }
	}

    public AttackTargetData data {
        get { return mData; }
        set {
            mData = value;
            if (mData != null) {
                // The button index equals the type value, and BadGuys reuses the Revenge button,
                // so both types show the same action.
                int type = mData.type == AttackTargetType.BadGuys ? AttackTargetType.Revenge : mData.type;
                for (int i = 0; i < buttons.Length; i++){
                    buttons[i].gameObject.SetActive(i == type);
                }

                if (mData.type == AttackTargetType.Revenge)
                    NewbieGuide.SetClickTarget("RevengeButton", buttons[mData.type].transform, 1f, Vector3.zero);

                string str;
                // A non-empty source name wins. Next, Friend or BadGuys get a random generic line,
                // then attack news, then steal news, else a random line. newsTexts must be set and
                // non-empty before the random branches run.
                if (!string.IsNullOrEmpty(mData.srcname))
                    str = string.Format(Language.GetText("AttackTarget.wanted"), mData.srcname);
                else if(mData.type == AttackTargetType.Friend || mData.type == AttackTargetType.BadGuys)
                    str = newsTexts[UnityEngine.Random.Range(0, newsTexts.Length)];
                else if (mData.attackCount > 0)
                    str = attackNews;
                else if (mData.stealMoney > 0)
                    str = stealNews;
                else
                    str = newsTexts[UnityEngine.Random.Range(0, newsTexts.Length)];
                news.text = str;
                nick.text = mData.nick;
                level.text = mData.level.ToString();
				empty.enabled = mData.isShowEmpty;
                count.text = mData.attackCount.ToString();
                // A positive head id becomes a local path such as head/3; otherwise the remote
                // headUrl is sent to the children.
                base.gameObject.BroadcastMessage("updateData", Utils.Hash("head", mData.head > 0 ? "head/" + mData.head : mData.headUrl));
            }
        }
    }

    private void OnAttack() {
        if (data.type == AttackTargetType.Wanted)
            RequestWanted();
        else
            EventCenter.Invoke("AttackSwitchTarget", mData);
    }

    private void RequestWanted() {
        EventCenter.Invoke("LoadingActive", true);
        var form = new WWWForm();
        form.AddField("srcuid", mData.srcuid);
        form.AddField("dstuid",mData.uid);

        HTTP.Submit("tongji/get/", form, (json) => {
            EventCenter.Invoke("LoadingActive", false);
            JsonData j = JsonUtils.GetJson(json, "ret");
            if (j != null){
                // A ret of 0 lets the attack go ahead, any other value shows the change message
                // and drops this row, and a missing ret is handled as a network failure.
                if (JsonUtils.ToInt(j) == 0){
                    EventCenter.Invoke("AttackSwitchTarget", mData);
                }else{
                    UIWantedError.Show(string.Format(Language.GetText("UI.Wanted.Change"), nick.text));
					AttackTargetPanel.DeleteData(data, gameObject);
                }
            }else
                NetUtils.BadNetwork();
        });
    }
}
