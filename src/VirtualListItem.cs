/*
 * Placeholder inside VirtualList that holds at most one content child, sizes itself to fit that
 * child and centres it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VirtualListItem : MonoBehaviour
{
	[HideInInspector] public LayoutElement layoutElement;
	
	[HideInInspector] private RectTransform mChild;
	public RectTransform child {
		get {
			//fix,unity有回收机制，有时候物体被回收了
			if(mChild != null && mChild.parent != this.transform) {
				mChild = null;
			}
			return mChild;
		}
		set {
			// Replacing an existing child with another one is refused; setting null clears the
			// slot without moving the old child.
			if(child != null && value != null) {
				Debug.LogError("VirtualListItem already has a child.");
				return;
			}
			
			mChild = value;
			if(mChild != null) {
				float width = 0;
				float height = 0;
				LayoutElement layout = this.GetComponent<LayoutElement>();
				if(layout != null) {
					width = layout.preferredWidth;
					height = layout.preferredHeight;
				}
				
				// Preferred sizes win; the child's sizeDelta fills only an axis left at 0.
				if(width == 0 && mChild.sizeDelta.x != 0) {
					width = mChild.sizeDelta.x;
				}
				
				if(height == 0 && mChild.sizeDelta.y != 0) {
					height = mChild.sizeDelta.y; 
				}
				
				if(width != 0) {
					layoutElement.preferredWidth = width;
				}
				
				if(height != 0) {
					layoutElement.preferredHeight = height;
				}
				
				mChild.SetParent(this.transform, false);
				mChild.anchorMax = mChild.anchorMin = Vector2.one * 0.5f;
				// Offsets by size times (pivot - 0.5) so the rect is centred whatever its pivot;
				// for example, 100x50 with pivot (0,0) sits at (-50,-25).
				mChild.anchoredPosition = Vector2.Scale(mChild.sizeDelta, mChild.pivot - Vector2.one * 0.5f);
			}
		}
	}

	void Awake (){
		layoutElement = GetComponent<LayoutElement>();
	}
}
