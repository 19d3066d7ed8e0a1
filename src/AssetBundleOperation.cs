/// <summary>
/// Holds the state of loading one asset bundle: the name is fixed by the constructor, while the
/// loaded bundle, progress and error message can be set and read by whoever drives the load.
/// </summary>
public class AssetBundleOperation : AssetBundleBaseOperation {
	protected UnityEngine.AssetBundle mAssetBundle;  

	public AssetBundleOperation(string assetBundleName) {
		mAssetBundleName = assetBundleName;
	}

	public UnityEngine.AssetBundle assetBundle {
		get {
			return mAssetBundle;
		}
		set {
			mAssetBundle = value;
		}
	}

	public string assetBundleName {
		get {
			return mAssetBundleName;
		}
	}

	public override bool isDone {
		get {
			// Done only when progress is exactly 1f, so a value such as 0.999f still reads as not
			// done.
			return mProgress == 1f;
		}
	}

	public string error {
		get {
			return mError;
		}
		set {
			mError = value;
		}
	}

	public float progress {
		get {
			return mProgress;
		}
		set {
			mProgress = value;
		}
	}

	protected string mAssetBundleName; // 目标资源包名
	protected float mProgress;         // 当前资源包加载进度
	protected string mError;           // 错误信息
}
