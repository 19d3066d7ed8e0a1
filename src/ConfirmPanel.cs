/*
 * Runs one shared confirmation popup. ConfirmParms carries the text, button visibility, icon
 * choice and callbacks, and the static Show copies them into the panel and opens it. Initialize
 * must finish before Show, because it loads and instantiates the prefab that Show reaches through
 * mInstance. The panel resizes itself in Update after text changes. Either button runs its
 * callback, logs any exception and then hides the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using Holoville.HOTween;

public class ConfirmParms {
	public UnityAction OnConfirm;
	public UnityAction OnShare;
	public string content = string.Empty;
	public bool showConfirm = true;
	public bool showShare = true;
	public int iconIndex = 0;
}

public class ConfirmPanel : MonoBehaviour {
	/// <summary>
	/// Set only by Initialize; Show dereferences it without a check.
	/// </summary>
	private static ConfirmPanel mInstance;
	public Text content;
	public Button confirmButton;
	public Button shareButton;
	public Image icon;
	public Sprite[] icons;
	private ConfirmParms mParms;
    private Popup popup;
	private Vector2 initSizeDetal;
	private Vector3 initContentSizeDetal;
	private bool mVisible;
	private bool textChanged;

	void Awake() {
		confirmButton.onClick.AddListener(OnConfirm);
		shareButton.onClick.AddListener(OnShare);
		popup = GetComponent<Popup>();
		popup.independent = true;
		RectTransform rect = transform as RectTransform;
		initSizeDetal = rect.sizeDelta;
		initContentSizeDetal = content.rectTransform.sizeDelta;
	}

	void OnEnable() {
	}
	
	void Update() {
		// SetParms raises this flag, so resizing happens in Update rather than when the text is
		// assigned.
		if (textChanged) {
			textChanged = false;
			RectTransform rect = transform as RectTransform;
			// Each line beyond the first adds 20 units of height; three lines make the panel 40
			// taller than its initial size.
			rect.sizeDelta = initSizeDetal + Vector2.up * (content.cachedTextGenerator.lineCount - 1) * 20;
			float width = Mathf.Floor(content.preferredWidth + 1);
			// Width is the preferred width plus 1, rounded down and capped at the initial width;
			// 150.4 becomes 151.
			content.rectTransform.sizeDelta = new Vector2(width > initContentSizeDetal.x ? initContentSizeDetal.x : width, initContentSizeDetal.y);
		}
	}

	public static IEnumerator Initialize() {
		if (mInstance == null) {
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/ConfirmPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = (GameObject) GameObject.Instantiate(prefab);
			mInstance = go.GetComponent<ConfirmPanel>();
		}
	}

	public static void Show(ConfirmParms parms) {
        mInstance.SetParms(parms);
		// Icon index 4 also starts the pet animation, and SetParms enables the icon's shadow for
		// it.
		mInstance.ShowInternal(parms.iconIndex == 4);
	}
	
	public void SetParms(ConfirmParms parms) {
		mParms = parms;
		content.text = parms.content;
		textChanged = true;
		confirmButton.gameObject.SetActive(parms.showConfirm);
		shareButton.gameObject.SetActive(parms.showShare);
        // iconIndex must be a valid index into icons.
        icon.sprite = icons[parms.iconIndex];
		icon.SetNativeSize();
		icon.GetComponent<Shadow>().enabled = parms.iconIndex == 4;
	}
	
	public void ShowInternal(bool isShowPet = false) {
		// A second Show while visible only applies the new parameters, without replaying the popup
		// animation.
		if (mVisible)
			return;
		mVisible = true;
		CoroutineProxy.Start(popup.Show(false));
		if (isShowPet)
			StartCoroutine(ShowPet());
	}

	/// <summary>
	/// Spawns an effect that is destroyed after 1.5 s, then a cat playing its "fangYu" state. The
	/// cat stays until the popup's anchored y drops below its value on the previous frame, then is
	/// destroyed 2 s later.
	/// </summary>
	private IEnumerator ShowPet() {
		ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Pet/ShowPetEffect");
		yield return request;
		GameObject go = Instantiate(request.asset as GameObject) as GameObject;
		Destroy(go, 1.5f);
		request = Resources.LoadAsync<GameObject>("Prefabs/Pet/Cat");
		// The 0.1 s wait passes while the cat prefab keeps loading.
		yield return new WaitForSeconds(0.1f);
		yield return request;
		go = Instantiate(request.asset as GameObject) as GameObject;
		go.transform.position = new Vector3(13.659f, -1.667f, -13.701f);
		go.transform.eulerAngles = new Vector3(0f, 327.0038f, 0f);
		go.GetComponent<Animator>().Play("fangYu");
		RectTransform rect = popup.GetComponent<RectTransform>();
		float pos = rect.anchoredPosition.y;
		while (pos <= rect.anchoredPosition.y) {
			pos = rect.anchoredPosition.y;
			yield return 0;
		}
		Destroy(go, 2f);
	}
	
	public IEnumerator Hide() {
		// Returns at once when already hidden, so repeated calls do not hide twice.
		if (!mVisible)
			yield break;
		mVisible = false;
		yield return CoroutineProxy.Start(popup.Hide(false));
	}
	
	public void OnShare() {
		if (null != mParms.OnShare) {
			// Catching here lets the popup still hide when a callback throws.
			try {
				mParms.OnShare();
			}
			catch (System.Exception e) {
				Debug.LogError(e.StackTrace);
			}
		}
		CoroutineProxy.Start(Hide());
	}
	
	public void OnConfirm() {
		if (null != mParms.OnConfirm) {
			try {
				mParms.OnConfirm();
			}
			catch (System.Exception e) {
				Debug.LogError(e.StackTrace);
			}
		}
		CoroutineProxy.Start(Hide());
	}
}
