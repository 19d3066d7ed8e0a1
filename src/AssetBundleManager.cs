/*
 * Static front end over AssetBundleLoader. Initialize downloads a JSON config from the remote
 * asset base URL, trims the packed-bundle list by the config's update entry, builds one
 * IslandAsset per island and a bundle-name-to-URL map, creates a persistent loader and then loads
 * the manifest bundle. isInitialized becomes true only when the manifest asset loads; every
 * failure along the way logs and stops the coroutine. The other static methods forward to the
 * loader, so they need Initialize to have created it, and Reset tears everything down so
 * Initialize can run again.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;

public class AssetBundleManager
{
    /// <summary>
    /// Folder under both the remote base URL and streaming assets, followed by the platform folder.
    /// </summary>
    public static string assetBundlesPath = null;
    private static string platformFolder = null;
    public static AssetBundleLoader loader = null;
    /// <summary>
    /// Keyed by island id; a repeated id is logged and the later entry is skipped.
    /// </summary>
    public static Dictionary<int, IslandAsset> islandAssets = new Dictionary<int, IslandAsset>();
    static string streamingAssetsPath = null;
    static string assetBaseURL;
    /// <summary>
    /// Handed to the loader by reference, so the loader sees URLs added here.
    /// </summary>
    static private Dictionary<string, string> assetBundleURLs = new Dictionary<string, string>();

    public static IEnumerator Initialize(string configFileName)
    {
        // Only a successful LoadManifest sets mIsInitialized, so a failed attempt can be retried.
        if (mIsInitialized)
        {
            yield break;
        }
        Caching.maximumAvailableDiskSpace = Config.MaximumAvailableDiskSpace;
        platformFolder = GetPlatformFolder();

        assetBundlesPath = Config.AssetBundlePath;
		assetBaseURL = Global.AssetBaseUrl;

        Debug.Log("[AssetBundle]: 当前为远程模式,assetBaseUrl: " + assetBaseURL);
        WWW download = null;

        // e.g. base + path + "/" + platform + "/" + configFileName.
        download = new WWW(assetBaseURL + assetBundlesPath + "/" + platformFolder + "/" + configFileName);

        float startTime = Time.time;
        while (!download.isDone)
        {
            // On timeout the coroutine simply ends, leaving the manager uninitialized and no
            // loader created.
            if (Time.time - startTime >= Config.LoadBundleConfigTimeout)
            {
                Debug.LogError("Load AssetBundle config timeout.");
                yield break;
            }
            yield return 0;
        }

        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.LogError(download.error);
            yield break;
        }

        string content = download.text;

        JsonData configJson = null;
        try
        {
            configJson = JsonMapper.ToObject(content);
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            yield break;
        }

		streamingAssetsPath = Utils.GetStreamingAssetsPath();
		// The "update" object maps a version string to a comma-separated list of file names; each
		// one is trimmed and cut to its bundle name, e.g. " map_3-ab12" becomes "map_3".
		string updateText=JsonUtils.GetString(JsonUtils.GetJson(configJson,"update"),Global.userData.version,string.Empty);
		if(!string.IsNullOrEmpty(updateText)){
			string[] updateAssetBundles=updateText.Split(new char[]{','});
			if(updateAssetBundles!=null&&updateAssetBundles.Length!=0){
				for (int i = 0; i < updateAssetBundles.Length; i++) {
					updateAssetBundles[i]=GetAssetBundleNameByFileName(updateAssetBundles[i].Trim());
				}

				List<string> packedAssetBundles = new List<string>();
				// Packed names listed in the update entry are dropped from
				// Config.PackedAssetBundles; this runs before any URL below is built.
				foreach(var assetBundleName in Config.PackedAssetBundles)
				{
					if(Array.IndexOf(updateAssetBundles,assetBundleName)<0)
					{
						packedAssetBundles.Add(assetBundleName);
					}
				}
				Config.PackedAssetBundles = packedAssetBundles.ToArray();
			}
		}

        // The manifest bundle is keyed by the platform folder name; isManifest skips the packed
        // check, so its URL is always remote.
        AddAssetBundleURL(platformFolder, configJson.GetString("manifest",string.Empty), true);

        JsonData islandConfigJson = configJson.GetJson("island");
        int islandConfigJsonCount = islandConfigJson.Count;
        // Runs max(config count, maxIslandId) times; past the config entries the last entry is
        // reused with id i + 1, e.g. 5 entries and maxIslandId 8 add ids 6, 7 and 8 with the fifth
        // entry's bundle names.
        for (int i=0; i<islandConfigJsonCount || i< Global.userData.maxIslandId; ++i)
        {
            JsonData json = islandConfigJson[i< islandConfigJsonCount?i:(islandConfigJsonCount-1)];

            string islandFileName = json.GetString("island",string.Empty);
            string uiIslandFileName = json.GetString("ui_island",string.Empty);
            string wheelFileName = json.GetString("wheel",string.Empty);
            string mapFileName = json.GetString("map", string.Empty);

            IslandAsset islandConfig = new IslandAsset();
            islandConfig.islandId = i< islandConfigJsonCount ?json.GetInt("id",0): (i+ 1);
            // Uses the key matching the current language when the entry has one, otherwise "name".
            islandConfig.islandName = json.GetString(json.Keys.Contains(Language.CurrentLanguage)?Language.CurrentLanguage:"name",string.Empty);
            islandConfig.islandAssetBundle = GetAssetBundleNameByFileName(islandFileName);
            islandConfig.uiIslandAssetBundle = GetAssetBundleNameByFileName(uiIslandFileName);
            islandConfig.wheelAssetBundle = GetAssetBundleNameByFileName(wheelFileName);
            islandConfig.mapAssetBundle = GetAssetBundleNameByFileName(mapFileName);
            islandConfig.shadowIndex = json.GetInt("shadowIndex",0);

            if (islandAssets.ContainsKey(islandConfig.islandId))
            {
                Debug.LogError("IslandID Repeat:" + islandConfig.islandId);
            }
            else
            {
                islandAssets.Add(islandConfig.islandId, islandConfig);

                AddAssetBundleURL(islandConfig.islandAssetBundle, islandFileName);
                AddAssetBundleURL(islandConfig.uiIslandAssetBundle, uiIslandFileName);
                AddAssetBundleURL(islandConfig.wheelAssetBundle, wheelFileName);
                AddAssetBundleURL(islandConfig.mapAssetBundle, mapFileName);
            }
        }

        // The loader lives on a GameObject that survives scene loads; Reset destroys it.
        GameObject go = new GameObject(typeof(AssetBundleLoader).ToString());
        GameObject.DontDestroyOnLoad(go);
        loader = go.AddComponent<AssetBundleLoader>();
        loader.Initialize(assetBundleURLs);

        // Initialize finishes only after LoadManifest has ended.
        yield return CoroutineProxy.Start(LoadManifest());
    }

    static bool mIsInitialized = false;
    public static bool isInitialized { get { return mIsInitialized; } }

    /// <summary>
    /// Destroying the loader's GameObject runs its OnDestroy, which unloads every loaded bundle and
    /// clears its maps.
    /// </summary>
    public static void Reset()
    {
        mIsInitialized = false;
        islandAssets.Clear();
        assetBundleURLs = new Dictionary<string, string>();
        AssetBundleLoader.manifest = null;
        Island.ResetCache();
        if (loader != null)
        {
            GameObject.Destroy(loader.gameObject);
        }
    }

    public static void SetMaxLoadFromFileCount(int value)
    {
        if (!mIsInitialized)
        {
            Debug.LogError("AssetBundle Manager is not initialize.");       
        }
        loader.SetMaxLoadFromFileCount(value);
    }

    public static bool IsCached(string assetBundleName)
    {
        return loader.IsCached(assetBundleName);
    }

    /// <summary>
    /// Relative load cost by name prefix; "ui_island_" names do not match "island_" because
    /// StartsWith checks from the start, and unknown prefixes weigh 0.
    /// </summary>
    public static float GetWeight(string assetBundleName)
    {
        float weight = 0;
        if (assetBundleName.StartsWith("island_"))
        {
            weight = 6.0f;
        }else if (assetBundleName.StartsWith("ui_island_"))
        {
            weight = 2.0f;
        }else if (assetBundleName.StartsWith("wheel_"))
        {
            weight = 2.0f;
        }else if (assetBundleName.StartsWith("map_"))
        {
            weight = 1.0f;
        }

        if(!IsCached(assetBundleName))
        {
            // e.g. an uncached "island_2" weighs 6 × 3 = 18 if not packed, 6 × 1.5 = 9 if packed,
            // and 6 once cached.
            weight *= (Island.IsPackedAssetBundle(assetBundleName) ? 1.5f : 3.0f);
        }
        return weight;
    }

    private static string GetAssetBundleNameByFileName(string fileName)
    {
        // Cuts at the last hyphen, e.g. "map_4-9f3c" becomes "map_4"; a name without a hyphen is
        // kept whole.
        int index = fileName.LastIndexOf("-");
        return index >= 0 ? fileName.Substring(0, index) : fileName;
    }

    /// <summary>
    /// Packed bundles resolve to a streaming-assets path built from the bundle name; others to the
    /// remote file name, suffix included. Keys are bundle names, so a later call for the same name
    /// overwrites the URL.
    /// </summary>
    private static void AddAssetBundleURL(string assetBundleName, string fileName, bool isManifest = false)
    {
        bool isPacked = false;
        if (!isManifest)
        {
            isPacked = Island.IsPackedAssetBundle(assetBundleName);
        }

        string url;
        if (isPacked)
        {
            url = Path.Combine(streamingAssetsPath, assetBundlesPath);
            url = Path.Combine(url, platformFolder);
            url = Path.Combine(url, assetBundleName);
        }
        else
        {
            url = assetBaseURL + assetBundlesPath + "/" + platformFolder + "/" + fileName;
        }

        assetBundleURLs[assetBundleName] = url;
    }

    static IEnumerator LoadManifest()
    {   
        // The manifest bundle is requested by the platform folder name with isManifest true, so no
        // dependencies are loaded and the cache is bypassed.
        AssetBundleOperation operation = loader.LoadAssetBundle(platformFolder, true);

        float startTime = Time.time;

        // Polled once per frame until done or until Config.LoadManifestTimeout seconds have
        // passed.
        while (!operation.isDone)
        {
            if (Time.time - startTime >= Config.LoadManifestTimeout)
            {
                Debug.LogError("Load Manifest timeout.");
                yield break;
            }
            yield return 0;
        }
        
        AssetBundle assetBundle = operation.assetBundle;
        // Load manifest.
        if (assetBundle != null)
        {
            // "AssetBundleManifest" is the asset name Unity gives the manifest inside the platform
            // manifest bundle.
            AssetBundleRequest request = assetBundle.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
            yield return request;

            AssetBundleManifest manifest = request.asset as AssetBundleManifest;
            if (manifest != null)
            {
                AssetBundleLoader.manifest = manifest;
                mIsInitialized = true;
                yield break;
            }
        }
        // Error.
        Debug.LogError("Load manifest asset failed.");
    }

    //------------------------------------------------------------------------
    // INTERFACE
    public static AssetBundleOperation LoadAssetBundle(string assetBundleName)
    {
        // Like the other wrappers, this uses loader directly, so it needs Initialize to have got
        // as far as creating it.
        return loader.LoadAssetBundle(assetBundleName, false);
    }

    public static AssetBundle GetLoadedAssetBundle(string assetBundleName)
    {
        return loader.GetLoadedAssetBundle(assetBundleName);
    }

    public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects = true)
    {
        loader.UnloadAssetBundle(assetBundleName, unloadAllLoadedObjects);
    }

    public static string GetPlatformFolder()
    {
        return Utils.GetPlatform(Application.platform);
    }
}
