/*
 * Builds a long-to-sprite lookup from the serialized pairs in Awake. GetSprite returns an exact
 * match, or failing that the nearest key's sprite with an error logged; an empty table gives null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WheelTexts : MonoBehaviour {
	
	[Serializable]
	public class SpriteMap {    
		public string value;   
		public Sprite sprite;   
	}

	[SerializeField]
	public SpriteMap[] sprites;

	public Dictionary<long,Sprite> dictionary = new Dictionary<long, Sprite>();
	
	void Awake() {
		if (sprites != null) {
			foreach(SpriteMap m in sprites) {
				// Convert.ToInt64 throws on non-numeric text, and a repeated value keeps the last
				// sprite.
				this.dictionary[Convert.ToInt64(m.value)] = m.sprite;

			}
		}
	}
	
	public Sprite GetSprite (long value) {
		Sprite sprite;
		if (this.dictionary.TryGetValue(value, out sprite)) {
			return sprite;
		}

		//value没找到，最接近的value
		long actualValue = 0L;
		long min = long.MaxValue;
		foreach(long key in this.dictionary.Keys) {
			long diff = Math.Abs(key - value);
			// The strict comparison keeps the first key found at the smallest distance.
			if(diff < min){
				min = diff;
				actualValue = key;
			}
		}

		if(this.dictionary.TryGetValue(actualValue, out sprite)) {
			Debug.LogError(string.Format("Unsupported value:{0} Use {1} instead.", value, actualValue));
			return sprite;
		}

		Debug.LogError("Dictionary is empty.");
		return null;
	}
}
