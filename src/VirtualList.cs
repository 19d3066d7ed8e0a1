/*
 * Virtualized scroll list. Setting itemCount fills the ScrollRect content with pooled
 * placeholders, sized to the maximum item size and added over several frames. On each change of
 * the rounded scroll position, a coroutine asks requestItem for content for placeholders inside
 * the visible rect, and hides or releases content outside it. Initialize must build the static
 * pool before any items are set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class VirtualList : MonoBehaviour
{
	/// <summary>
	/// One placeholder per index; a slot's child is the caller-supplied content currently shown
	/// there.
	/// </summary>
	private VirtualListItem[] items = new VirtualListItem[0];
	private static bool isInitialized = false;

	public ReqeustItem requestItem;
	public ReleaseItem releaseItem;
	public float itemMaxWidth;
	public float itemMaxHeight;
	public float gap;
	public bool autoActiveItem=true;

	private ScrollRect scrollRect;
	private RectMask2D mask;
	private Rect visibleRect = new Rect();
	/// <summary>
	/// Reset marker for the last handled scroll value; it forces the next LateUpdate to re-check
	/// visibility.
	/// </summary>
	private Vector2 previousValue = -Vector2.one;
	private Rect maskRect;
	private Coroutine itemCoroutine;
	private Coroutine changedCoroutine;
	private int mItemCount = 0;
	private bool mDeactiveRelease = false;
	
	private void Awake()
	{
		OnAwake();
	}
	
	
	private bool isAwaked = false;
	/// <summary>
	/// Guarded so that the itemCount setter can fetch the components even before Awake has run.
	/// </summary>
	private void OnAwake() {
		if(isAwaked){
			return;
		}
		isAwaked = true;
		scrollRect = GetComponent<ScrollRect>();
		mask = GetComponentInChildren<RectMask2D>();
	}

	private void LateUpdate() {

		if(itemCoroutine != null) {
			return;
		}
		
		// Rounded to three decimals, for example 0.12345 becomes 0.123, so tiny drift does not
		// restart the pass.
		Vector2 value = FormatValue(scrollRect.normalizedPosition);
		if(value == previousValue) {
			return;
		}
		
		// The visible rect is rebuilt when it was never built or when the mask's size has changed.
		if(visibleRect.size == Vector2.zero || mask.rectTransform.rect != maskRect) {
			visibleRect = GetVisibleRect();
			previousValue = -Vector2.one;
		}
		
		if(requestItem == null || items.Length == 0 || scrollRect == null || scrollRect.content == null || !scrollRect.content.gameObject.activeInHierarchy) {
			return;
		}
		
		// Two placeholders at the same spot mean layout has not run yet; previousValue is left as
		// it is, so the next frame tries again.
		if(items.Length >= 2 && items[0] != null && items[1] != null && items[0].transform.localPosition == items[1].transform.localPosition) {
			Debug.Log("List not Layout.");
			return;
		}
		
		previousValue = value;
		if(changedCoroutine != null){
			StopCoroutine(changedCoroutine);
			changedCoroutine = null;
		}
		changedCoroutine = StartCoroutine(OnValueChanged(value));
	}

	private static ObjectPool mObjectPool = null;
	
	public static IEnumerator Initialize(){
		
		// Runs once until Reset is called; the pool's recycle hook clears each returned
		// placeholder's child.
		if(isInitialized) {
			yield break;
		}

		isInitialized = true;

		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/VirtualListItem");
		yield return request;
		GameObject prefab = request.asset as GameObject;

		mObjectPool = new ObjectPool(prefab, 2000, false, 200);
		mObjectPool.OnRecycle = OnItemRecycle;
	}



	public static void Reset(){
		mObjectPool = null;
		isInitialized = false;
	}
	
	private static void OnItemRecycle(GameObject item) {
		VirtualListItem vitem = item.GetComponent<VirtualListItem>();
		vitem.child = null;
	}
	
	private static Vector2 FormatValue(Vector2 value) {
		return new Vector2(Mathf.Round(value.x * 1000) / 1000, Mathf.Round(value.y * 1000) / 1000);
	}
	
	private IEnumerator OnValueChanged(Vector2 value) {
		for(int i = 0; i < items.Length; i++) {
			if(items[i] == null) {
				Debug.LogError(string.Format("OnValueChanged, item is null. index: {0}: gameObject: {1}", i, Utils.GetTransformPath(this.transform)));
				// Reassigning the count rebuilds every placeholder, and the reset marker forces a
				// new pass once they exist.
				itemCount = itemCount;
				previousValue = -Vector2.one;
				break;
			}
			
			Vector2 itemPosition = (Vector2) scrollRect.content.localPosition + (Vector2) items[i].transform.localPosition;
			if(itemPosition.x >= visibleRect.xMin && itemPosition.x <= visibleRect.xMax
			   && itemPosition.y >= visibleRect.yMin && itemPosition.y <= visibleRect.yMax) {
				if(items[i].child == null) {
					items[i].child = requestItem(i) as RectTransform;
					// Waiting gap seconds after each request spreads content creation over time.
					yield return new WaitForSeconds(gap);
				}
				if(items[i].child != null) {
					items[i].child.gameObject.SetActive(true);
				}
			} else {
				if(items[i].child != null) {
					items[i].child.gameObject.SetActive(false);
				}
				if(deactiveRelease)
				{
					ReleaseItemAt(i);
				}
			}
		}
		
		changedCoroutine = null;
	}
	
	public void ClearList() {
		this.itemCount = 0;
	}
	
	public int itemCount {
		get {
			return mItemCount;
		}
		set {
			// Negative counts become 0. All current content is released and the placeholders go
			// back to the pool before the new array is made.
			value = Mathf.Max(0, value);
			mItemCount = value;
			OnAwake();
			for(int i=0,count = items.Length ;i < count; ++i) {
				ReleaseItemAt(i);
				if(items[i] != null) {
					mObjectPool.Recycle(items[i].gameObject);
				}
			}
			
			if(changedCoroutine != null){
				StopCoroutine(changedCoroutine);
				changedCoroutine = null;
			}
			
			if(itemCoroutine != null) {
				CoroutineProxy.Stop(itemCoroutine);
				itemCoroutine = null;
			}
			
			items = new VirtualListItem[mItemCount];
			
			if(mItemCount > 0) {
				itemCoroutine = CoroutineProxy.Start(SetItems());
			} else {
				previousValue = -Vector2.one;
			}
		}
	}

	private IEnumerator SetItems() {
		if(scrollRect == null || scrollRect.content == null) {
			yield break;
		}

		int instantiateCount = 0;
		GameObject go;
		for(int i = 0; i < mItemCount; i++){
			bool isInstantiate;
			go = mObjectPool.Retrive(out isInstantiate);
			go.name = i.ToString();
			items[i] = go.GetComponent<VirtualListItem>();
			items[i].transform.localPosition = Vector2.zero;

			items[i].layoutElement.preferredWidth = itemMaxWidth;
			items[i].layoutElement.preferredHeight = itemMaxHeight;

			
			items[i].transform.SetParent(scrollRect.content, false);
			
			if(isInstantiate) {
				instantiateCount++;
				// Yields a frame after every 10 newly instantiated objects; for example, 25 new
				// ones yield after the 10th and the 20th. Objects reused from the pool do not
				// count.
				if(instantiateCount % 10 == 0) {
					yield return 0;
				}
			}
		}
		yield return 0;
		
		itemCoroutine = null;
		previousValue = -Vector2.one;
	}

	private Rect GetVisibleRect() {
		RectTransform maskTransform = mask.rectTransform;
		Vector2 item = new Vector2(itemMaxWidth, itemMaxHeight);
		Rect rect = maskTransform.rect; 
		maskRect = maskTransform.rect;
		// Grows the mask rect by half an item on each side. For example, a 400x300 mask at
		// (-200,-150) with 100x80 items gives x -250, y -190 and size 500x380.
		rect.x -= item.x / 2;
		rect.y -= item.y / 2;
		rect.size += item;
		
		// When the content is not directly under the mask, only the rect's corner is converted
		// into the content parent's space; its size stays the same.
		if(scrollRect.content.parent != maskTransform) {
			Vector2 visiblePoint = new Vector2(rect.x, rect.y);
			Vector2 localVisiblePoint = scrollRect.content.parent.InverseTransformPoint(this.transform.TransformPoint(visiblePoint));
			rect.x = localVisiblePoint.x;
			rect.y = localVisiblePoint.y;
		}
		
		return rect;
	}
	

	public void ReleaseItemAt(int index) {
		// Out-of-range indexes, missing placeholders and empty slots are ignored.
		if(index < 0 || index >= items.Length || items[index] == null || items[index].child == null) {
			return;
		}
		
		items[index].child.gameObject.SetActive(false);
		if(releaseItem != null){
			releaseItem(items[index].child, index);
		}
		items[index].child = null;


	}
	
	/// <summary>
	/// When true, content outside the visible rect is released through releaseItem instead of only
	/// being hidden.
	/// </summary>
	public bool deactiveRelease
	{
		get{
			return mDeactiveRelease;
		}
		set{
			if(mDeactiveRelease != value){
				mDeactiveRelease = value;
			}
		}
	}
}
