/*
 * Loads a nickname-and-avatar editor from a prefab once and shows it in a popup. When shown, the
 * popup steps quickly through every head index until it reaches the last one, unless the player
 * steps through heads by hand. The head property wraps the index around 0..totalCount and, while
 * the popup is active, broadcasts an "updateData" message with a "head/N" path on each change.
 * Saving writes the chosen head and trimmed nickname to Global.userData, then destroys the panel
 * after the hide animation. Show returns null until Initialize has completed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Holoville.HOTween;

public class ChangeNickPanel : MonoBehaviour
{
	private static ChangeNickPanel mInstance;
	public InputField	inputField;
	public Text			placeholder;

	private int totalCount;
	private int mHead;
	private bool stopAnimation;

	private Popup popup;

	void Awake(){
		popup = GetComponentInChildren<Popup>();
	}

	
	public static IEnumerator Initialize()
	{
		if(mInstance == null){
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/NewbieGuide/ChangeNickPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = Instantiate(prefab) as GameObject;
			mInstance = go.GetComponent<ChangeNickPanel>();
		}
	}
	
	public static GameObject Show(){
		if(mInstance != null){
			mInstance.StartCoroutine(mInstance.ShowInternal());
			return mInstance.gameObject;
		}
		return null;
	}

	public IEnumerator ShowInternal(){
		// totalCount is the highest valid index, so with 10 heads the index runs from 0 to 9.
		totalCount = Global.assets.heads.Length - 1;
		yield return StartCoroutine(popup.Show(false));

		head = 0;
		placeholder.text = Global.userData.nick;
		inputField.text = Global.userData.nick;
		stopAnimation = false;
		StartCoroutine(HeadAnimation());
	}

	public IEnumerator HeadAnimation(){
		while(true){
			yield return new WaitForSeconds(0.05f);
			// Advances one head every 0.05 s, so with 10 heads the animation stops at index 9
			// after about half a second.
			if(stopAnimation || head == totalCount) break;
			++head;
		}
	}

	public void PreviousHead(){
		// Any manual step cancels the running animation.
		stopAnimation = true;
		--head;
	}

	public void NextHead(){
		stopAnimation = true;
		++head;
	}

	public void OnSave(){
		string nowText = inputField.text.Trim();
		// A blank or whitespace-only entry keeps the current nickname.
		if(string.IsNullOrEmpty(nowText)){
			nowText = Global.userData.nick;
		}
		Global.userData.head = mHead;
		Global.userData.nick = nowText;
		StartCoroutine(Hide());
	}

	private IEnumerator Hide(){
		yield return StartCoroutine(popup.Hide(false));
		Destroy(gameObject);
	}

	int head{
		get{ return mHead; }
		set{
			// Wraps around: stepping below 0 jumps to totalCount, and stepping past totalCount
			// returns to 0.
			if(value < 0){ value = totalCount; }
			else if(value > totalCount){ value = 0; }
			if(mHead == value){ return; }
			mHead = value;
			if(popup.gameObject.activeSelf){
				BroadcastMessage("updateData", Utils.Hash("head", "head/" + mHead));
			}
		}
	}
}
