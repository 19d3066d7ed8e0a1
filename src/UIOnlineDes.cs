/*
 * Builds and shows the wheel's rules popup. Initialize loads the prefab and hides its mask, then
 * waits until OnlineData has loaded. It then adds one Text per localized rule line, each formatted
 * with the online time. Show fades a white mask in behind the popup, and Hide closes the popup,
 * reopens the wheel window and fades the mask out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;

public class UIOnlineDes : MonoBehaviour 
{
    private static UIOnlineDes uiDes;
    private Popup popUp;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private Transform box;


    public static IEnumerator Initialize()
    {
        ResourceRequest request = Resources.LoadAsync("Prefabs/UI/UI_OnlineDes");
        yield return request;
        uiDes = (Instantiate(request.asset as GameObject) as GameObject).GetComponent<UIOnlineDes>();
        uiDes.popUp = uiDes.GetComponentInChildren<Popup>();
        uiDes.mask.SetActive(false);

        // Loops every frame until the detail request has succeeded. onlineTime comes from
        // SetContent and can still be null here, which string.Format shows as empty text.
        while (!OnlineData.isDataBack)
        {
            yield return 0;
        }

        string[] strs = Language.GetArray("UI.Online.RuleContent");
        foreach (string str in strs)
        {
            GameObject go = new GameObject();
            Text txt = go.AddComponent<Text>();
            txt.color = new Color32(186, 81, 0, 255);
			txt.text = string.Format(str, OnlineData.onlineTime);
			txt.fontSize = 26;
            Language l = go.AddComponent<Language>();
            l.font = Language.FontType.LightFont;
            go.transform.SetParent(uiDes.box);
            go.transform.localScale = Vector3.one;
        }
    }

	public static void Show() { uiDes._Show(); }
	void _Show()
	{
		var backInfo = new BackInfo(name);
		backInfo.close = Hide;
		EventCenter.Invoke("WindowChange" , backInfo);
		StartCoroutine(popUp.Show(false));
		mask.SetActive(true);
		var image = mask.GetComponent<Image>();
		// Killing any running tween first keeps an earlier fade-out from deactivating the mask
		// after it reappears.
		HOTween.Kill(image);
		image.color = new Color( 1, 1, 1, 0 );
		HOTween.To(image, 0.5f, new TweenParms().Prop( "color", Color.white ));
	}

	public void Hide()
	{
		var backInfo = new BackInfo(name);
		EventCenter.Invoke("CloseWindow" , backInfo);
		StartCoroutine(popUp.Hide(false));
		// Closing the rules returns to the wheel window.
		UIOnline.Show();
		HOTween.To(mask.GetComponent<Image>(), 0.5f, new TweenParms().Prop( "color", new Color( 1, 1, 1, 0 ) ).OnComplete( () => mask.SetActive(false) ));
	}
}
