/*
 * Shows either another player's island or one of the player's own islands in one shared Island
 * view, driven by the "ToFriendIsland", "ToSelfIsland" and "HideFriendIsland" events. A switch
 * first stops any pending fetch or show with Deactive, then starts HideIsland to hide what is on
 * screen. It then either fetches the island from the server (GetIslandData) or builds local data
 * (GetSelfIslandData), and hands the result to ShowIsland. ShowIsland waits until hideCoroutine
 * clears, loads the island's asset bundle if needed, then creates and shows the island. The
 * coroutine fields also act as state flags that Update reads to drive the loading overlay.
 */
using UnityEngine;

using System.Collections;
using LitJson;

public class FriendIsland : MonoBehaviour
{
    /// <summary>
    /// The Island component found on a parent, also published as Global.friendIsland; its data
    /// field tells which island is currently shown.
    /// </summary>
    Island island;
    IslandLoading loading;
    SelfIslandPanel selfIslandPanel;
    /// <summary>
    /// Non-null while a server fetch runs; Update shows the loading overlay during that time.
    /// </summary>
    Coroutine coroutine;
    /// <summary>
    /// Non-null while ShowIsland runs, so Deactive can stop it when another island is requested.
    /// </summary>
    Coroutine showCoroutine;
    /// <summary>
    /// Non-null while the previous island is being hidden; ShowIsland waits on it and new switches
    /// do not start a second hide.
    /// </summary>
    Coroutine hideCoroutine;
    /// <summary>
    /// Bundle load for the island being shown; Update reads its progress and HideIsland unloads it
    /// when the island is replaced.
    /// </summary>
    AssetBundleOperation operation;
    /// <summary>
    /// Created once and reused for every own-island visit; only uid and islandId change per call.
    /// </summary>
    IslandData selfIslandData;

    void Awake()
    {
        island = Global.friendIsland = GetComponentInParent<Island>();
        // Starts the shared island hidden so nothing appears before an event selects an island.
        StartCoroutine(island.Hide(false));
    }

    /// <summary>
    /// Both prefabs load asynchronously, so loading and selfIslandPanel stay null for the first
    /// frames.
    /// </summary>
    IEnumerator Start()
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/UI/AttackIslandLoading");
        yield return request;
        GameObject prefab = request.asset as GameObject;
        GameObject go = Instantiate(prefab);
        loading = go.GetComponent<IslandLoading>();
        loading.gameObject.SetActive(false);

        request = Resources.LoadAsync<GameObject>("Prefabs/UI/SelfIslandPanel");
        yield return request;
        prefab = request.asset as GameObject;
        go = Instantiate(prefab);
        selfIslandPanel = go.GetComponent<SelfIslandPanel>();
    }

    void Update()
    {
        if (loading != null)
        {
            // The overlay appears only when the camera has arrived and no hide is running. For
            // example, with the data already fetched but the bundle still loading, loadAsset is
            // true and the overlay shows a progress bar. During a fetch alone it shows without
            // progress.
            if (Global.camera.status == CameraStatus.FriendIsland && hideCoroutine == null)
            {
                bool loadAsset = operation != null && operation.assetBundle == null;
                loading.gameObject.SetActive(coroutine != null || loadAsset);
                loading.progressActive = loadAsset;

                if (operation != null)
                {
                    loading.progress = operation.progress;
                }
            }
            else
            {
                loading.gameObject.SetActive(false);
            }
        }
        // The hide effect stays on both while the camera flies in and after it arrives.
        island.hideEffectActive = Global.camera.status == CameraStatus.FriendIsland || Global.camera.status == CameraStatus.ToFriendIsland;
    }

    /// <summary>
    /// Listeners are tied to enable and disable so a disabled object receives no island events.
    /// </summary>
    void OnEnable()
    {
        EventCenter.AddListener("ToFriendIsland", ToFriendIsland);
        EventCenter.AddListener("ToSelfIsland", ToSelfIsland);
        EventCenter.AddListener("HideFriendIsland", Hide);
    }

    void OnDisable()
    {
        EventCenter.RemoveListener("ToFriendIsland", ToFriendIsland);
        EventCenter.RemoveListener("ToSelfIsland", ToSelfIsland);
        EventCenter.RemoveListener("HideFriendIsland", Hide);
    }

    /// <summary>
    /// args is the player's uid. The camera move always starts, but a request for the island
    /// already shown returns before anything is reloaded.
    /// </summary>
    void ToFriendIsland(object args)
    {
        PlayCamera();
        int uid = (int) args;
        if (island.data != null && island.data.uid == uid)
        {
            return;
        }
        // Pending work is stopped before hiding so a stale fetch or show cannot overwrite
        // island.data for the new request.
        Deactive();
        if (hideCoroutine == null)
        {
            hideCoroutine = StartCoroutine(HideIsland());
        }
        coroutine = StartCoroutine(GetIslandData(uid));
    }

    /// <summary>
    /// args is an island id; the panel is shown even when that island is already displayed.
    /// </summary>
    void ToSelfIsland(object args)
    {
        int islandId = (int) args;

        PlayCamera();
        selfIslandPanel.Show(islandId);
        if (island.data != null && island.data.islandId == islandId)
        {
            return;
        }
        Deactive();
        if (hideCoroutine == null)
        {
            hideCoroutine = StartCoroutine(HideIsland());
        }
        showCoroutine = StartCoroutine(ShowIsland(GetSelfIslandData(islandId)));
    }

    /// <summary>
    /// Starts the fly-in only if the camera is not already at or heading to the friend island, so
    /// repeated events do not restart it.
    /// </summary>
    void PlayCamera()
    {
        if (Global.camera.status != CameraStatus.FriendIsland && Global.camera.status != CameraStatus.ToFriendIsland)
        {
            CoroutineProxy.Start(Global.camera.Play(CameraStatus.ToFriendIsland));
        }
    }

    /// <summary>
    /// Posts the uid as "puid". A "ret" of 0 is parsed and the requested uid is stored on the data.
    /// Any other value, including a missing one (read as int.MinValue), reports a bad network.
    /// coroutine is cleared in both cases so the overlay drops.
    /// </summary>
    IEnumerator GetIslandData(int uid)
    {
        WWWForm form = new WWWForm();
        form.AddField("puid", uid);
        HTTPOperation httpOperation = HTTP.Submit("userplanet/get/", form);
        yield return StartCoroutine(httpOperation);

        JsonData json = httpOperation.GetJsonData();
        if (JsonUtils.GetInt(json, "ret", int.MinValue) == 0)
        {
            IslandData islandData = new IslandData();
            islandData.Parse(json);
            islandData.uid = uid;
            showCoroutine = StartCoroutine(ShowIsland(islandData));
        }
        else
        {
            NetUtils.BadNetwork();
        }
        coroutine = null;
    }

    IEnumerator ShowIsland(IslandData islandData)
    {
        while (hideCoroutine != null)
        {
            yield return 0;
        }
        int islandId = islandData.islandId;
        if (!Island.IsIslandLoaded(islandId))
        {
            string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
            // Islands needing decompression start loading only after the camera has fully arrived.
            if (Island.IsNeedDecompress(islandId))
            {
                while (Global.camera.status != CameraStatus.FriendIsland)
                {
                    yield return 0;
                }
            }

            operation = AssetBundleManager.LoadAssetBundle(assetBundleName);
            Island.CacheAssetBundle(islandId);
        }

        // Polls each frame; a failed load waits 3 seconds, unloads and retries the same bundle,
        // repeating until the island counts as loaded.
        while (!Island.IsIslandLoaded(islandId))
        { // 是否load完成
            if (operation.isDone && !string.IsNullOrEmpty(operation.error))
            {
                yield return new WaitForSeconds(3f);
                AssetBundleManager.UnloadAssetBundle(operation.assetBundleName);
                operation = AssetBundleManager.LoadAssetBundle(operation.assetBundleName);
            }
            yield return 0;
        }

        // Data must be assigned before CreatIsland builds from it.
        island.data = islandData;
        yield return StartCoroutine(island.CreatIsland());
        yield return StartCoroutine(island.Show());
        showCoroutine = null;
    }

    IEnumerator HideIsland()
    {
        yield return StartCoroutine(island.Hide());
        // Cleared before unloading. The rest of this method runs in the same frame, so the old
        // bundle is unloaded and operation nulled before a waiting ShowIsland resumes and stores
        // its own load.
        hideCoroutine = null;
        if (operation != null)
        {
            AssetBundleManager.UnloadAssetBundle(operation.assetBundleName, true);
            operation = null;
        }
    }

    /// <summary>
    /// Acts only once the camera has fully arrived. The camera returns to Play, pending work stops,
    /// and the data is cleared after hiding so a later visit to the same island is not skipped by
    /// the early return.
    /// </summary>
    void Hide(object args)
    {
        if (Global.camera.status == CameraStatus.FriendIsland)
        {
            CoroutineProxy.Start(Global.camera.Play(CameraStatus.Play));
            Deactive();
            StartCoroutine(HideInternal());
        }
    }

    IEnumerator HideInternal()
    {
        yield return StartCoroutine(island.Hide());
        island.data = null;
        if (loading != null)
        {
            loading.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On first use, all five slots start Undamaged at level 5.
    /// </summary>
    IslandData GetSelfIslandData(int islandId)
    {
        if (selfIslandData == null)
        {
            selfIslandData = new IslandData();
            selfIslandData.buildingsStatus = new int[5];
            selfIslandData.buildings = new int[5];

            for (int i = 0; i < 5; i++)
            {
                selfIslandData.buildingsStatus[i] = BuildingStatus.Undamaged;
                selfIslandData.buildings[i] = 5;
            }
        }
        selfIslandData.uid = Global.islandData.uid;
        selfIslandData.islandId = islandId;
        return selfIslandData;
    }

    /// <summary>
    /// Only the fetch and show are stopped; a running hide continues because the next show waits
    /// for it.
    /// </summary>
    void Deactive()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
            showCoroutine = null;
        }
    }
}
