/*
 * Fills one leaderboard row whenever its data property is set, shrinking the rank text for longer
 * numbers and broadcasting the head path to child components.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardListItem : MonoBehaviour
{
  public static Sprite[] rankSprites;

  public Text rank;
  public Text nick;
  public Text vlaue;

  private LeaderboardData mData;
  public LeaderboardData data
  {
    get
    {
      return mData;
    }
    set
    {
      mData = value;

      // Assigning null stores it but leaves the texts from the previous data on screen.
      if (mData != null)
      {
        Vector3 scale = Vector3.one;
        // Rank 7 keeps full size, rank 42 uses 0.88 and rank 150 uses 0.7, so wider numbers take
        // less room.
        if (mData.rank < 10)
        {
          scale *= 1.0f;
        }
        else if (mData.rank < 100)
        {
          scale *= 0.88f;
        }
        else
        {
          scale *= 0.7f;
        }
        rank.transform.localScale = scale;

        rank.text = mData.rank.ToString();
        nick.text = mData.nick;
        if (mData.type == LeaderboardItemType.GLOD)
        {
          vlaue.text = Utils.FormatNum(mData.value);
        }
        else
        {
          vlaue.text = mData.value.ToString();
        }

        gameObject.BroadcastMessage("updateData", Utils.Hash(
            "head", mData.head > 0 ? "head/" + mData.head : mData.headUrl
        ));
      }
    }
  }
}
