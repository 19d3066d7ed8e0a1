/*
 * Builds the invite-all panel on start. It loads the item prefab, creates one item for each
 * description text, and gives those items and the OK button to UIGroupAppear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIfriendsInviteAll : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/UI_FB_allInvite_Item");
		yield return request;
		GameObject item = request.asset as GameObject;

		string[] desc = new string[]{Language.GetText("UI.friends.inviteAll.tip"),Language.GetText("UI.friends.inviteAll.imgText")};
		Transform container = transform.FindChild("Content");

		Hashtable ht = new Hashtable();
		GameObject obj = null;
		UIGroupAppear group = GetComponent<UIGroupAppear>();
		// There is one slot for each text, plus a last slot for the OK button.
		group.items = new GameObject[desc.Length+1];
		for(int i = 0,l = desc.Length; i < l;i++)
		{
			obj = Instantiate(item) as GameObject;
			obj.name = i.ToString();
			ht["text"] = desc[i];
			// The same table is reused for every item, and each item reads its text during this
			// synchronous broadcast.
			obj.BroadcastMessage("updateData",ht);
			obj.transform.SetParent(container,false);
			group.items[i] = obj;
		}

		group.items[group.items.Length-1] = transform.FindChild("OK").gameObject;

		// Turning the object off and on again fires its disable and enable events after the items
		// have been assigned.
		group.gameObject.SetActive(false);
		group.gameObject.SetActive(true);
	}
}
