/*
 * Shows one prize slot on the wheel. Parse fills the icon and amount from an OnlineReward, and
 * UpdateState, reached through BroadcastMessage from the box, highlights the slot whose index
 * matches and greys the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOnlineItem : MonoBehaviour
{
	[SerializeField]
	private Sprite normal;
	[SerializeField]
	private Sprite selected;

	[SerializeField]
	private Text num;

	private Image bg;
	private Image icon;
	
	private int index;

	void Awake()
	{
		bg = GetComponent<Image>();
		icon = transform.FindChild("icon").GetComponent<Image>();
	}

	/// <summary>
	/// Enabling applies the highlighted look without sound, so a freshly placed slot starts lit
	/// until the first broadcast.
	/// </summary>
	void OnEnable()
	{
		Focus(false);
	}

	public void Parse(OnlineReward data)
	{
		index = data.index;
		icon.sprite = data.icon;
		icon.SetNativeSize();

		// Amounts of 10000 or more are shown in thousands with integer division, so 12500 becomes
		// "12K".
		num.text = data.num >= 10000 ? string.Format("{0}K", data.num / 1000) : data.num.ToString();
		// Prizes other than tili and money get an "X " prefix and a smaller icon.
		if (data.type != "tili" && data.type != "money")
		{
			num.text = string.Format("X {0}", num.text);
			icon.transform.localScale = Vector3.one * 0.7f;
		}
		else
		{
			icon.transform.localScale = Vector3.one * 0.8f;
		}
	}

	public void UpdateState(int index)
	{
		if (index == this.index) { Focus(true); }
		else { LosingFocus(); }
	}

	void Focus(bool isPlay)
	{
		bg.sprite = selected;
		bg.color = Color.white;
		icon.color = Color.white;
		num.color = Color.white;

		// Only the highlight steps during a spin play the tick sound.
		if (isPlay) { AudioPlayer.Play("olTime.mp3"); }
	}

	void LosingFocus()
	{
		bg.sprite = normal;
		bg.color = Color.gray;
		icon.color = Color.gray;
		num.color = Color.gray;
	}
}
