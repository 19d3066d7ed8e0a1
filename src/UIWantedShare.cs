/*
 * A dialog created once from a Resources prefab and reused through a static instance, which shows
 * a share notice with the player's name through a Popup and a fading mask. It reports itself to
 * the window system through the WindowChange and CloseWindow events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIWantedShare : MonoBehaviour
{
	private static UIWantedShare mInstance;
    public Popup popup;
    public FadeImage mask;
	public Text text;

    public static IEnumerator Show(string wantedName)
    {
        // The first call loads the prefab asynchronously and instantiates it; later calls reuse
        // the same instance.
        if (mInstance == null)
        {
            yield return 0;
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_Share");
            yield return request;
            GameObject prefab = request.asset as GameObject;
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            mInstance = go.GetComponent<UIWantedShare>();
        }

        yield return 0;
		mInstance.text.text = string.Format(Language.GetText("UI.Wanted.ShareNotice"), wantedName);
        mInstance.ShowInternal();
    }
    
    private void ShowInternal()
    {
        mask.FadeIn();
        StartCoroutine(popup.Show());
        // The close callback lets the window system shut the dialog through the same path as the
        // close button.
        EventCenter.Invoke("WindowChange", new BackInfo(name)
        {
            close = OnCloseClick
        });
    }

    public void OnCloseClick()
    {
        mask.FadeOut();
        StartCoroutine(popup.Hide());
        EventCenter.Invoke("CloseWindow", new BackInfo(name)
        {
            isCleanList = true
        });
    }

	public void OnShareClick()
	{
		// OnCloseClick is passed as the callback, so the dialog closes through it when sharing
		// calls back.
		FacebookDelegate.Share("wanted", OnCloseClick, null);
	}
}
