/*
 * Puts a sprite on the Image of an object found under a given transform: either a sprite passed
 * in, or one built from a texture downloaded from a URL. Each instance adds its transform to a
 * shared static map in Awake and removes it in OnDestroy. The static SetSprite and SetHead find an
 * instance through GetSetter. round is the configured setting, while actualRound decides whether
 * the next URL load is rounded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[AddComponentMenu("Brarolia/ImageSetter")]
[RequireComponent (typeof(Image))]
public class ImageSetter : MonoBehaviour {
	public bool round = false;
	[HideInInspector]
	public bool actualRound = false;
	private Image image;
	/// <summary>
	/// Shared by all instances and keyed by transform, so a second ImageSetter on the same
	/// transform is logged and not added.
	/// </summary>
	private static Dictionary<Transform, ImageSetter> setters = new Dictionary<Transform, ImageSetter> ();

	void Awake ()
	{
		actualRound = round;
		if (setters.ContainsKey(this.transform)) {
			Debug.LogError("The transform already has anther ImageSetter.");
			return;
		}
		setters.Add(this.transform, this);
		image = this.GetComponent<Image>();
	}

	void OnDestroy()
	{
		if (setters.ContainsKey(this.transform)) {
			setters.Remove(this.transform);
		}
	}

	public Sprite sprite {  set { image.sprite = value; } }
	public IEnumerator SetURL (string url) {
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			// The whole texture becomes the sprite, with its pivot at the bottom-left corner; a
			// failed download keeps the current sprite.
			var texture = actualRound? UIUtils.RoundTexture(www.texture) : www.texture;
			var rect = new Rect(0, 0, texture.width, texture.height);
			var sprite = Sprite.Create(texture, rect, Vector2.zero);
			this.sprite = sprite;
		}
		else {
			Debug.LogWarning("Load Image Error. Url:" + url + " Error:" + www.error);
		}
	}

	public static void SetSprite(Transform target, Sprite sprite) {
		var setter = GetSetter (target);
		if (setter != null) {
			setter.actualRound = setter.round;
			setter.sprite = sprite;
		}
	}

	public static void SetHead(Transform parent, int head, string platformHeadURL) {
		var setter = GetSetter (parent);
		if (setter != null) {
			if (head > 0) {
				// A positive head uses a built-in sprite that is never rounded; zero or below
				// loads the platform URL with the configured rounding.
				setter.actualRound = false;
				setter.sprite = Global.GetHead (head);
			} else {
				setter.actualRound = setter.round;
				CoroutineProxy.Start(setter.SetURL (platformHeadURL));
			}
		}
	}

	private static ImageSetter GetSetter(Transform parent) {
		foreach (var pair in setters) {
			// IsChildOf is also true for parent itself; when several entries match, the first one
			// enumerated is returned.
			if (pair.Key.IsChildOf(parent)) {
				return pair.Value;
			}
		}
		return null;
	}
}
