/*
 * Wires a row button: a click hides the leaderboard tabs, raises ToFriendIsland with the row's
 * uid, and shows the row's nick, value and head in the title.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCheckBtn : MonoBehaviour
{
  void OnEnable()
  {
    GetComponent<Button>().onClick.AddListener(OnBtnClick);
  }

  void OnDisable()
  {
    GetComponent<Button>().onClick.RemoveAllListeners();
  }

  void OnBtnClick()
  {
    LeaderboardPanel.HidePanel();
    int uid = GetComponentInParent<LeaderboardListItem>().data.uid;
    EventCenter.Invoke("ToFriendIsland", uid);
    string tempNick = transform.parent.FindChild("Nick").GetComponent<Text>().text;
    LeaderboardListItem m_Item = GetComponentInParent<LeaderboardListItem>();
    // A positive head id gives a path like head/3; otherwise the row's headUrl is used.
    string tempHeadUrl = (m_Item.data.head > 0 ? string.Format("head/{0}", m_Item.data.head) : m_Item.data.headUrl);
    LeaderboardTitle.ShowHead(tempNick, GetComponentInParent<LeaderboardListItem>().vlaue.text, tempHeadUrl);
  }
}
