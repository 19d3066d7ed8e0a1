/*
 * Shows the player's money and animates changes: OnMoneyChanged splits the gap into 25 steps and
 * Update applies one step every third frame until the display is within one step of the target,
 * then snaps to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIMoney : MonoBehaviour
{
  private const int maxFrameCount = 25;

  private Text text;
  private Animator animator;

  private long mMoney;
  private long delta;

  private void Awake()
  {
    text = GetComponent<Text>();
    animator = GetComponent<Animator>();

    EventCenter.AddListener("GameStart", OnGameStart);
    EventCenter.AddListener("MoneyChanged", OnMoneyChanged);
  }

  private void Update()
  {
    if (delta != 0 && Time.frameCount % 3 == 0)
    {
      if (Mathf.Abs((float)(money - Global.userData.money)) <= Mathf.Abs((float)delta))
      {
        delta = 0;
        animator.enabled = false;
        money = Global.userData.money;
      }
      else
      {
        money += delta;
      }
    }
  }

  private void OnEnable()
  {
    delta = 0;
    animator.enabled = false;
    money = Global.userData.money;
  }

  private void OnGameStart(object args)
  {
    animator.enabled = false;
    money = Global.userData.money;
  }

  private void OnMoneyChanged(object args)
  {
    if (gameObject.activeInHierarchy)
    {
      // Integer division: a rise from 1000 to 1100 gives steps of 4; a gap under 25 gives 0 and
      // the text updates at once.
      delta = (Global.userData.money - money) / maxFrameCount;

      if (delta == 0)
      {
        money = Global.userData.money;
      }
      else
      {
        animator.enabled = true;
      }
    }
  }

  private long money
  {
    get
    {
      return mMoney;
    }
    set
    {
      // Skips rewriting the text when the value has not changed.
      if (mMoney == value)
      {
        return;
      }

      mMoney = value;
      text.text = Utils.Format("{0:#,##0}", mMoney);
    }
  }
}
