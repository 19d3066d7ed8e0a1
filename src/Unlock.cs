/*
 * Shows the map's gold summary panel. Its content is scaled to the canvas width relative to 640,
 * and on enable the panel slides up from 200 below its anchor when the island id is at least 3. It
 * subscribes to UIMap's change events in Start and also pulls every value in OnEnable, so the text
 * is current before any event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class Unlock : MonoBehaviour {

	public UIMap uiMap;
	public MiningSchedule schedule;
	public Text total;
	public Text maxGold;

	void Start () {
		// For example, a 960-wide canvas gives a scale of 1.5.
		float scale = transform.root.GetComponent<RectTransform>().sizeDelta.x / 640;
		transform.GetChild(0).localScale = Vector3.one * scale;

		uiMap.CurGoldChange += HandleCurGoldChange;
		uiMap.MaxGoldChange += HandleMaxGoldChange;
		uiMap.TotalChange += HandleTotalChange;
	}
	
	void OnEnable ()
	{
		(transform as RectTransform).anchoredPosition = Vector2.down * 200;
		if (Global.islandData.islandId >= 3){
			HOTween.To(transform as RectTransform, 0.5f, new TweenParms().Prop("anchoredPosition",Vector2.zero).Ease(EaseType.EaseOutSine));
		}

		UpdateText ();
	}

	void UpdateText ()
	{
		HandleTotalChange (uiMap.total);
		HandleMaxGoldChange (uiMap.maxGold);
		HandleCurGoldChange ((int)uiMap.curGold);
	}
	
	void HandleTotalChange (int obj)
	{
		total.text = string.Format (Language.GetText ("Map.DailyMoneyForm"), Utils.FormatNum ((long)obj));
	}
	
	void HandleMaxGoldChange (int obj)
	{
		maxGold.text = string.Format (Language.GetText ("Map.MoneyForm"), Utils.FormatNum ((long)obj));
	}
	
	void HandleCurGoldChange (int obj) 
	{
		// The progress bar gets curGold, cast to int, together with maxGold as its limit.
		schedule.SetCurGold (obj, uiMap.maxGold);
	}
}
