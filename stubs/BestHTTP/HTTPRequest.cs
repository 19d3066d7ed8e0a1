// Stands in for BestHTTP's HTTPManager, HTTPRequest and HTTPResponse: a GET over HttpClient, answered on the player loop.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate (HTTPRequest originalRequest, HTTPResponse response);

	public static class HTTPManager
	{
		/// <summary>
		/// Kept for callers; this stand-in keeps no response cache.
		/// </summary>
		public static bool IsCachingDisabled = true;

		internal static readonly HttpClient Client = new HttpClient();

		public static HTTPRequest SendRequest (string url, OnRequestFinishedDelegate callback)
		{
			HTTPRequest request = new HTTPRequest(new Uri(url), callback);
			request.Send();
			return request;
		}
	}

	public class HTTPRequest
	{
		public Uri Uri { get; private set; }
		OnRequestFinishedDelegate callback;

		internal HTTPRequest (Uri uri, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			this.callback = callback;
		}

		/// <summary>
		/// A failed request answers with a null response, as the callers expect.
		/// </summary>
		public void Send ()
		{
			PlayerLoopQueue.Ensure();
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				try
				{
					using (HttpResponseMessage message = await HTTPManager.Client.GetAsync(Uri))
					{
						response = new HTTPResponse(await message.Content.ReadAsByteArrayAsync(), message.IsSuccessStatusCode);
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("HTTPRequest " + Uri + ": " + e.Message);
				}
				PlayerLoopQueue.Post(() => { if (callback != null) callback(this, response); });
			});
		}
	}

	public class HTTPResponse
	{
		byte[] data;

		internal HTTPResponse (byte[] data, bool isSuccess)
		{
			this.data = data;
			IsSuccess = isSuccess;
		}

		/// <summary>The server answered with a 2xx status.</summary>
		public bool IsSuccess { get; private set; }

		public Texture2D DataAsTexture2D
		{
			get
			{
				Texture2D texture = new Texture2D(0, 0);
				texture.LoadImage(data);
				return texture;
			}
		}
	}
}
