/*
 * Shows the localized description for the parent row's item type, 40 units left of the button; for
 * example, type value 2 reads "UI.shop.desc.item2".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopItemBtn : MonoBehaviour {

	void Awake () {
		GetComponent<Button> ().onClick.AddListener (OnClick);
	}

	void OnClick () {
		int type = (int)GetComponentInParent<UIShopListItem>().type;
		string txt = Language.GetText (string.Format ("UI.shop.desc.item{0}", type));
		UIShopItemDesc.Show (transform.position + Vector3.left * 40, txt);
		if (GetComponent<UIClickAudio> () == null) {
			AudioPlayer.Play ("UIClick.mp3");
		}
	}
}
