/// <summary>
/// The game's settings. Times are in seconds.
/// </summary>
public static class Config
{
	/// <summary>
	/// The game server, from the setting CgiBaseUrl in client.cfg under Env.dataPath; read on each use.
	/// </summary>
	public static string CgiBaseUrl {
		get {
			return new ClientStorage().Get("CgiBaseUrl") ?? "http://127.0.0.1:8765/";
		}
	}

	// HTTP.Submit gives up on a request after this long.
	public static float DefaultTimeout = 10f;

	// A resume after this long a pause refreshes the game; after ReloginTime it logs out.
	public static float UpdateTime = 60f;
	public static float ReloginTime = 1800f;

	public static int TargetFrameRate = 30;

	// Crash reports are set up only when this is not empty.
	public static string BuglyAppId = string.Empty;

	public static bool friendEnabled = true;
	public static bool shareEnabled = true;

	public static float MainUITweenDuration = 0.3f;

	// Friends served per day; a multiple of the 100 friends of a page.
	public static int InvitableFriendMaxCount = 300;

	// Island bundles kept loaded; 0 keeps none.
	public static int MaxIslandCacheCount = 3;
	public static bool OnlyCahcePackedIsland = false;
	public static bool CacheUncompressedPackedIsland = false;

	// Bundles shipped inside the app; AssetBundleManager drops those its config updates.
	public static string[] PackedAssetBundles = new string[0];

	public static string AssetBundlePath = "AssetBundles";
	public static long MaximumAvailableDiskSpace = 1024L * 1024 * 1024;
	public static float LoadManifestTimeout = 30f;
	public static float LoadBundleConfigTimeout = 10f;
	public static float FacebookLoginTimeout = 30f;

	public static int UnlockPetIslandId = 3;

	// Signs the Facebook user fields sent on login; the server checks it with the same key.
	public static string UserDataKey = "UserDataKey";

	// Store public key for Android payment init.
	public static string Base64EncodedPublicKey = string.Empty;

	public static string iOSAppId = string.Empty;
	public static string iOSVersion = "1.0.0";
	public static string AndroidDebugVersion = "1.0.0";

	// Islands light their buildings from the light maps in their bundles.
	public static bool BackedGI = true;
}
