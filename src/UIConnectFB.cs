/*
 * Fills the Facebook-connect panel with one instantiated item per localized description line,
 * after loading the item prefab asynchronously. It then registers the header text, those items and
 * the button, in that order, with UIGroupAppear. FBLogin raises the account-binding event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIConnectFB : MonoBehaviour {
	void Awake() {
		StartCoroutine(OnAwake());
	}

	IEnumerator OnAwake(){
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FB_Connect_Item");
		yield return request;
		var item = request.asset as GameObject;
		string[] desc = Language.GetArray("UI.friends.connectFB");
		Transform container = transform.FindChild("Content");
		var ht = new Hashtable();
		GameObject obj = null;

		UIGroupAppear group = GetComponent<UIGroupAppear>();
		// The two extra slots hold the header text at index 0 and the button at the last index.
		group.items = new GameObject[desc.Length + 2];
		group.items[0] = transform.FindChild("Content/Text").gameObject;

		for(int i = 0, l = desc.Length; i < l; i++){
			obj = Instantiate(item);
			// Each item is named by its index and receives its line through an "updateData"
			// broadcast before it is parented.
			obj.name = i.ToString();
			ht["text"] = desc[i];
			obj.BroadcastMessage("updateData", ht);
			obj.transform.SetParent(container, false);
			group.items[i + 1] = obj;
		}
		group.items[group.items.Length - 1] = transform.FindChild("Button").gameObject;
	}

	public void FBLogin(){
		Debug.Log("Connect Facebook.");
		EventCenter.Invoke("BindAccount", 1);
	}
}
