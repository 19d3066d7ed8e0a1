/*
 * Sizes and places the login logo for the current language and platform, then adds a
 * platform-specific logo image as its child. The subtitle shows only for non-English languages on
 * platforms other than Ixnelix, EveryApps and OneStore.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLogo : MonoBehaviour
{
	public GameObject subtitle;
	public Transform loginButtons;

	private CanvasScaler scaler;

	void Start()
	{
		scaler = GetComponentInParent<CanvasScaler>();
		bool isHkTw = Language.CurrentLanguage != "English"
			&& Global.platform != Platform.Ixnelix
			&& Global.platform != Platform.EveryApps 
			&& Global.platform != Platform.OneStore;
		// For example, a non-English language on Tencent with matchWidthOrHeight 1 gives 0.9,
		// which shrinks both the logo and the login buttons; every other case keeps 1.
		float scale = isHkTw == false ? 1 : (scaler.matchWidthOrHeight != 0 ? 0.9f : 1);
		subtitle.SetActive(isHkTw);
		loginButtons.localScale *= scale;
		transform.localScale *= scale;

		if (isHkTw == false)
		{
			transform.localPosition += Vector3.down * 24;
		}

		if (SelectLogo() == false)
		{
			Debug.Log("选择游戏图片失败");
		}
	}

	private bool SelectLogo()
	{
		bool selected = true;
		switch (Global.platform)
		{
			case Platform.Aladin:
            case Platform.Ixnelix:
			case Platform.Tencent:
			case Platform.Line:
                {
                    Image table = Resources.Load<Image>("Prefabs/Login/Logo_SmashIsLand");
                    Image o = Instantiate(table);
                    // Passing false keeps the prefab's local layout under this transform.
                    o.transform.SetParent(transform, false);
                }
				break;
			case Platform.EveryApps:
			case Platform.OneStore:
                {
                    Image table = Resources.Load<Image>("Prefabs/Login/Logo_BingleLand");
                    Image o = Instantiate(table);
                    o.transform.SetParent(transform, false);
                }
                break;
			default:
				// Other platforms get no image, and Start logs a message.
				selected = false;
				break;
		}

		return selected;
	}
}
