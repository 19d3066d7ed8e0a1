/*
 * Button for a single activity: Init stores the record and sets its icon, and each updateData also
 * toggles child 1 as the claim marker.
 */
using UnityEngine;
using UnityEngine.UI;


public class ActButton : ActBtnBase
{
	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(Onclick);
		transform.GetChild(1).gameObject.SetActive(false);
	}

	private void Onclick()
	{
		OnBtnClick();
	}

	public void Init(ActivityData data)
	{
		this.data = data;
		ChangeIcon();
	}

	protected override void updateData()
	{
		base.updateData();
		transform.GetChild(1).gameObject.SetActive(data.canClaim);
	}
}
