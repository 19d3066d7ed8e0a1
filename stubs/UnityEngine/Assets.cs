// Stand-in for the Unity engine (not Unity): assets. Text is real; art (sprites, textures, fonts,
// sounds, materials, models) is a blank placeholder; asset bundles hold placeholders, and a
// manifest bundle's text lists each bundle with its dependencies ("name=dep1,dep2").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Asset types that keep what scripts set, with real text but art that holds no decoded data.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 64;
		public virtual int height { get; set; } = 64;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		internal Texture2D() : this(64, 64) { }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { pixels = Array.ConvertAll(colors, c => (Color)c); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public void Apply() { }
		/// <summary>
		/// Reports success for any non-empty data without decoding it or changing the size; Unity
		/// decodes PNG or JPG data, resizes the texture, and returns false for data it can't read.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		/// <summary>
		/// Always empty, where Unity returns encoded PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; } = new Texture2D();
		public Rect rect { get; internal set; } = new Rect(0, 0, 64, 64);
		public Vector2 pivot { get; internal set; }
		public Vector4 border { get; internal set; }
		public Rect textureRect { get { return rect; } }
		public Vector2[] uv { get { return new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) }; } }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100, rect.height / 100)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material = new Material { mainTexture = new Texture2D(256, 256) };
		public int fontSize = 14;
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
		// No glyphs here: every character advances half the font size.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { info = new CharacterInfo { index = ch, advance = Mathf.RoundToInt((size > 0 ? size : fontSize) * 0.5f) }; return true; }
	}

	public struct CharacterInfo
	{
		public int index, advance;
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts one second here.
		/// </summary>
		public float length { get { return 1; } }
		public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
		public AudioClipLoadType loadType;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null here; Unity returns null for a shader name it doesn't know.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Shader shader = new Shader();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (var v in source.values) values[v.Key] = v.Value; }
		public int renderQueue = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return values.TryGetValue("_MainTex_Scale", out object v) ? (Vector2)v : Vector2.one; } set { values["_MainTex_Scale"] = value; } }
		public Vector2 mainTextureOffset { get { return GetValue<Vector2>("_MainTex_ST"); } set { values["_MainTex_ST"] = value; } }
		T GetValue<T>(string name) { return values.TryGetValue(name, out object v) ? (T)v : default(T); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return values.TryGetValue(name, out object v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return GetValue<float>(name); }
		public void SetInt(string name, int value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return GetValue<Texture>(name); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		/// <summary>
		/// True for any name; Unity checks the shader.
		/// </summary>
		public bool HasProperty(string name) { return true; }
	}

	public class Mesh : Object { }

	public class AssetBundle : Object
	{
		internal static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal string text;
		HashSet<string> names;

		// The assets a bundle holds are the names its data lists, a line each; each is a blank
		// placeholder (a registered prefab for a GameObject); any other name is not there: null.
		public Object LoadAsset(string name, Type type)
		{
			string key = type.Name + "/" + name;
			if (assets.TryGetValue(key, out Object asset)) return asset;
			if (type == typeof(AssetBundleManifest)) asset = new AssetBundleManifest(text);
			else if (!(names = names ?? new HashSet<string>((text ?? "").Split('\n').Select(l => l.Trim()))).Contains(name)) return null;
			else if (type == typeof(GameObject) || type == typeof(Object)) asset = EngineHost.LoadPrefab(name) ?? GameObject.AsAsset(() => new GameObject(name));
			else asset = Resources.Load(name, type);
			if (asset != null) asset.name = name;
			return assets[key] = asset;
		}
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
			request.Complete();
			return request;
		}
		/// <summary>
		/// Loaded assets stay as they are whatever the argument; only the bundle is marked
		/// destroyed.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, string[]> bundles = new Dictionary<string, string[]>();
		internal AssetBundleManifest(string text)
		{
			foreach (string line in (text ?? "").Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq <= 0) continue;
				bundles[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
			}
		}
		public string[] GetAllAssetBundles() { return bundles.Keys.ToArray(); }
		public string[] GetAllDependencies(string assetBundleName)
		{
			var all = new List<string>();
			var todo = new Queue<string>(bundles.TryGetValue(assetBundleName, out string[] d) ? d : new string[0]);
			while (todo.Count > 0)
			{
				string next = todo.Dequeue();
				if (all.Contains(next)) continue;
				all.Add(next);
				if (bundles.TryGetValue(next, out string[] more)) foreach (string m in more) todo.Enqueue(m);
			}
			return all.ToArray();
		}
		public string[] GetDirectDependencies(string assetBundleName) { return bundles.TryGetValue(assetBundleName, out string[] d) ? d : new string[0]; }
	}

	public class LightmapData
	{
		public Texture2D lightmapColor, lightmapDir;
		public Texture2D lightmapFar { get { return lightmapColor; } set { lightmapColor = value; } }
		public Texture2D lightmapNear { get { return lightmapDir; } set { lightmapDir = value; } }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}
}
