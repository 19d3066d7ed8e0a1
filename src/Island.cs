/*
 * Builds one island in the scene from its own asset bundle: the land, a shadow, and five building
 * slots. Each slot's prefab name comes from the slot's level and status, and its placement comes
 * from an IslandConfig that is cached statically per island id. Assigning data tears down the
 * current island; CreatIsland then loads the config, the land and shadow, and each building in
 * turn. Each piece is loaded by its own tracked coroutine, so a newer request stops the older one.
 * Start must finish first, because it creates the effect limiter that the shadow is parented
 * under, and Show and Hide wait for it. Show and Hide tween the island between its start position
 * and four units below, sinking past a set depth moves its meshes to an undersea layer, and static
 * helpers keep a least-recently-used list of cached island bundles.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public class Island : MonoBehaviour
{
    /// <summary>
    /// Read when Start creates the shadow child and on each Show; Hide switches that child off
    /// whatever this holds.
    /// </summary>
    public bool showShadow = true;

    const string landName = "Land";
    const string shadowName = "Shadow";
    /// <summary>
    /// Slot count for buildings, damage effects and building coroutines; the IslandConfig arrays
    /// are sized to match.
    /// </summary>
    const int buildingCount = 5;

    GameObject[] buildings = new GameObject[buildingCount];
    /// <summary>
    /// Pooled damage effects per slot, handed back to Effects.buildingDamagePool whenever a slot is
    /// rebuilt or the island is destroyed.
    /// </summary>
    GameObject[] damageEffects = new GameObject[buildingCount];

    GameObject land;
    GameObject shadow;
    Shield mShield;
    Treasure mTreasure;
    GameObject hideEffect;
    /// <summary>
    /// Component on a child object created in Start; that child is the parent of the shadow prefab
    /// and is toggled to show or hide it.
    /// </summary>
    IslandEffectLimiter effectLimiter;

    /// <summary>
    /// Starts true, so a Show does nothing until a Hide has run.
    /// </summary>
    bool mVisible = true;
    Vector3 showPosition;
    Vector3 hidePosition;

    Coroutine islandCoroutine;
    /// <summary>
    /// One handle per slot, so rebuilding a slot stops only that slot's pending load.
    /// </summary>
    Coroutine[] buildingCoroutines = new Coroutine[buildingCount];
    Coroutine landCoroutine;

    /// <summary>
    /// Current position tween; Show and Hide wait on it and set it to null when they finish.
    /// </summary>
    Tweener tweener;

    IslandData mData;

    /// <summary>
    /// Set at the end of Start; Show and Hide spin until it is true.
    /// </summary>
    bool mIsIinitialized;

    bool mHideEffectActive;

    bool mUndersea;

    /// <summary>
    /// Shared by every Island; LoadConfig fills it once per island id and the static Get...Config
    /// helpers read it.
    /// </summary>
    public static Dictionary<int, IslandConfig> configs = new Dictionary<int, IslandConfig>();

    /// <summary>
    /// Island ids in least-recently-used order, oldest at index 0.
    /// </summary>
    static List<int> cachedAssetBundles;

    /// <summary>
    /// Shared by all islands: the prefab is loaded once, and every island's hide effect goes under
    /// the single IslandEffects object.
    /// </summary>
    static GameObject islandHideEffectPrefab;
    static GameObject islandEffects;

    //-------------------------------------------------------

    void Awake()
    {
        showPosition = transform.position;
        // Hidden position is 4 units below the start, e.g. start y 0 gives hide y -4.
        hidePosition = showPosition - Vector3.up * 4;

        // Static, so each Island's Awake overwrites the height that every IslandEffectLimiter
        // clamps to; the last island to wake sets it.
        IslandEffectLimiter.positionY = transform.position.y;
    }

    IEnumerator Start()
    {
        if (islandEffects == null)
        {
            islandEffects = new GameObject("IslandEffects");
        }

        if (islandHideEffectPrefab == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>("Prefabs/Island/IslandHideEffect");
            yield return request;

            islandHideEffectPrefab = request.asset as GameObject;
        }

        yield return 0;

        hideEffect = Instantiate<GameObject>(islandHideEffectPrefab);
        hideEffect.transform.SetParent(islandEffects.transform);
        hideEffect.transform.position = transform.position;
        hideEffect.transform.eulerAngles = transform.eulerAngles;
        // Starts in whatever state hideEffectActive held before Start finished; LateUpdate then
        // keeps it in step with depth.
        hideEffect.SetActive(mHideEffectActive);

        GameObject shadow = new GameObject(shadowName);
        shadow.transform.SetParent(transform, false);

        // The limiter goes on a new child named Shadow rather than on the island, so only that
        // child and the shadow prefab later placed under it are clamped.
        effectLimiter = shadow.AddComponent<IslandEffectLimiter>();
        // Unclamped until a Show, so the child stays at its local position.
        effectLimiter.limit = false;

        effectLimiter.gameObject.SetActive(showShadow);

        // Releases Show or Hide calls that are waiting; CreatLandInternal dereferences
        // effectLimiter, so land loading also needs Start to have reached here.
        mIsIinitialized = true;
    }

    void LateUpdate()
    {
        // Crossing y -3.6 in either direction re-layers the land and buildings through the
        // undersea setter, which ignores repeated values.
        undersea = transform.position.y < -3.6f;
        if (hideEffect != null)
        {
            // Shown only when enabled and the island is below y -4.5, deeper than the -3.6 layer
            // switch.
            hideEffect.SetActive(mHideEffectActive && transform.position.y < -4.5f);
        }
    }

    //-------------------------------------------------------

    public IEnumerator Show(bool animation = true)
    {
        while (!mIsIinitialized)
        {
            yield return 0;
        }

        if (mVisible)
        {
            yield break;
        }
        // Set before any waiting, so a Hide issued while this Show waits on an older tween flips
        // it back and the loop below drops this Show.
        mVisible = true;

        effectLimiter.gameObject.SetActive(showShadow);
        // Clamps the shadow child at IslandEffectLimiter.positionY while the island rises.
        effectLimiter.limit = true;

        if (animation)
        {
            while (tweener != null && !tweener.isComplete)
            {
                if (!mVisible)
                {
                    yield break;
                }
                yield return 0;
            }
            // One-second rise with EaseOutBack, which overshoots showPosition before settling.
            tweener = HOTween.To(transform, 1, new TweenParms()
                .Prop("position", showPosition)
                .Ease(EaseType.EaseOutBack)
            );
            yield return new WaitForSeconds(0.5f);
            while (tweener != null && !tweener.isComplete)
            {
                yield return 0;
            }
        }
        else
        {
            // An immediate show kills any running tween so it cannot move the island after the
            // snap.
            if (tweener != null)
            {
                HOTween.Kill(tweener);
            }
            transform.position = showPosition;
        }
        tweener = null;

        // Releasing the clamp makes the limiter put the shadow child back at its stored local
        // position.
        effectLimiter.limit = false;
    }

    public IEnumerator Hide(bool animation = true)
    {
        while (!mIsIinitialized)
        {
            yield return 0;
        }

        if (!mVisible)
        {
            yield break;
        }
        mVisible = false;

        if (animation)
        {
            while (tweener != null && !tweener.isComplete)
            {
                // Mirror of Show: a Show issued during this wait flips mVisible back to true and
                // this Hide stops.
                if (mVisible)
                {
                    yield break;
                }
                yield return 0;
            }

            // One-second sink to hidePosition that accelerates with EaseInQuad.
            tweener = HOTween.To(transform, 1, new TweenParms()
                .Ease(EaseType.EaseInQuad)
                .Prop("position", hidePosition)
            );
            while (tweener != null && !tweener.isComplete)
            {
                yield return 0;
            }
        }
        else
        {
            if (tweener != null)
            {
                HOTween.Kill(tweener);
            }
            transform.position = hidePosition;
        }
        tweener = null;

        // The shadow child is switched off only after the island reaches the hidden position; the
        // limiter's limit flag is left as it was.
        effectLimiter.gameObject.SetActive(false);
    }

    public bool visible
    {
        get
        {
            return mVisible;
        }
    }

    //-------------------------------------------------------

    public IEnumerator UpdateBuildings()
    {
        // Rebuilds, one at a time, only those slots whose object is missing or whose name no
        // longer matches the level and status, because built objects carry exactly that name.
        for (int i = 0; i < buildingCount; i++)
        {
            string buildingName = GetBuildingName(i, data.buildings[i], data.buildingsStatus[i]);
            if (buildings[i] == null || buildings[i].name != buildingName)
            {
                yield return StartCoroutine(CreatBuilding(i));
            }
        }
    }

    /// <summary>
    /// Returns null for an index outside 0..4 or for an empty slot.
    /// </summary>
    public GameObject GetBuilding(int index)
    {
        if (index < 0 || index >= buildings.Length)
        {
            return null;
        }
        return buildings[index];
    }

    /// <summary>
    /// Stops any earlier load for the same slot, starts a tracked one and waits for it; with
    /// destroyOld false the previous object is not destroyed by the rebuild.
    /// </summary>
    public IEnumerator CreatBuilding(int index, bool destroyOld = true)
    {
        if (data == null || index < 0 || index >= buildings.Length)
        {
            yield break;
        }

        if (buildingCoroutines[index] != null)
        {
            StopCoroutine(buildingCoroutines[index]);
            buildingCoroutines[index] = null;
        }
        buildingCoroutines[index] = StartCoroutine(CreatBuildingInternal(index, destroyOld));
        yield return buildingCoroutines[index];
    }

    /// <summary>
    /// Stops any pending land load and destroys the current land and shadow before loading new
    /// ones.
    /// </summary>
    IEnumerator CreatLand()
    {
        if (landCoroutine != null)
        {
            StopCoroutine(landCoroutine);
            landCoroutine = null;
        }

        if (land != null)
        {
            Destroy(land);
        }

        if (shadow != null)
        {
            Destroy(shadow);
        }

        landCoroutine = StartCoroutine(CreatLandInternal());
        yield return landCoroutine;
    }

    IEnumerator CreatBuildingInternal(int index, bool destroyOld = true)
    {
        if (destroyOld && buildings[index] != null)
        {
            Destroy(buildings[index]);
        }

        // Any damage effect is returned to the pool first; the Damage branch below retrieves a
        // fresh one.
        if (damageEffects[index] != null)
        {
            Effects.buildingDamagePool.Recycle(damageEffects[index]);
            damageEffects[index] = null;
        }

        // A level of zero or less means an empty slot.
        if (data.buildings[index] <= 0)
        {
            buildings[index] = null;
            yield break;
        }

        string buildingName = GetBuildingName(index, data.buildings[index], data.buildingsStatus[index]);

        // Destroyed buildings use one shared wreck prefab placed by the island config, not a
        // prefab from the island bundle; when GetDestroyConfig returns null, nothing is built.
        if (data.buildingsStatus[index] == BuildingStatus.Destroy)
        {
            SerializableTransform destroyConfig = GetDestroyConfig(mData.islandId, index);
            if (destroyConfig != null)
            {
                GameObject building = Instantiate<GameObject>(Global.assets.buildingDestoryPrefab);
                SetLayer(building);

                building.SetActive(true);
                building.name = buildingName;
                building.transform.SetParent(gameObject.transform, false);
                building.transform.localPosition = destroyConfig.position;
                building.transform.localEulerAngles = destroyConfig.eulerAngles;
                building.transform.localScale = destroyConfig.scale;

                buildings[index] = building;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(buildingName))
            {
                Debug.LogError("BuildingName is null.");
                yield break;
            }

            // A missing bundle is only logged here, whereas the land path logs it as an error.
            AssetBundle assetBundle = GetLoadedIsland(mData.islandId);
            if (assetBundle == null)
            {
                Debug.Log("AssetBundle is not loaded (May be unloaded). IslandID:" + mData.islandId);
                yield break;
            }

            AssetBundleRequest request = assetBundle.LoadAssetAsync<GameObject>(buildingName);
            yield return request;

            GameObject perfab = request.asset as GameObject;

            if (perfab == null)
            {
                Debug.LogError("The AssetBundle has no this GameObject. buildingName:" + buildingName + " IslandID:" + mData.islandId);
                buildingCoroutines[index] = null;
                yield break;
            }
            yield return 0;


            //重建
            Vector3 buildingPosition = GetBuildConfig(mData.islandId, index);

            // The container sits at the config's build point and the instance is shifted back by
            // the same amount, so the mesh keeps its prefab position relative to the island: build
            // (2,0,1) with prefab position (2,0,1) gives the instance local (0,0,0).
            GameObject container = new GameObject(buildingName);
            container.transform.SetParent(transform, false);
            container.transform.localPosition = buildingPosition;

            GameObject building = Instantiate<GameObject>(perfab);
            SetLayer(building);

            building.transform.SetParent(container.transform, false);
            building.transform.localPosition -= buildingPosition;

            // With baked GI, the instance is passed to LightmapSetter.SetIslandId with the island
            // id, and one frame passes before continuing.
            if (Config.BackedGI)
            {
                LightmapSetter.SetIslandId(building, mData.islandId);
                yield return 0;
            }

            // Data is read again after the yields, so a slot set to empty in the meantime gets no
            // damage effect.
            if (building != null && data.buildings[index] > 0)
            {
                if (data.buildingsStatus[index] == BuildingStatus.Damage)
                {
                    GameObject effect = Effects.buildingDamagePool.Retrive();
                    effect.transform.SetParent(transform);
                    effect.transform.localPosition = GetDamageConfig(mData.islandId, index);

                    damageEffects[index] = effect;
                }
            }

            // The container, not the instance, is stored, so its name matches GetBuildingName on
            // the next UpdateBuildings.
            buildings[index] = container;
        }
        buildingCoroutines[index] = null;
    }

    IEnumerator CreatLandInternal()
    {
        // Loads Land and then Shadow from the island bundle; a missing Land stops before Shadow is
        // tried.
        AssetBundle assetBundle = GetLoadedIsland(mData.islandId);
        if (assetBundle == null)
        {
            Debug.LogError("AssetBundle is not loaded. IslandID:" + mData.islandId);
            yield break;
        }

        AssetBundleRequest request = assetBundle.LoadAssetAsync<GameObject>(landName);
        yield return request;

        GameObject perfab = request.asset as GameObject;
        if (perfab == null)
        {
            Debug.LogError("The AssetBundle has no this GameObject. buildingName:Land IslandID:" + mData.islandId);
            landCoroutine = null;
            yield break;
        }

        land = Instantiate<GameObject>(perfab);
        SetLayer(land);

        land.transform.SetParent(transform, false);

        if (Config.BackedGI)
        {
            LightmapSetter.SetIslandId(land, mData.islandId);
            yield return 0;
        }

        request = assetBundle.LoadAssetAsync<GameObject>(shadowName);
        yield return request;

        perfab = request.asset as GameObject;
        if (perfab == null)
        {
            Debug.LogError("The AssetBundle has no this GameObject. buildingName: Shoadw  IslandID:" + mData.islandId);
            landCoroutine = null;
            yield break;
        }

        shadow = Instantiate<GameObject>(perfab);
        // Parented under the limiter's object so its clamping moves the shadow too.
        shadow.transform.SetParent(effectLimiter.transform, false);

        landCoroutine = null;
    }

    //-------------------------------------------------------

    public IEnumerator CreatIsland()
    {
        // Stops an earlier build that is still in progress before starting again.
        if (islandCoroutine != null)
        {
            StopCoroutine(islandCoroutine);
        }
        islandCoroutine = StartCoroutine(CreatIslandInternal());
        yield return islandCoroutine;
    }

    IEnumerator CreatIslandInternal()
    {
        if (data == null)
        {
            yield break;
        }

        // This runs before the coroutine's first yield, which is before CreatIsland stores the new
        // handle, so it stops only the previous build and clears whatever that build left.
        DestroyIsland();

        AssetBundle islandAssetBundle = GetLoadedIsland(mData.islandId);
        if (islandAssetBundle == null)
        {
            Debug.LogError("AssetBundle is not loaded. IslandID:" + mData.islandId);
            yield break;
        }

        // The config must be loaded before the treasure, lightmap and building placement read it;
        // it is fetched once per island id and then shared.
        yield return StartCoroutine(LoadConfig(mData.islandId));

        // Only a treasure that already exists is moved; one created later by the treasure getter
        // is not positioned here.
        if (mTreasure != null)
        {
            mTreasure.transform.localPosition = GetTreasureConfig(mData.islandId);
        }

        LightmapSetter.LoadLightmap(mData.islandId);

        yield return StartCoroutine(CreatLand());
        // Land first, then slots 0 to 4 in order, each finished before the next starts.
        for (int i = 0; i < buildingCount; i++)
        {
            yield return StartCoroutine(CreatBuilding(i));
        }
        islandCoroutine = null;
    }

    /// <summary>
    /// Stops every coroutine this island is running and removes its land, shadow, buildings and
    /// damage effects; the shield is deactivated, not destroyed.
    /// </summary>
    public void DestroyIsland()
    {
        if (islandCoroutine != null)
        {
            StopCoroutine(islandCoroutine);
            islandCoroutine = null;
        }

        if (landCoroutine != null)
        {
            StopCoroutine(landCoroutine);
            landCoroutine = null;
        }

        if (land != null)
        {
            Destroy(land);
        }

        if (shadow != null)
        {
            Destroy(shadow);
        }

        for (int i = 0; i < buildingCount; i++)
        {
            if (buildingCoroutines[i] != null)
            {
                StopCoroutine(buildingCoroutines[i]);
                buildingCoroutines[i] = null;
            }
            if (buildings[i] != null)
            {
                Destroy(buildings[i]);
            }
            if (damageEffects[i] != null)
            {
                Effects.buildingDamagePool.Recycle(damageEffects[i]);
                damageEffects[i] = null;
            }
        }

        if (mShield != null)
        {
            mShield.gameObject.SetActive(false);
        }
    }

    //-------------------------------------------------------

    public Treasure treasure
    {
        get
        {
            // Created on first access from Resources and left inactive; CreatIslandInternal sets
            // its position from the config.
            if (mTreasure == null)
            {
                GameObject perfab = Resources.Load<GameObject>("Prefabs/Island/Treasure");
                GameObject prefabInstance = Instantiate<GameObject>(perfab);
                prefabInstance.transform.SetParent(transform, false);

                mTreasure = prefabInstance.GetComponent<Treasure>();
                mTreasure.gameObject.SetActive(false);
            }
            return mTreasure;
        }
    }

    //-------------------------------------------------------

    public IslandData data
    {
        set
        {
            // Assigning tears down the current island but builds nothing; CreatIsland must be
            // called afterwards.
            DestroyIsland();

            mData = value;
        }
        get
        {
            return mData;
        }
    }

    //-------------------------------------------------------

    public Shield shield
    {
        get
        {
            if (mShield == null)
            {
                // Created on first access and kept; DestroyIsland only deactivates it.
                GameObject perfab = Global.assets.shiledPrefab;
                GameObject prefabInstance = Instantiate<GameObject>(perfab);
                prefabInstance.transform.SetParent(transform, false);

                mShield = prefabInstance.GetComponent<Shield>();
            }
            return mShield;
        }
    }

    //-------------------------------------------------------

    public bool hideEffectActive
    {
        get
        {
            return mHideEffectActive;
        }
        set
        {
            // Takes effect on the next LateUpdate, which also needs the island to be below y -4.5.
            mHideEffectActive = value;
        }
    }

    //-------------------------------------------------------

    bool undersea
    {
        get
        {
            return mUndersea;
        }
        set
        {
            // Re-layers only on a change, so LateUpdate can assign it every frame; the shadow is
            // not re-layered.
            if (mUndersea == value)
            {
                return;
            }
            mUndersea = value;

            for (int i = 0; i < buildingCount; i++)
            {
                SetLayer(buildings[i]);
            }
            SetLayer(land);
        }
    }

    void SetLayer(GameObject go)
    {
        // Land and buildings also pass through here when created, so objects built while sunk
        // start on the Undersea layer.
        Utils.SetMeshLayer(go, mUndersea ? "Undersea" : "Island");
    }

    //-------------------------------------------------------

    static IEnumerator LoadConfig(int islandId)
    {
        // Returns at once when the shared cache already holds this id, so only the first island
        // with that id loads it.
        if (configs.ContainsKey(islandId))
        {
            yield break;
        }
        AssetBundle assetBundle = GetLoadedIsland(islandId);
        AssetBundleRequest request = assetBundle.LoadAssetAsync<IslandConfig>("Config");
        yield return request;

        IslandConfig config = request.asset as IslandConfig;
        yield return 0;

        // On failure nothing is cached, so the getters below fall back to zero or null and the
        // next build tries again.
        if (config == null)
        {
            Debug.LogError("The AssetBundle doesn't contains Config. IslandID:" + islandId);
        }
        else
        {
            configs[islandId] = config;
        }
    }

    //-------------------------------------------------------

    public static SerializableTransform GetDestroyConfig(int islandId, int buildingIndex)
    {
        // A zero scale marks an unused entry and is treated like a missing config.
        SerializableTransform config = configs.ContainsKey(islandId) ? configs[islandId].destory[buildingIndex] : null;
        if (config != null && config.scale == Vector3.zero)
        {
            config = null;
        }
        return config;
    }
    /// <summary>
    /// These lookups return Vector3.zero when the island's config is not loaded, which is also a
    /// valid position.
    /// </summary>
    public static Vector3 GetDamageConfig(int islandId, int buildingIndex)
    {
        return configs.ContainsKey(islandId) ? configs[islandId].damage[buildingIndex] : Vector3.zero;
    }
    public static Vector3 GetBombConfig(int islandId, int buildingIndex)
    {
        return configs.ContainsKey(islandId) ? configs[islandId].bomb[buildingIndex] : Vector3.zero;
    }
    public static Vector3 GetBuildConfig(int islandId, int buildingIndex)
    {
        return configs.ContainsKey(islandId) ? configs[islandId].build[buildingIndex] : Vector3.zero;
    }
    public static Vector3 GetTreasureConfig(int islandId)
    {
        return configs.ContainsKey(islandId) ? configs[islandId].treasure : Vector3.zero;
    }
    public static Vector3 GetAttackSelectConfig(int islandId, int index)
    {
        return configs.ContainsKey(islandId) ? configs[islandId].attackSelect[index] : Vector3.zero;
    }

    //-------------------------------------------------------

    public static bool IsIslandLoaded(int islandId)
    {
        AssetBundle assetBundle = GetLoadedIsland(islandId);
        return assetBundle != null;
    }

    //-------------------------------------------------------

    public static AssetBundle GetLoadedIsland(int islandId)
    {
        // Maps the island id to its bundle name through AssetBundleManager.islandAssets and asks
        // for that bundle as already loaded.
        string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
        AssetBundle assetBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName);
        return assetBundle;
    }

    public static string GetBuildingName(int buildingIndex, int buildingLevel, int buildingStatus)
    {
        // Slot index is one-based in the name: slot 0, level 3, status 2 gives "1_3_2".
        string buildingName = (buildingIndex + 1) + "_" + buildingLevel + "_" + buildingStatus;
        return buildingName;
    }

    //-------------------------------------------------------

    /// <summary>Forgets the cached islands when the bundle loader that held them is gone.</summary>
    public static void ResetCache()
    {
        // Bundles that are already loaded are not unloaded here; the next CacheAssetBundle call
        // starts a new, empty list.
        cachedAssetBundles = null;
    }

    public static void CacheAssetBundle(int islandId)
    {
        // The list is created even when the checks below return early.
        if (cachedAssetBundles == null)
        {
            cachedAssetBundles = new List<int>(Config.MaxIslandCacheCount);
        }

        // Caching is off when the limit is zero or less, and ids outside
        // 1..Global.userData.maxIslandId are ignored.
        if (Config.MaxIslandCacheCount <= 0 || islandId <= 0 || islandId > Global.userData.maxIslandId)
        {
            return;
        }

        string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
        // With OnlyCahcePackedIsland set, bundles not listed in Config.PackedAssetBundles are
        // skipped.
        if (Config.OnlyCahcePackedIsland && !IsPackedAssetBundle(assetBundleName))
        {
            return;
        }

        bool cached = cachedAssetBundles.Contains(islandId);
        // A hit moves the id to the newest end without loading anything.
        if (cached)
        {
            cachedAssetBundles.Remove(islandId);
            cachedAssetBundles.Add(islandId);
            return;
        }

        // When full, the oldest id is evicted and its bundle unloaded with true before the new one
        // loads: with limit 3 and list [5,7,9], caching 11 unloads 5 and leaves [7,9,11], while
        // caching 7 gives [5,9,7].
        if (cachedAssetBundles.Count >= Config.MaxIslandCacheCount)
        {
            int lastIndex = cachedAssetBundles[0];
            assetBundleName = AssetBundleManager.islandAssets[lastIndex].islandAssetBundle;

            cachedAssetBundles.RemoveAt(0);
            AssetBundleManager.UnloadAssetBundle(assetBundleName, true);
        }

        assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
        AssetBundleManager.LoadAssetBundle(assetBundleName);
        cachedAssetBundles.Add(islandId);
    }

    //-------------------------------------------------------

    public static bool ShouldShowLoading(int islandId)
    {
        string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
        
        // Loading is shown when the bundle is not cached, and on iPhone also for packed bundles
        // even when cached.
        return !AssetBundleManager.IsCached(assetBundleName) || (Application.platform == RuntimePlatform.IPhonePlayer && IsPackedAssetBundle(assetBundleName));
    }

    public static bool IsPackedAssetBundle(string assetBundleName)
    {
        return System.Array.IndexOf<string>(Config.PackedAssetBundles, assetBundleName) >= 0;
    }

    public static bool IsNeedDecompress(int islandId)
    {
        string assetBundleName = AssetBundleManager.islandAssets[islandId].islandAssetBundle;
        // Packed bundles need decompressing only until they are cached.
        return !AssetBundleManager.IsCached(assetBundleName) && IsPackedAssetBundle(assetBundleName);
    }

    public static bool DecompressBeforeReady
    {
        get
        {
            // True on every platform except iPhone.
            return Application.platform != RuntimePlatform.IPhonePlayer;
        }
    }
}

//-------------------------------------------------------

public class IslandAsset
{
    public int islandId;
    public string islandName;
    public string mapAssetBundle;
    /// <summary>
    /// Bundle name used by every Island bundle lookup and cache step.
    /// </summary>
    public string islandAssetBundle;
    public string uiIslandAssetBundle;
    public string wheelAssetBundle;
    public int shadowIndex;
}

//-------------------------------------------------------

public class IslandAssetBundleName
{
    public int islandId;
    public string islandName;
    public string uiIslandName;
    public string wheelName;
}
