/*
 * Builds the reward panel content: it loads the item prefab asynchronously and adds one item per
 * localized tip line under "Content". It then registers the header text, those items and the OK
 * button, in that order, with UIGroupAppear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIfriendsGetReward : MonoBehaviour {
	IEnumerator Start(){
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FB_Reward_Item");
		yield return request;
		var item = request.asset as GameObject;
		string[] desc = Language.GetArray("UI.friends.reward.tips");
		Transform container = transform.FindChild("Content");
		var ht = new Hashtable();
		GameObject obj = null;
		
		UIGroupAppear group = GetComponent<UIGroupAppear>();
		// The two extra slots hold the header at index 0 and the OK button at the last index.
		group.items = new GameObject[desc.Length + 2];
		group.items[0] = transform.FindChild("Content/Text").gameObject;

		for(int i = 0, l = desc.Length; i < l; i++){
			obj = Instantiate(item);
			obj.name = i.ToString();
			ht["text"] = desc[i];
			obj.BroadcastMessage("updateData", ht);
			obj.transform.SetParent(container, false);
			group.items[i + 1] = obj;
		}
		group.items[group.items.Length - 1] = transform.FindChild("OK").gameObject;
	}

}
