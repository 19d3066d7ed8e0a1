/*
 * Builds one PayTypeBtn per payment type under the ScrollRect content and forwards a type change
 * to every button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWantedSelector : MonoBehaviour
{
	private PayTypeBtn[] buttons;
	private string[] types;

	public void Initialize(GameObject itemPrefab, string[] types)
	{
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		this.types = types;
		int n = types.Length;
		buttons = new PayTypeBtn[n];
		for (int i = 0; i < n; i++)
		{
			GameObject go = GameObject.Instantiate(itemPrefab) as GameObject;
			buttons[i] = go.GetComponent<PayTypeBtn>();
            
			// Only the sprite lookup maps "official" to "android"; the button still gets the
			// original type string.
			string newType = types[i] == "official" ? "android" : types[i];
			buttons[i].InitData(Global.assets.shopSprites.getSprite(newType), types[i]);
			go.transform.SetParent(scrollRect.content, false);
		}

		RectTransform rectTransform = transform as RectTransform;
		// Width is 80 per type plus one extra slot, capped at 490: 3 types give 320, and 6 types
		// give 560, which is capped to 490.
		rectTransform.sizeDelta = new Vector2(Mathf.Min(80 * (n + 1), 490), rectTransform.sizeDelta.y);
	}
	
	/// <summary>
	/// Does nothing before Initialize has built the buttons.
	/// </summary>
	public void ChangeType(string payType)
	{
		if (buttons != null)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].OnTypeChange(payType);
			}
		}
	}
}
