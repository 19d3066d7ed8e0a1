/*
 * Extends the callback handler with three completion handlers, each receiving a string message.
 */
namespace Facebook.Unity.Mobile
{
	internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
	{
		void OnAppInviteComplete (string message);
		void OnFetchDeferredAppLinkComplete (string message);
		void OnRefreshCurrentAccessTokenComplete (string message);
	}
}
