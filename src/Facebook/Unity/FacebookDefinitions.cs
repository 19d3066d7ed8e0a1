/*
 * Declares the delegates, enums and result interfaces used by Facebook calls. Every result
 * interface extends IResult, which carries the error text, the parsed dictionary, the raw text and
 * a cancel flag, and adds the fields for its own call, such as an access token, a post id or a
 * request id with recipients.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// The IResult constraint means every callback can read Error and Cancelled, whatever its
	/// result type.
	/// </summary>
	public delegate void FacebookDelegate<T> (T result) where T : IResult;

	public delegate void HideUnityDelegate (bool isUnityShown);

	public delegate void InitDelegate ();

	public enum FacebookUnityPlatform
	{
		Unknown,
		Android,
		IOS,
		WebGL,
		WebPlayer
	}

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public enum OGActionType
	{
		SEND,
		ASKFOR,
		TURN
	}

	public enum ShareDialogMode
	{
		AUTOMATIC,
		NATIVE,
		WEB,
		FEED
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	/// <summary>
	/// Internal results also carry a callback id, which is kept off the public IResult surface.
	/// </summary>
	internal interface IInternalResult : IResult
	{
		string CallbackId { get; }
	}

	public interface IAccessTokenRefreshResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
		string TargetUrl { get; }
		string Ref { get; }
		IDictionary<string, object> Extras { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	/// <summary>
	/// Graph results can hold a list of objects and a Texture2D, alongside the dictionary from
	/// IResult.
	/// </summary>
	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
		Texture2D Texture { get; }
	}

	public interface IGroupCreateResult : IResult
	{
		string GroupId { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}
}
