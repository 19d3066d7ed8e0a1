/*
 * Downloads asset bundles through WWW coroutines and tracks per-bundle progress, reference counts
 * and the dependency lists read from the manifest. LoadAssetBundle adds a reference and starts a
 * download unless the bundle is already loaded or in flight. On a fresh request it also loads the
 * manifest dependencies, then returns an AssetBundleOperation. Update polls each pending operation
 * once per frame, copying in the bundle once it and its recorded dependencies are loaded, plus a
 * combined progress, and drops the operation at progress 1. Unloading lowers the counts and frees
 * bundles that reach zero, then their dependencies. The static manifest must be set before
 * non-manifest bundles are requested, and loads served from file are capped by
 * maxLoadFromFileCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleLoader : MonoBehaviour
{
    /// <summary>
    /// Cache version used for every non-packed bundle and for the file-load check in StartLoad;
    /// packed bundles may use the user's versionCode instead.
    /// </summary>
    private const int versionConst = 0;
    /// <summary>
    /// File-backed loads now running; StartLoad waits while this is at maxLoadFromFileCount and
    /// releases one slot on success or failure.
    /// </summary>
    private int loadFromFileCount;
    /// <summary>
    /// Bundle name to URL; Initialize replaces the reference with the caller's dictionary, so
    /// entries the caller adds later are seen here.
    /// </summary>
    private Dictionary<string, string> mAssetBundleURLs = new Dictionary<string, string>();
    private Dictionary<string, AssetBundle> mLoadedAssetBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Operations handed out by LoadAssetBundle; Update refreshes them and removes each one once
    /// its progress reaches 1.
    /// </summary>
    private List<AssetBundleOperation> mInProgressOperations = new List<AssetBundleOperation>();
    private List<WWW> mWWWs = new List<WWW>();
    /// <summary>
    /// Only bundles whose manifest dependency list is non-empty get an entry.
    /// </summary>
    private Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>();
    /// <summary>
    /// Counts are clamped at 0 by ModifyRefereredCount, so a missing key and a zero count mean the
    /// same thing.
    /// </summary>
    private Dictionary<string, int> mReferencedCounts = new Dictionary<string, int>();
    /// <summary>
    /// Download progress per bundle in [0,1]; 1 is written when a download ends, whether it
    /// succeeded or failed.
    /// </summary>
    private Dictionary<string, float> mAllProgress = new Dictionary<string, float>();
    /// <summary>
    /// Effectively unlimited by default; SetMaxLoadFromFileCount never stores less than 1.
    /// </summary>
    private int maxLoadFromFileCount = int.MaxValue;

    public AssetBundleLoader()
    {

    }

    /// Manifest to load dependent assetBundle.
    private static AssetBundleManifest mManifest = null;

    //------------------------------------------------------------------------
    void Update()  // Update is called once per frame.
    {
        // The index only advances when nothing was removed, so RemoveAt does not skip the element
        // that slides into slot i.
        for (int i = 0; i < mInProgressOperations.Count; )
        {
            AssetBundleOperation operation = mInProgressOperations[i];

            // Stays null until the bundle and every dependency recorded for it are in
            // mLoadedAssetBundles.
            operation.assetBundle = GetLoadedAssetBundle(operation.assetBundleName);
            operation.progress = GetProgress(operation.assetBundleName);

            // GetProgress returns 1 either when the bundle is fully loaded or when the bundle and
            // all its dependencies have finished downloading, so failed operations are also
            // dropped here after their error is set.
            if (operation.progress == 1f)
            {
                mInProgressOperations.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    void OnDestroy()
    {
        // Unload(false) frees the bundles but leaves objects already loaded from them alive.
        foreach (var asset in mLoadedAssetBundles)
        {
            asset.Value.Unload(false);
        }

        // The manifest is static, so clearing it here affects every loader until it is set again.
        mManifest = null;
        mAssetBundleURLs.Clear();
        mLoadedAssetBundles.Clear();
        mInProgressOperations.Clear();
        mWWWs.Clear();
        mDependencies.Clear();
        mReferencedCounts.Clear();
        mAllProgress.Clear();
    }

    /// <summary>
    /// Write-only; AssetBundleManager sets it after loading the manifest bundle and clears it on
    /// Reset.
    /// </summary>
    public static AssetBundleManifest manifest { set { mManifest = value; } }

    //------------------------------------------------------------------------
    // INTERFACE
    public void Initialize(Dictionary<string, string> assetBundleURLs)
    {
        mAssetBundleURLs = assetBundleURLs;
    }

    public void SetMaxLoadFromFileCount(int value)
    {
        // Values below 1 become 1, e.g. 0 or -3 both allow one file load at a time.
        maxLoadFromFileCount = Mathf.Max(1, value);
    }

    /// Get loaded AssetBundle, only return vaild object when all the dependencies are downloaded successfully.
    public AssetBundle GetLoadedAssetBundle(string assetBundleName)
    {
        // Has assetBundle been loaded?
        AssetBundle assetBundle = null;
        mLoadedAssetBundles.TryGetValue(assetBundleName, out assetBundle);
        if (assetBundle == null)
        {
            return null;
        }

        // Check dependent assetBundles.
        string[] dependencies = null;
        // A bundle with no recorded dependencies is ready as soon as it is loaded itself.
        if (!mDependencies.TryGetValue(assetBundleName, out dependencies))
        {
            return assetBundle;
        }

        foreach (var dependency in dependencies)
        {
            AssetBundle dependentAssetBundle;
            mLoadedAssetBundles.TryGetValue(dependency, out dependentAssetBundle);
            if (dependentAssetBundle == null)
            {
                return null;
            }
        }

        // If all the dependent assetBundles are downloaded, return the main one, otherwise return null.
        return assetBundle;
    }

    /// <summary>
    /// A new operation is created on every call, even for a bundle already loaded; Update fills in
    /// its bundle and progress from the next frame. Dependencies are requested only when
    /// LoadAssetBundleInternal returns false, i.e. a download was started or no URL was found.
    /// </summary>
    public AssetBundleOperation LoadAssetBundle(string assetBundleName, bool isManifest = false)
    {
        bool isAlreadyProcessed = LoadAssetBundleInternal(assetBundleName, isManifest);
        if (!isAlreadyProcessed && !isManifest)
        {
            LoadDependencies(assetBundleName);
        }

        AssetBundleOperation operation = new AssetBundleOperation(assetBundleName);
        mInProgressOperations.Add(operation);

        return operation;
    }

    // LOW LEVEL
    /// Load assetBundle and include all dependencies.
    private bool LoadAssetBundleInternal(string assetBundleName, bool isManifest)
    {
        // The count rises before any check, so each call holds one reference even for a bundle
        // already loaded or loading, and needs a matching UnloadAssetBundle.
        ModifyRefereredCount(assetBundleName, 1);

        AssetBundle assetBundle = null;
        if (mLoadedAssetBundles.TryGetValue(assetBundleName, out assetBundle))
        {
            return true;
        }

        float progress=0;
        // A stored progress of 1 without a loaded bundle is an earlier attempt that ended (failed,
        // or unloaded since), so the code falls through and downloads again.
        if(mAllProgress.TryGetValue(assetBundleName,out progress)) //already in loading
        {
            if(progress!=1)
                return true;
        }

        string url = null;
        if (!mAssetBundleURLs.TryGetValue(assetBundleName, out url))
        {
            Debug.LogError("Can't find " + assetBundleName + "'s url in mAssetBundleURLs.");
            return false;
        }

        StartCoroutine(StartLoad(assetBundleName, url, isManifest));

        // False tells LoadAssetBundle that the dependencies still have to be requested.
        return false;
    }

    private void LoadDependencies(string assetBundleName)
    {
        // Without a manifest the bundle itself still loads, but no dependencies are requested or
        // recorded.
        if (mManifest == null)
        {
            Debug.LogError("Please call load manifest first.");
            return;
        }
        // Find and load all the dependencies.
        string[] dependencies = mManifest.GetAllDependencies(assetBundleName);

        // An empty list leaves no mDependencies entry, so GetLoadedAssetBundle and GetProgress
        // look at the bundle alone.
        if (dependencies.Length == 0)
        {
            return;
        }

        mDependencies[assetBundleName] = dependencies;

        for (int i = 0; i < dependencies.Length; i++)
        {
            // Each dependency takes its own reference, which UnloadDependencies releases;
            // dependencies are not passed through LoadDependencies, so no lists are recorded for
            // them.
            LoadAssetBundleInternal(dependencies[i], false);
        }
    }

    private IEnumerator StartLoad(string assetBundleName, string url, bool isManifest)
    {
		Debug.Log("Load AssetBundle:" + url);
        // Progress 0 marks the bundle as in flight, so repeat requests during the throttle wait
        // return early in LoadAssetBundleInternal.
        SetProgress(assetBundleName, 0);
        float startTime = Time.time;
        // Cached or packed bundles count as file loads and are throttled; other downloads run
        // without this limit.
        bool isLoadFromFile = Caching.IsVersionCached(url, versionConst) || Island.IsPackedAssetBundle(assetBundleName);
        if (isLoadFromFile)
        {
            while (loadFromFileCount >= maxLoadFromFileCount)
            {
                yield return 0;
            }

            ++loadFromFileCount;
        }

        WWW www = null;
        // The manifest is always fetched with a plain WWW, bypassing the cache, so each Initialize
        // gets the current one.
        if(isManifest) {
            www = new WWW(url);
        }
        else if (Island.IsPackedAssetBundle(assetBundleName))
        {
            // Packed bundles go through the cache under the user's versionCode only when
            // CacheUncompressedPackedIsland is set.
            if (Config.CacheUncompressedPackedIsland)
            {
                www = WWW.LoadFromCacheOrDownload(url, Global.userData.versionCode);
            }
            else
            {
                www = new WWW(url);
            }
        }
        else
        {
            www = WWW.LoadFromCacheOrDownload(url, versionConst);
        }
        mWWWs.Add(www);
        float fakeProgress = 0f;
        int frameCount = 0;
        // While real progress stays below 0.1, after 120 frames every 20th frame may add 0.01 with
        // this probability, which drops by 0.01 per step; e.g. at frame 140 a random value of 0.3
        // (< 0.6) gives fakeProgress 0.01 and probability 0.59, so a stalled load still shows slow
        // movement.
        float probability = 0.60f;
        while (!www.isDone)
        {
            if (www.progress < 0.1f)
            {
                ++frameCount;
                if (frameCount > 120 && probability > 0 && (frameCount % 20) == 0 && fakeProgress < 0.99f && UnityEngine.Random.value < probability)
                {
                    probability -= 0.01f;
                    fakeProgress += 0.01f;
                }
            }
            // Clamped below 1 so that only the end of the download writes 1, which Update and
            // LoadAssetBundleInternal read as finished.
            float progress = Mathf.Clamp(Mathf.Max(www.progress, fakeProgress), 0f, 0.9999f);
            SetProgress(assetBundleName, progress);
            yield return 0;
        }
        // Written before the error check, so failed downloads also read as finished.
        SetProgress(assetBundleName, 1);

        if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
        {
            // Every pending operation for this bundle name gets the error, including duplicates
            // from repeated requests.
            foreach (var operation in mInProgressOperations)
            {
                if (operation.assetBundleName == assetBundleName)
                {
                    operation.error = string.IsNullOrEmpty(www.error) ? "AssetBundle is null." : www.error;
                }
            }
            Debug.LogError("Load AssetBundle error. AssetBundleName:" + assetBundleName);
            if (isLoadFromFile && loadFromFileCount > 0)
            {
                --loadFromFileCount;
            }
            yield break;
        }

        mLoadedAssetBundles.Add(assetBundleName, www.assetBundle);

        // If the referenced count is not above 0, unload assetBundle.
        if (GetRefereredCount(assetBundleName) <= 0)
        {
            // Nobody holds a reference anymore, so the bundle is freed at once, together with the
            // dependencies recorded for it.
            UnloadAssetBundle(assetBundleName, true);
        }

        if (isLoadFromFile && loadFromFileCount > 0)
        {
            --loadFromFileCount;
        }
        mWWWs.Remove(www);
		www.Dispose();

        Debug.Log("Load AssetBundle success. " + assetBundleName + ". Time: " + (Time.time - startTime).ToString("F4"));
        
        yield break;
    }

    /// <summary>
    /// Without the full set loaded, progress is the mean of the bundle and its dependencies: a
    /// bundle at 1.0 with dependencies at 0.5 and 0 gives (1 + 0.5 + 0) / 3 = 0.5. A bundle that is
    /// loaded with all its dependencies gives 1.
    /// </summary>
    public float GetProgress(string assetBundleName)
    {
        float progress = 0;

        AssetBundle ab = GetLoadedAssetBundle(assetBundleName);
        if (ab != null)
        {
            progress = 1.0f;
        }
        else
        {
            progress = mAllProgress.ContainsKey(assetBundleName) ? mAllProgress[assetBundleName] : 0;

            string[] dependencies = null;
            if (mDependencies.TryGetValue(assetBundleName, out dependencies))
            {
                if (dependencies != null)
                {
                    int count = dependencies.Length;
                    for (int i = 0; i < count; ++i)
                    {
                        progress += (mAllProgress.ContainsKey(dependencies[i]) ? mAllProgress[dependencies[i]] : 0);
                    }

                    progress /= (count + 1);
                }
            }
        }

        return progress;
    }

    private void SetProgress(string assetBundleName, float progress)
    {
        mAllProgress[assetBundleName] = Mathf.Clamp01(progress);
    }

    /// <summary>
    /// Releases one reference; the dependencies are released only once this bundle's own count
    /// reaches 0, matching LoadAssetBundle, which adds their references only on a fresh request.
    /// </summary>
    public void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
    {
        UnloadAssetBundleInternal(assetBundleName, unloadAllLoadedObjects);
        if (GetRefereredCount(assetBundleName) <= 0)
        {
            UnloadDependencies(assetBundleName, unloadAllLoadedObjects);
        }
    }

    public bool IsCached(string assetBundleName)
    {
        string url = null;
        if (!mAssetBundleURLs.TryGetValue(assetBundleName, out url))
        {
            Debug.LogError("Can't find " + assetBundleName + "'s url in mAssetBundleURLs.");
            return false;
        }

        bool cached = false;
        // Packed bundles are checked under the user's versionCode, others under versionConst, the
        // same versions StartLoad caches them with.
        if(Island.IsPackedAssetBundle(assetBundleName))
        {
			cached = Caching.IsVersionCached(url, Global.userData.versionCode);
        }
        else
        {
            cached = Caching.IsVersionCached(url, versionConst);
        }
        return cached;
    }

    void UnloadDependencies(string assetBundleName, bool unloadAllLoadedObjects)
    {
        string[] dependencies = null;
        if (!mDependencies.TryGetValue(assetBundleName, out dependencies))
            return;

        // Loop dependencies.
        foreach (var dependency in dependencies)
        {
            UnloadAssetBundleInternal(dependency, unloadAllLoadedObjects);
        }

        // Removing the entry means a later load requests and records the dependencies again.
        mDependencies.Remove(assetBundleName);
    }

    void UnloadAssetBundleInternal(string assetBundleName, bool unloadAllLoadedObjects)
    {
        // The bundle is freed only when this release brings its count to 0.
        ModifyRefereredCount(assetBundleName, -1);
        if (GetRefereredCount(assetBundleName) <= 0)
        {
            AssetBundle assetBundle = null;
            if (mLoadedAssetBundles.TryGetValue(assetBundleName, out assetBundle))
            {
                //一定要先调用，否则会导致资源无法释放
                assetBundle.Unload(false);
                mLoadedAssetBundles.Remove(assetBundleName);

                // Runs on every bundle freed, so releasing many bundles triggers many scans for
                // unused assets.
                Resources.UnloadUnusedAssets();
            }
        }
    }

    void ModifyRefereredCount(string assetBundleName, int delta)
    {
        int count = 0;
        if (!mReferencedCounts.TryGetValue(assetBundleName, out count))
        {
            count = 0;
        }

        // The clamp at 0 means extra unloads leave the count at 0, and the next load brings it to
        // exactly 1.
        mReferencedCounts[assetBundleName] = Mathf.Max(0, count + delta);
    }

    int GetRefereredCount(string assetBundleName)
    {
        return mReferencedCounts.ContainsKey(assetBundleName) ? mReferencedCounts[assetBundleName] : 0;
    }
}
