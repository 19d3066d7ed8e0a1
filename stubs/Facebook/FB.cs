// Stands in for the Facebook SDK (FB, AccessToken, the results): sign-in for one local player made on this machine; nothing is sent.
// As the SDK, it answers logins, shares, app requests and Graph requests on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using LitJson;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Completion messages of the native side; this stand-in answers in process and calls none.
	/// </summary>
	public interface IFacebookCallbackHandler
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken (string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	public static class FB
	{
		/// <summary>
		/// Test switch: the next login is cancelled by the player.
		/// </summary>
		public static bool NextLoginCancelled;

		static readonly System.Random random = new System.Random();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init (InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// An app-start event for the service's statistics; nothing is sent.
		/// </summary>
		public static void ActivateApp ()
		{
		}

		/// <summary>
		/// The player's id is kept under persistentDataPath, so every run signs in the same player; each
		/// login gets a new token.
		/// </summary>
		public static void LogInWithReadPermissions (IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (NextLoginCancelled)
			{
				NextLoginCancelled = false;
				answer["cancelled"] = true;
				Later(() => callback(new Result(answer, null, true)));
				return;
			}
			string path = Path.Combine(Application.persistentDataPath, "facebook_user");
			string id = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
			if (id.Length == 0)
			{
				id = random.Next(100000, 1000000).ToString() + random.Next(100000000, 1000000000).ToString();
				File.WriteAllText(path, id);
			}
			answer["user_id"] = id;
			answer["access_token"] = Guid.NewGuid().ToString("N");
			answer["permissions"] = string.Join(",", permissions);
			Later(() =>
			{
				AccessToken.CurrentAccessToken = new AccessToken((string)answer["access_token"], id);
				callback(new Result(answer, null, false));
			});
		}

		public static void LogOut ()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Answers the player's own profile, and for anything asked about friends the player's friends:
		/// the file facebook_friends beside facebook_user, one friend a line, id then name.
		/// </summary>
		public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			string error = null;
			if (!IsLoggedIn)
			{
				error = "An active access token must be used to query information about the current user.";
			}
			else if (query.Contains("friends"))
			{
				string path = Path.Combine(Application.persistentDataPath, "facebook_friends");
				List<object> friends = new List<object>();
				foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
				{
					string[] f = line.Trim().Split(new[] { ' ', '\t' }, 2);
					if (f[0].Length > 0)
					{
						friends.Add(new Dictionary<string, object> { { "id", f[0] }, { "name", f.Length > 1 ? f[1].Trim() : string.Empty } });
					}
				}
				answer["data"] = friends;
			}
			else if (query == "/me" || query.StartsWith("/me?"))
			{
				answer["id"] = AccessToken.CurrentAccessToken.UserId;
				answer["name"] = Environment.UserName;
				answer["first_name"] = Environment.UserName;
				answer["gender"] = string.Empty;
			}
			else
			{
				error = "Unknown path: " + query;
			}
			Later(() => callback(new Result(answer, error, false)));
		}

		public static void FeedShare (string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (IsLoggedIn)
			{
				answer["post_id"] = AccessToken.CurrentAccessToken.UserId + "_" + random.Next(100000000, 1000000000);
			}
			string error = IsLoggedIn ? null : "Not logged in.";
			Later(() => callback(new Result(answer, error, false)));
		}

		public static void AppRequest (string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (IsLoggedIn)
			{
				answer["request"] = random.Next(100000000, 1000000000).ToString() + random.Next(100000, 1000000);
				answer["to"] = new List<string>(to);
			}
			string error = IsLoggedIn ? null : "Not logged in.";
			Later(() => callback(new Result(answer, error, false)));
		}

		/// <summary>
		/// The answer runs on a later frame, after the call has returned.
		/// </summary>
		static void Later (Action answer)
		{
			PlayerLoopQueue.Ensure();
			PlayerLoopQueue.Post(answer);
		}
	}

	/// <summary>
	/// One result type for every call; RawResult is the dictionary written as JSON, an error in it as
	/// the service writes one ({"error":{"message":...}}).
	/// </summary>
	internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
	{
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }

		public Result (Dictionary<string, object> answer, string error, bool cancelled)
		{
			if (error != null)
			{
				answer["error"] = new Dictionary<string, object> { { "message", error } };
			}
			ResultDictionary = answer;
			Error = error;
			Cancelled = cancelled;
			RawResult = JsonMapper.ToJson(answer);
		}

		public AccessToken AccessToken
		{
			get { return Cancelled ? null : AccessToken.CurrentAccessToken; }
		}

		public IList<object> ResultList
		{
			get { return ResultDictionary.ContainsKey("data") ? (IList<object>)ResultDictionary["data"] : null; }
		}

		public Texture2D Texture
		{
			get { return null; }
		}

		public string PostId
		{
			get { return ResultDictionary.ContainsKey("post_id") ? (string)ResultDictionary["post_id"] : null; }
		}

		public string RequestID
		{
			get { return ResultDictionary.ContainsKey("request") ? (string)ResultDictionary["request"] : null; }
		}

		public IEnumerable<string> To
		{
			get { return ResultDictionary.ContainsKey("to") ? (IEnumerable<string>)ResultDictionary["to"] : null; }
		}
	}
}
