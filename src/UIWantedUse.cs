/*
 * A dialog created once from a prefab and reused, which asks the player to confirm using a wanted
 * item on a target whose uid and name it stores. On confirm it posts the uid to the server, and on
 * success updates the item count, closes, plays the effect and later opens the share dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIWantedUse : MonoBehaviour
{
	private static UIWantedUse mInstance;
	public Popup popup;
	public FadeImage mask;
	public Text text;

	private string wanteduid = string.Empty;
	private string wantedName = string.Empty;

	public static IEnumerator Show(string uid, string tName)
	{
		if (mInstance == null)
		{
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_Wanted_Use");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<UIWantedUse>();
		}
		
		yield return 0;
		// Stored on the shared instance, so a later Show replaces the target of an earlier one.
		mInstance.wanteduid = uid;
		mInstance.wantedName = tName;
		mInstance.text.text = string.Format(Language.GetText("UI.Wanted.UseNotice"), mInstance.wantedName);
		mInstance.ShowInternal();
	}
	
	private void ShowInternal()
	{
		mask.FadeIn();
		StartCoroutine(popup.Show());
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

	public void OnUseClick()
	{
		// The loading indicator stays on until the request succeeds or every attempt fails.
		EventCenter.Invoke("LoadingActive", true);
		WWWForm form = new WWWForm();
		form.AddField("puid", wanteduid);
		StartCoroutine(UseWanted(form));
	}

	private IEnumerator UseWanted(WWWForm form)
	{
		// Each response without ret equal to 0 uses one of three attempts; a missing ret reads as
		// int.MinValue and counts as a failure.
		int retryTimes = 3;		
		while (retryTimes > 0) 
		{
			var operation = HTTP.Submit("tongji/use/", form);
			yield return StartCoroutine(operation);
            // Set after every response, whether it succeeded or not.
            UIBadman.canRequest = true;
			LitJson.JsonData json = operation.GetJsonData();
			
			if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
			{
				// Keeps the current count when the response has no "tongjiling" key.
				Global.userData.wantedCount = JsonUtils.GetInt(json, "tongjiling", Global.userData.wantedCount);
				
				EventCenter.Invoke("MessageBackToNormal", wanteduid);
								
				OnCloseClick();
				EventCenter.Invoke("LoadingActive", false);
				WantedEffect.PlayAddEffect();

				// The share dialog opens 2.5 seconds after the effect is triggered.
				yield return new WaitForSeconds(2.5f);
				StartCoroutine(UIWantedShare.Show(wantedName));
				
				Debug.Log("使用通缉令成功");
				yield break;
			}
			
			retryTimes--;
		}
		
		if (retryTimes == 0)
		{
			NetUtils.BadNetwork();
		}
		
		EventCenter.Invoke("LoadingActive", false);
	}
}
