/*
 * Shared base for activity buttons. It holds one activity record and sends a click to the screen
 * or event that matches the record's id. It swaps the icon for the cached sprite with the same
 * name and removes the button once the activity is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using Holoville.HOTween;

public class ActBtnBase : MonoBehaviour
{
	protected ActivityData data;
	private static Dictionary<string,int> uq;

	protected void OnBtnClick()
	{
		// Clicks are dropped while a popup is open, while the camera animator is playing or while
		// the wheel is spinning.
		if (Global.isPopup || Global.camera.GetComponent<Animator>().speed > 0 || WheelButton.IsWheeling()) {
			return;
		}
		
		switch(data.id)
		{
			case "loginReward":
				UIDailyBonus.Show();
				break;
			case "invite":
				EventCenter.Invoke("Activities");
				break;
			case "firstPay":
				UIFirstPay.source = "firstPay_click";
				EventCenter.Invoke("FirstPay",Utils.Hash("remainTime",data.remainTime,"skipType",ShopType.Energy));
				
				WWWForm form = new WWWForm();
                form.AddField("type", "firstPay");
                form.AddField("subType", "action");
                HTTP.Submit("report/unity/", form);
				break;
			case "olTime":
				UIOnline.Show();
				break;
		}
	}

	protected void ChangeIcon()
	{
		// The first cached sprite whose name equals the id wins; with no match the icon stays as
		// it is.
		foreach(GameAssets.CacheSprite cs in Global.assets.activeIcon)
		{
			if(cs.name == data.id)
			{
				SetImg(cs.sp);
				break;
			}		
		}
	}

	protected virtual void updateData()
	{
		if (data == null) { return; }

		if(data.isDone)
		{
			Destroy(gameObject);
			return ;
		}
	}

	private void SetImg(Sprite sp)
	{
		Image img = transform.GetChild(0).GetComponent<Image>();
		img.sprite = sp;
		// SetNativeSize resizes the image to the sprite's own pixel size.
		img.SetNativeSize();
	}


}
