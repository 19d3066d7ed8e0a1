using System;

#if UNITY_ANDROID && !UNITY_EDITOR
using System.Collections.Generic;
using UnityEngine;

public class AndroidNativeMedia {
	public static bool isInitialized = false;
	private static List<AndroidJavaObject> players = new List<AndroidJavaObject>();
	private static Dictionary<int, int> durations = new Dictionary<int, int>();
	
	#region Player

	private class PreparedListener : AndroidJavaProxy {
		public string name;

		public bool isPrepared = false;
		public bool isCompleted = false;
		public PreparedListener() : base("android.media.MediaPlayer$OnPreparedListener") {
			CoroutineProxy.StartWithoutStop(OnTimeout());
		}

		private static float timeout = 6;		//秒
		private float startTime;
		private System.Collections.IEnumerator OnTimeout() {
			startTime = Time.time;

			while(!isPrepared) {
				if(!isCompleted && (Time.time - startTime) >= timeout) {
					isCompleted = true;
					Debug.LogError("AndroidNativeMedia: " + name + " prepare timeout.");
				}

				yield return 0;
			}

			if(DEBUG) {
				Debug.Log("AndroidNativeMedia: " + name + " prepare completed. time:" + (Time.time - startTime));
			}
		}

		void onPrepared(AndroidJavaObject player) {
			isPrepared = true;
			isCompleted = true;
		}
	}
	
	#endregion



	#region SE Player

	const int LOAD_PRIORITY = 1;

	const int SOURCE_QUALITY = 0;

	private static AndroidJavaObject assets;
	private static AndroidJavaObject assetFileDescriptor;
	private static bool hasOBB;

	#endregion



	#region 静态方法

	private static bool DEBUG = false;

	public static System.Collections.IEnumerator Initialize(string[] audios) {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		if(Application.streamingAssetsPath.Substring(Application.streamingAssetsPath.Length - ".obb!/assets".Length) == ".obb!/assets") {
			hasOBB = true;
			AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");
			string packageName = context.Call<string>("getPackageName");
			AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
			int versionCode = packageInfo.Get<int>("versionCode");

			AndroidJavaClass expansionFileClass = new AndroidJavaClass("com.android.vending.expansion.zipfile.APKExpansionSupport");
			try {
				assets = expansionFileClass.CallStatic<AndroidJavaObject>("getAPKExpansionZipFile", context, versionCode, 0);
			} catch(Exception e) {
				Debug.Log(e.ToString());
			}
		} else {
			hasOBB = false;
			assets = context.Call<AndroidJavaObject>("getAssets");
		}

		yield return 0;

		for(int i = 0; i < audios.Length; i++) {
			string audioFile = "Audio/" + audios[i];

			//Option 1: Prepare a player and wait that it completes to prepare it before to use it
			try {
				if(hasOBB)
					assetFileDescriptor = assets.Call<AndroidJavaObject>("getAssetFileDescriptor", "assets/" + audioFile);
				else
					assetFileDescriptor = assets.Call<AndroidJavaObject>("openFd", audioFile);
			} catch(Exception e) {
				Debug.LogError(e.ToString());
				players.Add(null);
				continue;
			}

			AndroidJavaObject player = new AndroidJavaObject("android.media.MediaPlayer");
			AndroidJavaObject fileDescriptor = assetFileDescriptor.Call<AndroidJavaObject>("getFileDescriptor");
			try {
				long startOffset = assetFileDescriptor.Call<long>("getStartOffset");
				long length = assetFileDescriptor.Call<long>("getLength");

				player.Call("setWakeMode", context, 10);
				player.Call("setDataSource", fileDescriptor, startOffset, length);
				player.Call("prepare");
			} catch(Exception e) {
				Debug.LogError(e.ToString());
				players.Add(null);
				continue;
			}

			players.Add(player);

			yield return 0;
		}

		isInitialized = true;
	}

	public static void pause(int id) {
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: pause(" + id + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];
			try {
				if(player.Call<bool>("isPlaying")) {
					player.Call("pause");
				}
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}		//END: Try-Catch
		}
	}

	public static void resume(int id) {
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: resume(" + id + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];
			try {
				if(!player.Call<bool>("isPlaying")) {
					player.Call("start");
				}
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}		//END: Try-Catch
		}
	}

	public static void play(int id, float leftVolume = 1, float rightVolume = -1, bool loop = false) {
		if(rightVolume == -1) {
			rightVolume = leftVolume;
		}
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: play(" + id + ", " + leftVolume + ", " + rightVolume + ", " + loop + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];
			try {
				player.Call("setLooping", loop);
				player.Call("setVolume", leftVolume, rightVolume);
				player.Call("seekTo", 0);
				if(!player.Call<bool>("isPlaying")) {
					player.Call("start");
				}
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}		//END: Try-Catch
		}
	}

	public static void setVolume(int id, float leftVolume, float rightVolume = -1) {
		if(rightVolume == -1) {
			rightVolume = leftVolume;
		}
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: setVolume(" + id + ", " + leftVolume + ", " + rightVolume + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];
			try {
				player.Call("setVolume", leftVolume, rightVolume);
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}		//END: Try-Catch
		}
	}

	public static void stop(int id) {
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: stop(" + id + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];
			try {
				if(player.Call<bool>("isPlaying")) {
					player.Call("pause");
					player.Call("seekTo", 0);
				}
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}		//END: Try-Catch
		}
	}
	
	public static float getDuration(int id) {
		if(DEBUG) {
			Debug.Log("AndroidNativeMedia: getDuration(" + id + ")");
		}
		if(id >= 0 && id < players.Count) {
			AndroidJavaObject player = players[id];

			int milliseconds;
			if(!durations.TryGetValue(id, out milliseconds)) {
				try {
					milliseconds = player.Call<int>("getDuration");
				} catch(Exception e) {
					Debug.LogError(e.ToString());
					return 0;
				}		//END: Try-Catch
			}
			return milliseconds < 0 ? 0 : milliseconds / 1000f;
		}
		return 0;
	}

	#endregion
}
#endif
