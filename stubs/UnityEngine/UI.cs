// Stand-in for the Unity engine (not Unity): the UI classes keep the state scripts set and read;
// nothing is drawn. Clicks come from the host (EngineHost.Click).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool overrideSorting;
		public float scaleFactor = 1;
		/// <summary>
		/// Does nothing here; Unity runs pending layout and canvas updates.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		Color col = Color.white;
		public virtual Color color { get { return col; } set { col = value; } }
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
		public virtual void SetNativeSize() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		/// <summary>
		/// Both cross-fades set color at once and ignore the duration, while Unity tweens the
		/// CanvasRenderer's color and leaves color unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = col; c.a = alpha; col = c; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { col = targetColor; }
	}

	public class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Text : MaskableGraphic
	{
		string content = "";
		public virtual string text { get { return content; } set { content = value ?? ""; } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public float lineSpacing = 1;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		// Text is not laid out here: a character is taken as half the font size wide, a line as the size high.
		public float preferredWidth { get { return (content.Split('\n').Max(l => l.Length)) * fontSize * 0.5f; } }
		public TextGenerator cachedTextGenerator { get { return new TextGenerator { lineCount = Mathf.Max(1, Mathf.RoundToInt(preferredHeight / (fontSize * lineSpacing))) }; } }
		public float preferredHeight
		{
			get
			{
				float width = rectTransform.rect.width;
				int lines = content.Split('\n').Sum(l => width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / width)) : 1);
				return lines * fontSize * lineSpacing;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public enum OriginHorizontal { Left, Right }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public float fillAmount = 1;
		public bool fillClockwise = true;
		public int fillOrigin;
		public bool preserveAspect, fillCenter = true;
		public float preferredWidth { get { return sprite == null ? 0 : sprite.rect.width; } }
		public float preferredHeight { get { return sprite == null ? 0 : sprite.rect.height; } }
		public override void SetNativeSize()
		{
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class TextGenerator
	{
		public int lineCount;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable = true;
		public Transition transition = Transition.ColorTint;
		public Graphic targetGraphic;
		public bool IsInteractable()
		{
			// Every CanvasGroup above counts here; Unity stops at one with ignoreParentGroups set.
			foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>()) if (!g.interactable) return false;
			return interactable;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// The pointer button is not checked here; Unity clicks only on the left button.
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		public Graphic graphic;
		bool on;
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				// Unlike Unity, setting false can leave a group whose allowSwitchOff is false with
				// no toggle on; only clicks are refused.
				on = value;
				if (on && group != null) foreach (Toggle t in group.toggles.Where(t => t != this)) t.isOn = false;
				// The graphic's object is switched on and off here; Unity fades its alpha instead.
				if (graphic != null) graphic.gameObject.SetActive(on);
				onValueChanged.Invoke(on);
			}
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable() && !(on && group != null && !group.allowSwitchOff)) isOn = !isOn;
		}
		void OnEnable() { if (group != null && !group.toggles.Contains(this)) group.toggles.Add(this); }
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff;
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
		public void SetAllTogglesOff() { foreach (Toggle t in toggles) t.isOn = false; }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public ContentType contentType;
		public LineType lineType;
		/// <summary>
		/// Always false in this stub, and ActivateInputField does nothing, so no field gains focus.
		/// </summary>
		public bool isFocused { get { return false; } }
		string content = "";
		public string text
		{
			get { return content; }
			set
			{
				value = value ?? "";
				// Only the character limit is applied; Unity also strips newlines in single-line
				// fields and filters characters by content type.
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (content == value) return;
				content = value;
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
		public void ActivateInputField() { }
		/// <summary>
		/// Raises onEndEdit on every call here; Unity does so only when the field was being edited.
		/// </summary>
		public void DeactivateInputField() { onEndEdit.Invoke(content); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		public RectTransform fillRect, handleRect;
		float current;
		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (current == v) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue { get { return Mathf.InverseLerp(minValue, maxValue, value); } set { this.value = Mathf.Lerp(minValue, maxValue, value); } }
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public MovementType movementType = MovementType.Elastic;
		public float decelerationRate = 0.135f, elasticity = 0.1f, scrollSensitivity = 1;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		RectTransform view { get { return viewport != null ? viewport : (RectTransform)transform; } }
		Vector2 range
		{
			get
			{
				Vector2 d = content == null ? Vector2.zero : content.rect.size - view.rect.size;
				return new Vector2(Mathf.Max(d.x, 0), Mathf.Max(d.y, 0));
			}
		}
		// Position 0 shows the content's left/bottom edge, 1 its right/top edge.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}
		public float horizontalNormalizedPosition
		{
			get { return range.x <= 0 ? 0 : -content.anchoredPosition.x / range.x; }
			set { Move(0, -value * range.x); }
		}
		public float verticalNormalizedPosition
		{
			get { return range.y <= 0 ? 0 : 1 - content.anchoredPosition.y / range.y; }
			set { Move(1, (1 - value) * range.y); }
		}
		void Move(int axis, float position)
		{
			if (content == null) return;
			Vector2 p = content.anchoredPosition;
			if (p[axis] == position) return;
			p[axis] = position;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		public void StopMovement() { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData)
		{
			// The delta is added straight to anchoredPosition, with no clamping, elasticity,
			// inertia, velocity or button check, unlike Unity.
			Vector2 p = content.anchoredPosition + eventData.delta;
			if (!horizontal) p.x = content.anchoredPosition.x;
			if (!vertical) p.y = content.anchoredPosition.y;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
		/// <summary>
		/// These do nothing here; only HorizontalOrVerticalLayoutGroup's LateUpdate places
		/// children.
		/// </summary>
		public void SetLayoutHorizontal() { }
		public void SetLayoutVertical() { }
		public void CalculateLayoutInputHorizontal() { }
		public void CalculateLayoutInputVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth = true, childControlHeight = true;

		// The layout pass (Unity runs it before drawing): the shown children one after another from
		// the top left, each its LayoutElement's preferred size where the group controls the size.
		void LateUpdate()
		{
			// childAlignment, childForceExpand and flexible sizes are ignored, and sizes come only
			// from LayoutElement, not from elements such as Text or Image as in Unity.
			bool vertical = this is VerticalLayoutGroup;
			Rect r = ((RectTransform)transform).rect;
			float at = vertical ? padding.top : padding.left;
			for (int i = 0; i < transform.childCount; i++)
			{
				var c = transform.GetChild(i) as RectTransform;
				LayoutElement e = c == null ? null : c.GetComponent<LayoutElement>();
				if (c == null || !c.gameObject.activeSelf || e != null && e.ignoreLayout) continue;
				Vector2 size = c.rect.size;
				if (childControlWidth && e != null && e.preferredWidth >= 0) size.x = e.preferredWidth;
				if (childControlHeight && e != null && e.preferredHeight >= 0) size.y = e.preferredHeight;
				c.anchorMin = c.anchorMax = Vector2.up;
				c.sizeDelta = size;
				float x = r.xMin + (vertical ? padding.left : at) + size.x * c.pivot.x;
				float y = r.yMax - (vertical ? at : padding.top) - size.y * (1 - c.pivot.y);
				c.localPosition = new Vector3(x, y, c.localPosition.z);
				at += (vertical ? size.y : size.x) + spacing;
			}
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		/// <summary>
		/// No cells are laid out by this stub.
		/// </summary>
		public Vector2 cellSize = new Vector2(100, 100), spacing;
	}

	public class ContentSizeFitter : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		/// <summary>
		/// No scaling is done here; Canvas.scaleFactor stays as set.
		/// </summary>
		public ScaleMode uiScaleMode;
		public ScreenMatchMode screenMatchMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
	}

	public class GraphicRaycaster : UIBehaviour { }

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0, uv1;
		public Vector4 tangent;
		public static UIVertex simpleVert { get { return new UIVertex { color = Color.white, normal = Vector3.back }; } }
	}

	/// <summary>The vertices a Graphic would draw (kept, never drawn).</summary>
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();
		public int currentVertCount { get { return verts.Count; } }
		public int currentIndexCount { get { return indices.Count; } }
		public void Clear() { verts.Clear(); indices.Clear(); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
		public void AddVert(UIVertex v) { verts.Add(v); }
		public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			Clear();
			verts.AddRange(stream);
			for (int i = 0; i < stream.Count; i++) indices.Add(i);
		}
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(indices.Select(i => verts[i]));
		}
		public void Dispose() { }
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0, 0, 0, 0.5f);
		public Vector2 effectDistance = new Vector2(1, -1);
		public bool useGraphicAlpha = true;
		/// <summary>
		/// Adds no shadow or outline vertices here, unlike Unity.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh) { }
	}

	public class Outline : Shadow { }

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both calls do nothing here; Unity rebuilds or queues the layout.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
