using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab buttons of which at most one is selected; -1 selects none. A click selects that tab, and
/// every change of selectedIndex, by click or by code, raises onChanged.
/// </summary>
public class TabGroup : MonoBehaviour
{
	public Button[] buttons;
	public System.Action<int> onChanged;

	private int mSelectedIndex = -1;

	void Awake()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			int index = i;
			buttons[i].onClick.AddListener(() => selectedIndex = index);
		}
	}

	public int selectedIndex
	{
		get
		{
			return mSelectedIndex;
		}
		set
		{
			if (mSelectedIndex == value)
			{
				return;
			}
			mSelectedIndex = value;
			// The selected tab is shown pressed and cannot be clicked again.
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].interactable = i != value;
			}
			if (onChanged != null)
			{
				onChanged(value);
			}
		}
	}
}
