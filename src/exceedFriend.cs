/*
 * Shows a ranking popup when an "ExceedFriends" event arrives. The prefab is loaded once into
 * mInstance. ExceedInternal then waits for a quiet moment, fills up to five friend rows from a
 * JSON array, and animates the last row to a fixed position while the rows before it slide down.
 * The static canClose flag is raised only by the final tween, and close and share both clear it
 * before acting, so repeated clicks do nothing. After closing, Reset restores the panel height and
 * row positions so the same instance can run again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using Holoville.HOTween;

public class ExceedFriend : MonoBehaviour
{ 
	private static ExceedFriend mInstance = null;

	public GameObject[] objs;

	public Popup popUp;
	/// <summary>
	/// True from the moment the popup opens until Reset finishes.
	/// </summary>
	public static bool isAni = false;
	/// <summary>
	/// Set true when the last scale tween starts; close and share consume it.
	/// </summary>
	public static bool canClose = false;
	public static void AddListener(){
		EventCenter.AddListener("ExceedFriends",OnExceed);
	}

	static void OnExceed(object args){
		CoroutineProxy.Start(Exceed(args));
	}

	private int dataCount;
	
	/// <summary>
	/// args is passed through unchanged to ExceedInternal, which casts it to JsonData.
	/// </summary>
	private static IEnumerator Exceed(object args){
		
		if(mInstance == null){
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/ExceedFriend");
			yield return request;
			GameObject parPref = request.asset as GameObject;
			GameObject go = GameObject.Instantiate(parPref) as GameObject;
			mInstance = go.GetComponent<ExceedFriend>();
		}
		mInstance.StartCoroutine(mInstance.ExceedInternal(args));
	}

	/// <summary>
	/// _panelHeight keeps the panel's full height for Reset. _width is one row's height, used both
	/// to shrink the panel and to move each row.
	/// </summary>
	float _panelHeight = 0f;
	float _width = 126f;
	protected IEnumerator ExceedInternal(object d){

		// Waits until no popup, camera focus, pet guide or menu is active and the camera is in
		// Play or Island status for 1.5 seconds in a row. A blocked frame pushes showTime to
		// MaxValue, and the next clear frame sets it 1.5 seconds ahead. If 15 seconds pass first,
		// the coroutine ends and nothing is shown.
		float maxWaitSeconds = 15;
		float delay = 1.5f;
		float startTime = Time.time;
		float showTime = Time.time + delay;
		
		while (true) {
			if (Time.time - startTime > maxWaitSeconds) {
				yield break;
			}
			if (Global.isPopup || Global.camera.focusing || NewbieGuide.petGuiding || UIMenu.isShow 
				|| (Global.camera.status != CameraStatus.Play && Global.camera.status != CameraStatus.Island)) {
				showTime = float.MaxValue;
			}else {
				showTime = Mathf.Min(showTime, Time.time + delay);
			}
			if (Time.time >= showTime) {
				break;
			}
			yield return 0;
		}

	    isAni = true;
		popUp = transform.FindChild("Container").GetComponent<Popup>();
		popUp.gameObject.SetActive(true);
		CoroutineProxy.Start(popUp.Show(true));
		BackInfo info = new BackInfo(name);
		info.close = close;
		EventCenter.Invoke("WindowChange",info);

		JsonData data = (JsonData) d;

		// The code expects 1 to 5 entries: one "friend{i}" child and one objs slot per entry, with
		// the last entry read as objs[dataCount - 1].
		dataCount = data.Count;

		RectTransform panel = transform.FindChild("Container").GetComponent<RectTransform>();
		// Shrinks the panel by one row height per missing entry, so 3 entries make it 2 × 126 =
		// 252 shorter. The full height is saved first.
		Vector2 panelHeight = new Vector2 (panel.sizeDelta.x, panel.sizeDelta.y - (5 - dataCount) * _width);
		_panelHeight = panel.sizeDelta.y;
		panel.sizeDelta = panelHeight;

		for(int i = 0 ; i < data.Count ; i++){
			Transform item = transform.FindChild(string.Format("Container/friend{0}",i));
			item.gameObject.SetActive(true);
			Text textRank = item.FindChild("RankText").GetComponent<Text>();
			Text textName = item.FindChild("name").GetComponent<Text>();
			textRank.text = JsonUtils.GetString(data[i], "rank", String.Empty);
			textName.text = JsonUtils.GetString(data[i], "name", String.Empty);
			item.BroadcastMessage ("updateData", Utils.Hash ("head", JsonUtils.GetString (data [i], "fbpic", string.Empty)));
		}

		// Rows past dataCount are deactivated, so rows left over from an earlier, longer list are
		// hidden.
		for(int i = 0 ; i < 5 ; i++){
			if(i < dataCount){
				objs[i].SetActive(true);
			}else{
				objs[i].SetActive(false);
			}
		}

		yield return new WaitForSeconds(0.1f);

		Image mask = transform.FindChild("Mask").GetComponent<Image>();
      	mask.gameObject.SetActive(true);

		Color maskAlpha = transform.FindChild("Mask").GetComponent<Image>().color;
		maskAlpha.a = 1.0f;
		HOTween.To(mask, 0.5f, new TweenParms().Prop("color", maskAlpha));

		
		// Gives 0.4 seconds for five entries, 0.2 for three and 0 for one.
		float slideTime = 0.4f - (0.1f * (5 - dataCount));

		Vector3 rotateTo = new Vector3(0,0,5);
		Vector3 rotateBack = new Vector3(0,0,0);
		for(int i = 0 ; i < 5 ; i++){
			RectTransform rankOthers = objs[i].GetComponent<RectTransform>();
			// Applies only to rows before the last. delayTime2 reduces to slideTime / (dataCount −
			// 1). With five entries it is 0.1: row 0 gets delayTime 0.3 and starts at 0.8, row 3
			// gets 0 and starts at 0.5, so higher rows move first. Each row drops 126 to x −60 in
			// 0.18 seconds, tilts 5° just before and back just after, and plays the sound as it
			// starts.
			if(i < dataCount -1){
				float delayTime = slideTime - ((slideTime * ((float)i + 1f))/ ((float)dataCount - 1f));
				float delayTime2 = _width/(((float)dataCount - 1f) * _width / slideTime);
				float _dst = rankOthers.anchoredPosition.y - _width;
				Vector2 _distance = new Vector2 (-60, _dst);
				HOTween.To(rankOthers, 0.02f, new TweenParms().Prop("localEulerAngles", rotateTo).Ease(EaseType.Linear).Delay(0.4f + delayTime + delayTime2 - 0.01f));
				HOTween.To(rankOthers, 0.12f, new TweenParms().Prop("localEulerAngles", rotateBack).Ease(EaseType.Linear).Delay(0.4f + 0.05f + delayTime + delayTime2));
				HOTween.To(rankOthers, 0.18f, new TweenParms().Prop("anchoredPosition", _distance).Ease(EaseType.Linear).Delay(0.4f + delayTime + delayTime2).OnStart(()=>{AudioPlayer.Play("ExceedFriends.mp3");}));
			}
		}
		
		// The last row tilts to 4°, then to −3° during its slide, then to 360°. In parallel it
		// scales to 1.12, slides to a fixed position over slideTime, grows to 1.16 and settles
		// back to 1. The sound and canClose come at that last step.
		RectTransform self = objs[dataCount - 1].GetComponent<RectTransform>();
		Vector2 distance = new Vector2 (-60, -175.8f);
		Vector3 _scaleAdd = new Vector3 (1.12f, 1.12f, 0);
		Vector3 _scaleSub = new Vector3 (1.00f, 1.00f, 0);
		Vector3 _scaleAdd2 = new Vector3 (1.16f, 1.16f, 0);
		Vector3 rotateSelf = new Vector3(0,0,-3);
		Vector3 rotate360 = new Vector3(0,0,360);
		Vector3 rotateTO = new Vector3(0,0,4);
		HOTween.To(self, 0.25f, new TweenParms().Prop("localEulerAngles", rotateTO).Ease(EaseType.EaseInCubic).Delay(0.1f).OnComplete(()=>{
			HOTween.To(self, slideTime, new TweenParms().Prop("localEulerAngles", rotateSelf).Ease(EaseType.Linear).OnComplete(()=>{
				HOTween.To(self, 0.25f, new TweenParms().Prop("localEulerAngles", rotate360).Ease(EaseType.EaseInSine).Delay(0.1f));
			}));
		}));
		HOTween.To(self, 0.25f, new TweenParms().Prop("localScale", _scaleAdd).Delay(0.1f).Ease(EaseType.Linear).OnComplete(()=>{
			HOTween.To(self, slideTime, new TweenParms().Prop("anchoredPosition", distance).Ease(EaseType.EaseInSine).OnComplete(()=>{
				HOTween.To(self, 0.1f, new TweenParms().Prop("localScale", _scaleAdd2).Delay(0.1f).OnComplete(()=>{
					HOTween.To(self, 0.15f, new TweenParms().Prop("localScale", _scaleSub).Ease(EaseType.EaseInSine).OnStart(()=>{AudioPlayer.Play("InsetBoard.mp3"); canClose = true;}));
				}));
			}));
		}));
	}

	public void close(){
		if(canClose){
			canClose = false;
			CoroutineProxy.Start(Close());
		}
    }
	
	public void share(){
		if (canClose) {
			canClose = false;
			Share();
		}
    }
	
	/// <summary>
	/// Waits 1 second, longer than the 0.5-second mask fade, before Reset moves the rows back.
	/// </summary>
	IEnumerator Close(){
		StartCoroutine(popUp.Hide(true));
		BackInfo info = new BackInfo(name);
		info.isCleanList = true;
		EventCenter.Invoke("CloseWindow",info);

		Image mask = transform.FindChild("Mask").GetComponent<Image>();
		
		Color maskAlpha = transform.FindChild("Mask").GetComponent<Image>().color;
		maskAlpha.a = 0f;
		HOTween.To(mask, 0.5f, new TweenParms().Prop("color", maskAlpha).OnComplete(()=>{
			mask.gameObject.SetActive(false);
		}));

		yield return new WaitForSeconds(1.0f);
		Reset();
	}

	void Share() {
        FacebookDelegate.Share("exceedFriend", FBcallback);
    }

    /// <summary>
    /// When the share finishes, the window closes even though share already cleared canClose.
    /// </summary>
    private void FBcallback() {
        StartCoroutine(Close());
    }

	/// <summary>
	/// Moves each earlier row up by 126 and the last row down by 126 per earlier row, so with five
	/// entries the last row drops 504. Only y changes, so x stays where the tweens left it.
	/// </summary>
	void Reset(){
		RectTransform panel = transform.FindChild("Container").GetComponent<RectTransform>();
		Vector2 panelHeight = new Vector2 (panel.sizeDelta.x, _panelHeight);
		panel.sizeDelta = panelHeight;

        Vector2 move = new Vector2(0, _width);
	    Vector2 Distance = new Vector2(0, _width * (dataCount - 1));

        for (int i = 0; i < dataCount - 1; i++)
        {
		    RectTransform rankOthers = objs[i].GetComponent<RectTransform>();
			rankOthers.anchoredPosition += move;
        }
		RectTransform self = objs[dataCount - 1].GetComponent<RectTransform>();
		self.anchoredPosition -= Distance;
        isAni = false;
	}
}
