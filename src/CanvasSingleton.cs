/*
 * Lazily creates one TopTip canvas from a prefab, keeps it across scene loads and returns the
 * cached RectTransform. A new one is made if the cached one has been destroyed.
 */
using UnityEngine;

/// <summary>
/// 全局唯一的TopTip窗口
/// TopTip表顶部的消息提示框
/// 在SelectHome场景还没有进入IslandLoading场景时打开
/// </summary>
public class CanvasSingleton : MonoBehaviour {


	private static RectTransform canvas;
	public static RectTransform GetCanvas()
	{
		if (canvas == null) //第一次创建
		{

			GameObject go = Resources.Load<GameObject>("Prefabs/UI/TopTipCanvas");
			canvas = GameObject.Instantiate(go).GetComponent<RectTransform>();
			GameObject.DontDestroyOnLoad(canvas.gameObject);
		}
		return canvas;
	}
}
