/*
 * Sends upgradeItem up the hierarchy, naming the item as grandparent_parent.
 */
using UnityEngine;

public class IslandUpgradeItem : MonoBehaviour {

	public void upgrade()
	{
		SendMessageUpwards("upgradeItem",transform.parent.parent.name + "_" + transform.parent.name);
	}
}
