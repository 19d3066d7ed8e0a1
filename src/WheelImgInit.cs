/*
 * Looks up the loaded wheel asset bundle listed for the island at index and loads its Energy and
 * Pointer sprites into a local Hashtable keyed by part name.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;


public class WheelImgInit {
	public static void Init(GameObject root, int index){
		AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleManager.islandAssets[index].wheelAssetBundle);
		Hashtable p = new Hashtable();		
		p ["Crown"] = Utils.Hash ("Image", bundle.LoadAsset<Sprite> ("Energy"));
		p ["Crown"] = Utils.Hash ("Image", bundle.LoadAsset<Sprite> ("Energy"));
		p ["Pointer"] = bundle.LoadAsset<Sprite>("Pointer");
		p ["Mask"] = bundle.LoadAsset<Sprite>("Pointer");
		p ["Energy"] = bundle.LoadAsset<Sprite> ("Energy");
	}
}
