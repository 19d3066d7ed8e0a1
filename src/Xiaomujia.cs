/*
 * Level-up widget for a map slot. SetLevel computes visibility flags and broadcasts them to the
 * children, Show reparents the widget and pops it in, and the add button reports a purchase and
 * then raises OnBtnAddClick.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Xiaomujia : MonoBehaviour {

	UIMap uiMap;

	Button btnAdd;
	public event System.Action OnBtnAddClick;

	void Awake() 
	{
		uiMap = transform.root.GetComponent<UIMap>();

		btnAdd = transform.GetChild(0).GetComponent<Button>();
		btnAdd.onClick.AddListener(Change2LevelUp);
	}

	/// <summary>
	/// For steps 1 to 5 it builds three key families: i for a step that is locked, or next but
	/// unaffordable; i*11 for reached steps; and i*111 for an affordable next step, priced at
	/// upDatas[index, level]. For example, level 2 with enough money gives 11, 22, 333, 4 and 5
	/// true, and 3 false.
	/// </summary>
	public void SetLevel(int index, int level)
	{
		Dictionary<string, bool> visible = new Dictionary<string, bool>();

		for (int i = 1; i < 6; i++) {

			visible.Add(i.ToString(), i > level + 1 || (i == level + 1 && Global.userData.money < uiMap.configData.upDatas[index, level]));
			visible.Add((i * 11).ToString(), i <= level);
			visible.Add((i * 111).ToString(), i == level + 1 && Global.userData.money >= uiMap.configData.upDatas[index, level]);
		}

		BroadcastMessage("UpdateVisible", visible);
	}

	public void Show(Transform parent)
	{
		// Skips the pop-in when the widget is already visible under a parent with the same name,
		// so a repeated Show on one slot does not restart the scale tween.
		bool toScale = !(gameObject.activeSelf && parent.name.Equals(transform.parent.name));
		transform.SetParent(parent);
		Vector2 position = (transform as RectTransform).anchoredPosition;
		position.x = 0;
		(transform as RectTransform).anchoredPosition = position;
		gameObject.SetActive(true);
		if (toScale)
		{
			ScaleUp();
		}
	}

	void ScaleUp()
	{
		btnAdd.transform.localScale = Vector3.one;
		// Starts from zero scale and eases back to one, with overshoot, over 0.3 s.
		transform.localScale = Vector3.zero;
		Holoville.HOTween.HOTween.To(transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.EaseOutBack));
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Change2LevelUp ()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("type", "usergold");
		form.AddField ("subType", "buy");
		HTTP.Submit ("report/unity/", form);

		if (OnBtnAddClick != null) {
			OnBtnAddClick ();
		}
	}
}
