/*
 * Keeps a static reference to the most recently awakened title so ShowHead can swap its default
 * icon for a player's nick, value and head; enabling the title restores the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTitle : MonoBehaviour
{
  private static LeaderboardTitle leaderboardTitle;

  private GameObject icon;
  private GameObject headContainer;

  private void Awake()
  {
    leaderboardTitle = this;
    icon = transform.FindChild("Icon").gameObject;
    headContainer = transform.FindChild("HeadContainer").gameObject;
  }

  private void OnEnable()
  {
    icon.SetActive(true);
    headContainer.SetActive(false);
  }

  /// <summary>
  /// Logs and returns when no title has awakened; the head path reaches children through an
  /// updateData message.
  /// </summary>
  public static void ShowHead(string name, string level, string head)
  {
    if (leaderboardTitle == null)
    {
      Debug.Log("LeaderboardTitle is not active.");
      return;
    }

    leaderboardTitle.icon.SetActive(false);
    leaderboardTitle.headContainer.SetActive(true);
    leaderboardTitle.headContainer.transform.FindChild("Nick").GetComponent<Text>().text = name;
    leaderboardTitle.headContainer.transform.FindChild("LevelText").GetComponent<Text>().text = level;

    leaderboardTitle.headContainer.BroadcastMessage("updateData", Utils.Hash("head", head));
  }
}
