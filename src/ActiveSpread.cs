/*
 * Collapsible header over the list of activity buttons. updateData counts the unfinished
 * activities. With none it destroys the whole activity center; with one it acts as that activity's
 * button and drops the list; with more, a click animates the list open or shut. Child 1 shows
 * whenever any activity can be claimed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class ActiveSpread : ActBtnBase
{
	private RectTransform list;
	private bool isOpen;
	private float _btnHeight;
	private int actCount;
    private bool isMoving;

	private float btnHeight
	{
		get
		{
			if(_btnHeight == 0 && list.childCount > 0)
			{
				_btnHeight = list.GetChild(0).GetChild(0).GetComponent<LayoutElement>().preferredHeight;
			}
			return _btnHeight;
		}
	}

	private void Start()
	{
		list = transform.parent.GetChild(0).transform as RectTransform;
		list.sizeDelta = new Vector2(list.sizeDelta.x, 0);

		GetComponent<Button>().onClick.AddListener(OnClick);
	}


	private void OnClick()
	{
		switch(actCount)
		{
			case 0:
				return;
			case 1:
				OnBtnClick();
				break;
			default:
				StartCoroutine(ChangeListLength());
				break;
		}
	}



	private IEnumerator ChangeListLength()
	{
		if (isMoving) { yield break; }
		isMoving = true;
		AudioPlayer.Play("ClickList.mp3");

		// The open height is (btnHeight + 20) per button plus 25; for example, three 80-high
		// buttons give 100 * 3 + 25 = 325.
		Vector2 aimSize = new Vector2(list.sizeDelta.x, isOpen ? 0 : (btnHeight + 20) * list.GetChild(0).childCount + 25);
		// isMoving clears only when the height tween completes, so clicks are ignored until then.
		HOTween.To(list, 0.4f, new TweenParms().Prop("sizeDelta", aimSize).Delay(isOpen ? 0.2f : 0).OnComplete(() =>
        {
			isMoving = false;
		}));

		if(!isOpen)
		{
			// When opening, the height mostly grows before the buttons scale in one by one; when
			// closing, they scale out at once while the height waits 0.2s.
			yield return new WaitForSeconds (0.35f);
		}
			
		int count = list.GetChild(0).childCount;
		for(int i = 0; i < count; ++i) {
			HOTween.To (list.GetChild (0).GetChild (i), 0.1f, new TweenParms().Prop("localScale", isOpen ? Vector3.zero : new Vector3(1, 1, 1)));
			yield return new WaitForSeconds (0.05f);
		}
		isOpen = !isOpen;
	}

	protected override void updateData()
	{
		int count = 0;
		foreach(ActivityData d in ActivityCenter.mInstance.activitieDatas)
		{
			if(!d.isDone)
			{
				// data ends up as the last unfinished activity, which is the one used when only
				// one remains.
				data = d;
				count++;
			}
		}
		actCount = count;
		switch(actCount)
		{
			case 0://all active done
				Destroy(ActivityCenter.mInstance.gameObject);
				break;
			case 1://only one , no spread
				ChangeIcon();
				if(list != null)
				{
					Destroy(list.gameObject);
				}
				base.updateData();
				break;
			default:
				StartCoroutine(UpdateLength());
				break;
		}
		updatePoint();
	}

	private IEnumerator UpdateLength()
	{
		// Waits past the end of the frame so that buttons destroyed this frame no longer count in
		// childCount.
		yield return 0;
		yield return new WaitForEndOfFrame();
		if(isOpen)
		{
			Vector2 aimSize = new Vector2(list.sizeDelta.x,(btnHeight + 20) * list.GetChild(0).childCount + 25);
			list.sizeDelta = aimSize;
		}
	}

	private void updatePoint()
	{
		bool show = false;
		foreach(ActivityData d in ActivityCenter.mInstance.activitieDatas)
		{
			if(d.canClaim)
			{
				show = true;
				break;
			}
		}
		transform.GetChild(1).gameObject.SetActive(show);
	}
}
