/*
 * Fills one row of the bad-guys list from its AttackTargetData and passes clicks to the static
 * onItemClick callback, which BadGuysPanel sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadGuysItem : MonoBehaviour
{
    public static UnityEngine.Events.UnityAction<AttackTargetData> onItemClick;
    public Text rank;
    public Text nick;
    public Text level;
    public Text attack;
    public Button button;

    private AttackTargetData mData;

    /// <summary>
    /// The listener is added on enable and removed on disable, so pooled rows never hold duplicate
    /// listeners.
    /// </summary>
    void OnEnable()
    {
        button.onClick.AddListener(OnItemClick);
    }

    void OnDisable()
    {
        button.onClick.RemoveListener(OnItemClick);
    }

    void OnItemClick()
    {
        // Clicks on a row with no data are ignored.
        if (mData != null)
        {
            onItemClick(mData);
        }
    }

    public AttackTargetData data
    {
        get
        {
            return mData;
        }

        set
        {
            mData = value;
            if (mData != null)
            {
                Vector3 rankScale = Vector3.one;
                // Shrinks the rank text as the number grows: rank 7 keeps scale 1.0, 42 gets 0.88,
                // and 150 gets 0.7.
                if (mData.rank < 10)
                {
                    rankScale *= 1.0f;
                }
                else if (mData.rank < 100)
                {
                    rankScale *= 0.88f;
                }
                else
                {
                    rankScale *= 0.7f;
                }
                rank.transform.localScale = rankScale;
                rank.text = mData.rank.ToString();
                nick.text = mData.nick;
                attack.text = mData.attackCount.ToString();
                gameObject.BroadcastMessage("updateData", Utils.Hash("head", mData.head > 0 ? "head/" + mData.head : mData.headUrl));
            }
        }
    }
}
