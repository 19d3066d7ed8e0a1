/*
 * Draws the stretchable center of a nine-sliced UI Image as a separate mesh object parented under
 * a scene object named "FillCenter", and keeps that mesh sized and placed over the Image's inner
 * rectangle each frame. Awake computes border-based padding, spawns the mesh prefab for the chosen
 * type and sets up its material. Start and LateUpdate call Fill, which recomputes scale and
 * position only when the rect, world scale or position has changed. A static current instance
 * limits active fills to one identify at a time. The fillEnabled property hides the Image's own
 * center while the mesh is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FillCenter : MonoBehaviour
{
	/// <summary>
	/// Shared parent for every spawned center mesh; found once by name, and if no such object
	/// exists Awake returns before creating a mesh, so Fill does nothing.
	/// </summary>
	private static Transform container;
	private static FillCenter current;

	/// <summary>
	/// Non-Texture types share one material per type, so its texture offset and scale are set only
	/// by the first instance of each type.
	/// </summary>
	private static List<FillCenterType> settedTypes = new List<FillCenterType>();
	/// <summary>
	/// Appended to "default" so that unnamed instances get distinct identifiers such as default0
	/// and default1.
	/// </summary>
	private static int identifyIncrement = 0;
	private static string defaultIdentify = "default";
	public FillCenterType type;
	public Color color;
	public Texture texture;

	public string identify = defaultIdentify;

	private bool mFillEnabled;
	private Image image;
	/// <summary>
	/// The starting values for lossyScale and position differ from any real transform, so the first
	/// Fill always applies both scale and position.
	/// </summary>
	private Vector3 lossyScale = Vector3.zero;
	private Vector3 position = new Vector3(-10000, -10000, -10000);
	private Vector4 border;
	private Rect rect = new Rect();
	private Rect centerRect = new Rect();
	private GameObject center;
	private Vector2 scaleOffset = Vector2.one * 1.5f;
	private Vector3 positionOffset = Vector3.zero;

	private void Awake()
	{
		if (container == null)
		{
			var obj = GameObject.Find("FillCenter");
			if (obj == null) return;
			container = obj.transform;
		}
		if (string.IsNullOrEmpty(identify) || identify.Trim() == defaultIdentify) identify = defaultIdentify + (identifyIncrement ++);
		identify = identify.Trim();
		image = GetComponent<Image>();
		border = image.sprite.border;
		// Shifts the mesh toward a side that has a border and away from one that has none; with
		// border (10,0,0,0), x becomes -1.5, and with borders on both sides the shifts cancel to
		// 0.
		positionOffset.x = (border.x == 0? 0 : -scaleOffset.x) + (border.z == 0? 0 : scaleOffset.x);
		positionOffset.y = (border.y == 0? 0 : -scaleOffset.y) + (border.w == 0? 0 : scaleOffset.y);
		// Padding is doubled when only one side has a border and zeroed when neither does; border
		// (10,0,0,0) gives scaleOffset.x 3, so together with the -1.5 shift the mesh extends 3
		// units under the left border only.
		scaleOffset.x *= border.x == 0 && border.z == 0? 0 : (border.x != 0 && border.z != 0? 1 : 2);
		scaleOffset.y *= border.y == 0 && border.w == 0? 0 : (border.y != 0 && border.w != 0? 1 : 2);
		center = Instantiate(Global.assets.fillCenterPrefabs[(int)type]);
		center.transform.SetParent(container, false);
		if (type == FillCenterType.Color)
		{
			var render = center.GetComponentInChildren<MeshRenderer>();
			render.material.color = color;
		}
		else
		{
			var render = center.GetComponentInChildren<MeshRenderer>();
			Material material = null;
			Texture texture = null;
			if (type != FillCenterType.Texture)
			{
				material = render.sharedMaterial;
				texture = material.mainTexture;
				// A repeat instance of a shared type leaves texture null, which skips the UV setup
				// below.
				if (settedTypes.Contains(type)) texture = null;
				else settedTypes.Add(type);
			}
			else
			{
				material = render.material;
				texture = this.texture;
			}
			if (texture != null)
			{
				var offset = new Vector2();
				// Offset and scale map the UVs onto the texture's inner area; a 100-wide texture
				// with borders 10 and 20 gives offset 0.1 and scale 0.7.
				offset.x = border.x / texture.width;
				offset.y = border.y / texture.height;
				var scale = new Vector2();
				scale.x = (texture.width - border.x - border.z) / texture.width;
				scale.y = (texture.height - border.y - border.w) / texture.height;
				material.mainTexture = texture;
				material.mainTextureOffset = offset;
				material.mainTextureScale = scale;
			}
		}
		// Runs the setter now that center and image exist, which turns off the Image's own center
		// fill.
		fillEnabled = true;
	}

	private void Start()
	{
		Fill();
	}

	private void OnEnable()
	{
		if (center != null)
		{
			center.gameObject.SetActive(mFillEnabled);
		}
		// Only one identify may fill at a time; an instance with another identify is left disabled
		// with a warning, while one with the same identify takes over current.
		if (current != null && current.identify != identify)
		{
			Debug.LogWarning("FillCenter can only active one at the same time. Current:" + Utils.GetTransformPath(current.transform, true) + " Now:" + Utils.GetTransformPath(transform, true));
			fillEnabled = false;
		}
		else
		{
			current = this;
			fillEnabled = true;
		}
	}

	private void OnDisable()
	{
		if (center != null)
		{
			center.gameObject.SetActive(false);
		}
		// Frees the slot so another instance can become current when enabled.
		if (current == this) current = null;
	}

	private void OnDestroy()
	{
		if (center != null) Destroy(center);
	}

	private void LateUpdate()
	{
		Fill();
	}

	private void Fill()
	{
		if (center == null) return;
		var currentRect = image.rectTransform.rect;
		var currentLossyScale = transform.lossyScale;
		var currentPosition = transform.position;
		bool scaleChange = false;
		bool positionChange = false;

		if (rect != currentRect)
		{
			var tryCenterRect = new Rect(currentRect);
			tryCenterRect.xMin += border.x;
			tryCenterRect.xMax -= border.z;
			tryCenterRect.yMin += border.y;
			tryCenterRect.yMax -= border.w;
			// Width or height changes need a rescale, and a moved center needs repositioning; both
			// are compared against the previous inner rect.
			scaleChange = centerRect.width != tryCenterRect.width || centerRect.height != tryCenterRect.height;
			positionChange = centerRect.center != tryCenterRect.center;
			centerRect = tryCenterRect;
		}
		scaleChange = scaleChange || lossyScale != currentLossyScale;
		// A world-scale change also moves the inner rect's center in canvas space, so it forces a
		// reposition as well.
		positionChange = positionChange || position != currentPosition || lossyScale != currentLossyScale;
		if (scaleChange)
		{
			var size = Vector3.forward;
			// Converts the inner rect into canvas-local units: width 100 with lossy scale 0.01 on
			// a canvas scaled 0.01 gives 100, then padding 1.5 gives 101.5, which Mathf.Round
			// takes to 102; z stays 1 from Vector3.forward.
			size.x = centerRect.width * currentLossyScale.x / Global.canvas.transform.localScale.x;
			size.y = centerRect.height * currentLossyScale.y / Global.canvas.transform.localScale.y;
			size.x = Mathf.Round(size.x + scaleOffset.x);
			size.y = Mathf.Round(size.y + scaleOffset.y);
			center.transform.localScale = size;
		}
		if (positionChange)
		{
			// Maps the inner rect's center from this Image's local space to world space, then into
			// canvas space, where the mesh's localPosition applies.
			var pos = Global.canvas.transform.InverseTransformPoint(transform.TransformPoint(centerRect.center));
			center.transform.localPosition = pos + positionOffset;
		}
		lossyScale = currentLossyScale;
		position = currentPosition;
		rect = currentRect;
	}

	public bool fillEnabled
	{
		get
		{
			return mFillEnabled;
		}
		set
		{
			mFillEnabled = value;
			if (center != null && image != null)
			{
				// The Image's own center is drawn only while the mesh fill is off, and the mesh is
				// shown only if this object is also active.
				image.fillCenter = !mFillEnabled;
				center.gameObject.SetActive(gameObject.activeSelf && mFillEnabled);
			}
		}
	}
}
