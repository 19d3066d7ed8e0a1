/*
 * Celebrates reaching a new island and drives the move to it. Show waits for the island camera,
 * loads this panel and a transition panel on first use, and opens the popup with fireworks,
 * looping audio and a two-part localized title. Confirming runs Find, which gets the next island's
 * data from the server or builds it locally, loads asset bundles while the transition and camera
 * play, builds the island, then plays the treasure and camera sequence. The previous island's
 * bundles are unloaded last. Find keeps the screen mask on until it finishes or the server request
 * fails.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class FindNewIslandPanel : MonoBehaviour {
	private static FindNewIslandPanel mInstance;
	/// <summary>
	/// Static, so it is created once and reused by every Show.
	/// </summary>
	private static IslandTranstionPanel mIslandTranstionPanel;
	public Button confirmButton;
	public PlumpText title1;
	public PlumpText title2;
	private float resourceProgress;
	private Popup popup;
	private bool mVisible;
	private IslandData islandData;
	private int fireworksAudioId = -1;
	
	void Awake() {
		popup = GetComponent<Popup>();
		popup.showDuration = popup.hideDuration = 0.3f;
		// Find and LoadResource read the island through this reference taken in Awake, and the
		// local path in Find advances its id.
		islandData = Global.islandData;
	}
	
	void Start() {
		confirmButton.onClick.AddListener(OnConfirm);
	}
	
	public static IEnumerator Show() {
		// Nothing happens unless the camera is on the island view, and the mask is left untouched.
		if (Global.camera.status != CameraStatus.Island)
			yield break;
		EventCenter.Invoke("MaskActive", true);
		if (mInstance == null) {
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/FindNewIslandPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = (GameObject) GameObject.Instantiate(prefab);
			mInstance = go.GetComponent<FindNewIslandPanel>();
		}
		// At least one frame passes, then the loop waits until the camera stops focusing.
		do {
			yield return 0;
		} while (Global.camera.focusing);
		if (mIslandTranstionPanel == null) {
			yield return 0;
			ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/IslandTranstionPanel");
			yield return request;
			GameObject prefab = request.asset as GameObject;
			GameObject go = (GameObject) GameObject.Instantiate(prefab);
			mIslandTranstionPanel = go.GetComponent<IslandTranstionPanel>();
		}
		yield return 0;
		CoroutineProxy.Start(mInstance.ShowInternal());
		// The mask is released once the popup starts showing, not when it finishes.
		EventCenter.Invoke("MaskActive", false);
	}
	
	private IEnumerator ShowInternal() {
		if (mVisible)
			yield break;
		mVisible = true;
		Utils.SetMainUIActive(false);
		CoroutineProxy.Start(popup.Show(false));
		CoroutineProxy.Start(PlayFireworks());
		CoroutineProxy.Start(PlayAudio());
		// German and Turkish put the island name first and the fixed title second; every other
		// language reverses them.
		switch (Language.CurrentLanguage) {
			case "German":
			case "Turkish":
				title1.text = AssetBundleManager.islandAssets[Global.islandData.islandId].islandName;
				title2.text = Language.GetText("FindNewIsland.title");
				break;
			default:
				title1.text = Language.GetText("FindNewIsland.title");
				title2.text = AssetBundleManager.islandAssets[Global.islandData.islandId].islandName;
				break;
		}
	}
	
	public static void Hide() {
		if (null != mInstance)
			mInstance.HideInternal();
	}
	
	public void HideInternal() {
		if (!mVisible)
			return;
		mVisible = false;
		CoroutineProxy.Start(popup.Hide(false));
	}
	
	private void OnConfirm() {
		HideInternal();
		CoroutineProxy.Start(Find());
	}
	
	private IEnumerator Find() {
		EventCenter.Invoke("MaskActive", true);
		JsonData json;
		// The server is asked for the next island unless HardCode.FindNewIsland returns true and
		// the island is not completed. In that case a local reward of 20, 100 "tili" and no mark
		// is built, and the island id is advanced in place.
		if (!HardCode.FindNewIsland() || islandData.isCompleted) {
			HTTPOperation operation = HTTP.Submit("userplanet/next/");
			yield return CoroutineProxy.Start(operation);
			json = operation.GetJsonData();
			if (JsonUtils.GetInt(json, "ret") == 0) {
				json = JsonUtils.GetJson(json, "data");
				Global.userData.ParseFromNewIsland(json);
				Global.selfIsland.treasure.rewardEnergy = JsonUtils.GetInt(json, "reward");
                // On WP8 the server's pay habit sets the buy count and pay type, with the current
                // values as defaults, but without a SIM the type becomes "official". Every other
                // platform uses "official".
                if (Application.platform == RuntimePlatform.WP8Player)
				{
					JsonData payHabbit = JsonUtils.GetJson(json, "payHabbit");
					if (payHabbit != null)
					{
						Global.userData.buyNum = JsonUtils.GetInt(payHabbit, "tili", Global.userData.buyNum);
						Global.userData.payType = JsonUtils.GetString(payHabbit, "type", Global.userData.payType);
						if (!Global.userData.isSimAvailiable) {
							Global.userData.payType = "official";
						}
					}
				}
				else
					Global.userData.payType = "official";
				Debug.Log("buyType: " + Global.userData.payType);
			}
			else {
                // A non-zero ret stops the flow after restoring the main UI and releasing the
                // mask; OnConfirm has already hidden the popup.
                NetUtils.BadNetwork();
				EventCenter.Invoke("RequestUpdateGame");
				Utils.SetMainUIActive(true);
				EventCenter.Invoke("MaskActive", false);
				yield break;
			}
		}
		else {
			json = new JsonData();
			json["reward"] = 20;
			json["tili"] = 100;
			json["ismark"] = false;
			islandData.islandId++;
		}
		// Loading is started but not awaited; its progress is read through resourceProgress below.
		CoroutineProxy.Start(LoadResource());
		
		// The transition and camera move run together, and both must finish before the loading bar
		// is checked.
		Coroutine transtionCoroutine = CoroutineProxy.Start(mIslandTranstionPanel.Show());
		Coroutine cameraCoroutine = CoroutineProxy.Start(Global.camera.Play(CameraStatus.NewIsland, 1.5f));
		yield return transtionCoroutine;
		yield return cameraCoroutine;
		
		// The bar shows only while loading is incomplete and updates every frame until progress is
		// exactly 1.
		mIslandTranstionPanel.loading.gameObject.SetActive(resourceProgress != 1f);
		while (resourceProgress != 1f) {
			mIslandTranstionPanel.loading.progress = resourceProgress;
			yield return 0;
		}
		mIslandTranstionPanel.loading.gameObject.SetActive(false);
		// The island is built only after its bundles finish loading.
		yield return CoroutineProxy.Start(Global.selfIsland.CreatIsland());
		EventCenter.Invoke("NewIsland");
		Global.selfIsland.treasure.gameObject.SetActive(true);
		
		yield return CoroutineProxy.Start(mIslandTranstionPanel.Lower());
		yield return CoroutineProxy.Start(Global.camera.Play(CameraStatus.NewIsland, 0.3f));
		yield return CoroutineProxy.Start(mIslandTranstionPanel.Hide());

		
		yield return CoroutineProxy.Start(Global.selfIsland.treasure.Open());
		EventCenter.Invoke("WheelActive", true);
		EventCenter.Invoke("NewIslandEnergy", json);
		
		yield return CoroutineProxy.Start(Global.camera.Play(CameraStatus.Play, 1.5f));
		Global.selfIsland.treasure.gameObject.SetActive(false);
		Utils.SetMainUIActive(true);
		EventCenter.Invoke("MaskActive", false);
		// The previous island is taken as the current id minus one; its island, wheel and UI
		// bundles are unloaded, then unused assets and garbage are collected.
		IslandAsset lastIslandAsset = AssetBundleManager.islandAssets[Global.islandData.islandId - 1];
		AssetBundleManager.UnloadAssetBundle(lastIslandAsset.islandAssetBundle, true);
		AssetBundleManager.UnloadAssetBundle(lastIslandAsset.wheelAssetBundle, true);
		AssetBundleManager.UnloadAssetBundle(lastIslandAsset.uiIslandAssetBundle, true);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
	}
	
	private IEnumerator LoadResource() {
		resourceProgress = 0;
		int islandId = islandData.islandId;
		// The next id is capped at maxIslandId, so on the last island it equals the current id.
		int nextIslandId = Mathf.Min(islandId + 1, Global.userData.maxIslandId);
		Dictionary<string, AssetBundleOperation> assetBundleOperations = new Dictionary<string, AssetBundleOperation>();
		assetBundleOperations.Add("island", AssetBundleManager.LoadAssetBundle(AssetBundleManager.islandAssets[islandId].islandAssetBundle));
		assetBundleOperations.Add("ui_island", AssetBundleManager.LoadAssetBundle(AssetBundleManager.islandAssets[islandId].uiIslandAssetBundle));
		assetBundleOperations.Add("wheel", AssetBundleManager.LoadAssetBundle(AssetBundleManager.islandAssets[islandId].wheelAssetBundle));
		// The map bundle is loaded only when Global.maps has no sprite for the next island.
		if (!Global.maps.ContainsKey(nextIslandId))
			assetBundleOperations.Add("map", AssetBundleManager.LoadAssetBundle(AssetBundleManager.islandAssets[nextIslandId].mapAssetBundle));
		Island.CacheAssetBundle(nextIslandId);
		// Each pass averages the operations' progress; island 1.0, UI 0.5, wheel 0.0 and map 0.5
		// give 0.5. If any finished with an error, the loop waits 3 s, unloads that bundle and
		// starts its load again, with no retry limit.
		while (true) {
			int count = 0;
			float totalProgress = 0f;
			string reloadKey = null;
			foreach (KeyValuePair<string, AssetBundleOperation> keyValue in assetBundleOperations) {
				count ++;
				if (keyValue.Value.isDone && !string.IsNullOrEmpty(keyValue.Value.error)) {
					reloadKey = keyValue.Key;
					break;
				}
				totalProgress += keyValue.Value.progress;
			}
			if (!string.IsNullOrEmpty(reloadKey)) {
				yield return new WaitForSeconds(3f);
				AssetBundleManager.UnloadAssetBundle(assetBundleOperations[reloadKey].assetBundleName, false);
				assetBundleOperations[reloadKey] = AssetBundleManager.LoadAssetBundle(assetBundleOperations[reloadKey].assetBundleName);
				continue;
			}
			resourceProgress = count > 0 ? totalProgress / count : 0f;
			if (resourceProgress >= 1f)
				break;
			yield return 0;
		}
		// The map sprite is stored in Global.maps and its bundle unloaded, so later runs skip this
		// step.
		if (!Global.maps.ContainsKey(nextIslandId)) {
			string assetBundleName = AssetBundleManager.islandAssets[nextIslandId].mapAssetBundle;
			AssetBundle assetBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName);
			AssetBundleRequest assetBundleRequest = assetBundle.LoadAssetAsync<Sprite>("Map");
			yield return assetBundleRequest;
			Sprite map = assetBundleRequest.asset as Sprite;
			Global.maps.Add(nextIslandId, map);
			AssetBundleManager.UnloadAssetBundle(assetBundleName, false);
		}
		resourceProgress = 1f;
	}
	
	private IEnumerator PlayFireworks() {
		// Each pass spawns two fireworks, one on each side of the island at a random height of 1.5
		// to 2, each followed by a random wait of 0.3 to 1.2 s; each effect is registered with the
		// pool's RecycleOnDeactive.
		while (mVisible) {
			GameObject effect = Effects.fireworksPool.Retrive();
			Effects.fireworksPool.RecycleOnDeactive(effect);
			effect.SetActive(true);
			effect.transform.SetParent(Global.selfIsland.transform);
			effect.transform.localPosition = new Vector3(Random.Range(0f, 1.5f), Random.Range(1.5f, 2f), 0);
			yield return new WaitForSeconds(Random.Range(0.3f, 1.2f));
			effect = Effects.fireworksPool.Retrive();
			Effects.fireworksPool.RecycleOnDeactive(effect);
			effect.SetActive(true);
			effect.transform.SetParent(Global.selfIsland.transform);
			effect.transform.localPosition = new Vector3(Random.Range(-1.5f, 0f), Random.Range(1.5f, 2f), 0);
			yield return new WaitForSeconds(Random.Range(0.3f, 1.2f));
			// Once the popup hides, the current sound gets 1.2 s more before it is stopped.
			if (!mVisible) {
				yield return new WaitForSeconds(1.2f);
				AudioPlayer.Stop(fireworksAudioId);
			}
		}
	}
	
	private IEnumerator PlayAudio() {
		// The sound restarts every 9.64 s while visible, and fireworksAudioId keeps the latest
		// play so PlayFireworks can stop it.
		while (mVisible) {
			fireworksAudioId = AudioPlayer.Play("Fireworks.mp3");
			yield return new WaitForSeconds(9.64f);
		}
	}
}
