// Stand-in for the Unity engine (not Unity): application, time, input, logging, PlayerPrefs and
// Resources, as a Linux player (never the editor) whose folders the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Engine statics kept as plain fields the host sets, with a fixed Linux player, a fixed frame
	/// step and PlayerPrefs kept in a JSON file.
	/// </summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 26 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum KeyCode { None = 0, Space = 32, Escape = 27 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		/// <summary>Raised for messages logged on the main thread, the one that set the engine up.</summary>
		public static event LogCallback logMessageReceived;
		internal static int mainThread;
		/// <summary>
		/// A settable field that starts at the system temp folder, where Unity gives a read-only
		/// folder for each app.
		/// </summary>
		public static string persistentDataPath = Path.GetTempPath();
		public static string dataPath = AppContext.BaseDirectory;
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version = "1.0.0";
		public static string bundleIdentifier = "com.island.game";
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static bool quitting;
		public static bool hasQuit { get { return quitting; } }
		/// <summary>
		/// Only sets hasQuit and logs; Unity shuts the player down.
		/// </summary>
		public static void Quit() { quitting = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Logs the address instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		internal static void Logged(string message, string trace, LogType type) { if (Environment.CurrentManagedThreadId == mainThread) logMessageReceived?.Invoke(message, trace, type); }
	}

	public static class Time
	{
		internal static float step = 1f / 30;
		static float scaled, unscaled;
		static int frames;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float timeScale = 1;
		public static float time { get { return scaled; } }
		public static float unscaledTime { get { return unscaled; } }
		/// <summary>
		/// A fixed step (1/30 s by default) times timeScale, not the measured frame time Unity
		/// gives.
		/// </summary>
		public static float deltaTime { get { return step * timeScale; } }
		public static float unscaledDeltaTime { get { return step; } }
		public static int frameCount { get { return frames; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime { get; internal set; }
		internal static void Advance() { frames++; scaled += deltaTime; unscaled += step; }
		internal static void Reset() { scaled = unscaled = fixedTime = 0; frames = 0; timeScale = 1; }
	}

	public struct Resolution { public int width, height, refreshRate; }

	public static class Screen
	{
		/// <summary>
		/// Plain fields the host may set, where Unity's are read-only and follow the real display.
		/// </summary>
		public static int width = 720, height = 1280;
		public static float dpi = 320;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static bool fullScreen = true;
		public static int sleepTimeout;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	/// <summary>Input as the host sets it (no device here): the mouse, touches and keys of this frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		internal static readonly bool[] buttons = new bool[3], down = new bool[3], up = new bool[3];
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Touch[] touches = new Touch[0];
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool multiTouchEnabled = true;
		internal static void Reset() { Array.Clear(buttons, 0, 3); EndFrame(); mousePosition = Vector3.zero; touches = new Touch[0]; }
		internal static void EndFrame() { Array.Clear(down, 0, 3); Array.Clear(up, 0, 3); keysDown.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine("[" + type + "] " + text);
			Application.Logged(text, type == LogType.Exception ? ((Exception)message).StackTrace ?? "" : "", type);
		}
	}

	/// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> prefs;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> all
		{
			get
			{
				if (prefs == null)
				{
					prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				}
				return prefs;
			}
		}
		internal static void Reload() { prefs = null; }
		/// <summary>
		/// Each Set rewrites the whole file at once; Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Set(string key, object value) { all[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return all.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return all.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { if (all.Remove(key)) Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(all));
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				// A random id kept in PlayerPrefs, so DeleteAll gives a new one; Unity derives it
				// from the device.
				if (!PlayerPrefs.HasKey("SystemInfo.deviceUniqueIdentifier")) PlayerPrefs.SetString("SystemInfo.deviceUniqueIdentifier", Guid.NewGuid().ToString("N"));
				return PlayerPrefs.GetString("SystemInfo.deviceUniqueIdentifier");
			}
		}
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Linux PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only built-in layers are named here, so a layer a project defines gives -1, as an
		/// unknown name does.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public static class Resources
	{
		/// <summary>Text files under the Resources folder are TextAssets; a prefab the host has
		/// registered is a GameObject; other art is a blank placeholder; anything else is null.</summary>
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) return EngineHost.LoadPrefab(path);
			if (type == typeof(TextAsset)) return LoadText(path);
			if (type == typeof(Object)) return (Object)LoadText(path) ?? EngineHost.LoadPrefab(path);
			// Art of these types comes back as a placeholder even when no such file exists, where
			// Unity returns null.
			if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				Object art = (Object)Activator.CreateInstance(type, true);
				art.name = Path.GetFileName(path);
				Cloner.AsLoaded(art);
				return art;
			}
			return null;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The request is finished before it is returned, where Unity completes the load on a
			// later frame.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Complete();
			return request;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
		public static void UnloadAsset(Object assetToUnload) { }

		static TextAsset LoadText(string path)
		{
			string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}
	}

	public static class Caching
	{
		public static long maximumAvailableDiskSpace = long.MaxValue;
		public static bool IsVersionCached(string url, int version) { return AssetBundle.cache.ContainsKey(url + "#" + version); }
	}
}
