/*
 * Shows a loading overlay while any request for it is open. Each true LoadingActive event counts
 * up, each false counts down to no lower than zero, and the overlay shows while the count is above
 * zero.
 */
using UnityEngine;

public class GameLoading : MonoBehaviour
{
	/// <summary>
	/// Global.isPopup reads this count, and Global.Reset sets it to zero.
	/// </summary>
	public static int activeTimes = 0;

	private void Awake()
	{
		EventCenter.AddListener("LoadingActive", OnLoadingActive);
		base.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		EventCenter.RemoveListener("LoadingActive", OnLoadingActive);
	}

	private void OnLoadingActive(object args)
	{
		bool active = (bool)args;
		if (active)
		{
			activeTimes++;
		}
		else
		{
			activeTimes--;
			if (activeTimes <= 0)
			{
				activeTimes = 0;
			}
		}
		base.gameObject.SetActive(activeTimes != 0);
	}
}
