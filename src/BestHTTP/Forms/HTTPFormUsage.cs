/*
 * Lists the ways form fields can be encoded for requests.
 */
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage
	{
		Automatic,
		UrlEncoded,
		Multipart,
		Unity
	}
}
