// Stand-in for the Unity engine (not Unity): WWW and WWWForm, real HTTP over HttpClient. A form is
// posted url-encoded as Unity posts it; without one the request is a GET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] body;
		string failure;
		Dictionary<string, string> received = new Dictionary<string, string>();
		AssetBundle bundle;
		public string url { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			frame = Time.frameCount;
			task = Fetch(postData, headers);
			EngineHost.Track(task);
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) throw new IOException("<url> malformed");
				if (uri.IsFile)
				{
					body = await File.ReadAllBytesAsync(uri.LocalPath);
					return;
				}
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					string type = headers != null && headers.TryGetValue("Content-Type", out string t) ? t : "application/x-www-form-urlencoded";
					request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					foreach (var h in response.Headers.Concat(response.Content.Headers)) received[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
				body = new byte[0];
			}
		}

		public override bool keepWaiting { get { return !isDone; } }
		// As in Unity, an answer is seen from the frame after the request at the earliest.
		public bool isDone { get { return task.IsCompleted && Time.frameCount > frame; } }
		readonly int frame;
		/// <summary>
		/// Unity's progress rises as data arrives. This stub reports only 0 before isDone and 1
		/// after.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : ""; } }
		public Dictionary<string, string> responseHeaders { get { return received; } }
		/// <summary>
		/// Unity decodes the downloaded image into the texture. This stub ignores the body and
		/// returns a new, empty Texture2D on every read.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(); } }
		public AudioClip audioClip { get { return new AudioClip { name = Path.GetFileNameWithoutExtension(url) }; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && failure == null && body.Length > 0) bundle = new AssetBundle { name = url, text = Encoding.UTF8.GetString(body) };
				return bundle;
			}
		}
		/// <summary>
		/// Unity's Dispose aborts a request still in progress. Here it does nothing, and the fetch
		/// runs to its end.
		/// </summary>
		public void Dispose() { }

		/// <summary>Keeps what it downloaded for this url and version; later loads come from there.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string key = url + "#" + version;
			var www = AssetBundle.cache.TryGetValue(key, out byte[] data) ? new WWW(data, url) : new WWW(url);
			if (data == null) www.task.ContinueWith(t => { if (www.failure == null) lock (AssetBundle.cache) AssetBundle.cache[key] = www.body; });
			return www;
		}

		WWW(byte[] cached, string url)
		{
			this.url = url;
			frame = Time.frameCount;
			body = cached;
			task = Task.CompletedTask;
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
	}
}
