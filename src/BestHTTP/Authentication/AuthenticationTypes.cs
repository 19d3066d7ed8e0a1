/*
 * Lists the authentication schemes a request can use.
 */
namespace BestHTTP.Authentication
{
	public enum AuthenticationTypes
	{
		Unknown,
		Basic,
		Digest
	}
}
