// Stands in for the Ixnelix platform SDK: an express account for one local player made on this machine; billing answers unpaid.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Ixnelix
{
	public enum IxnelixAccountType
	{
		FPAccountTypeExpress
	}

	public class IxnelixError
	{
		public string ErrorMsg { get; private set; }

		internal IxnelixError (string errorMsg)
		{
			ErrorMsg = errorMsg;
		}
	}

	public class IxnelixSession
	{
		public string Fpid { get; private set; }

		internal IxnelixSession (string fpid)
		{
			Fpid = fpid;
		}
	}

	/// <summary>
	/// A store product; the stand-in store lists none.
	/// </summary>
	public class IxnelixProduct
	{
		readonly string productId, formattedPrice, title;

		internal IxnelixProduct (string productId, string formattedPrice, string title)
		{
			this.productId = productId;
			this.formattedPrice = formattedPrice;
			this.title = title;
		}

		public string GetProductId () { return productId; }
		public string GetFormattedPrice () { return formattedPrice; }
		public string GetTitle () { return title; }
	}

	public class IxnelixSdk : MonoBehaviour
	{
		public interface IDelegate
		{
			void OnSdkInstallError (IxnelixError error);
			void OnSdkInstallSuccess (string config);
		}

		public static IxnelixSdk Instance { get; private set; }
		IDelegate sdkDelegate;
		bool installed;

		void Awake ()
		{
			Instance = this;
		}

		public bool IsSdkInstalled () { return installed; }

		public void SetDelegate (IDelegate sdkDelegate) { this.sdkDelegate = sdkDelegate; }

		/// <summary>
		/// A fresh install starts with no open session.
		/// </summary>
		public void Install ()
		{
			installed = true;
			IxnelixAccount.Instance.session = null;
			sdkDelegate.OnSdkInstallSuccess("{}");
		}

		/// <summary>
		/// Player statistics for the platform; logged, not sent.
		/// </summary>
		public void LogUserInfoUpdate (string language, string userId, string nickname, string level, string vipLevel, bool isPayer)
		{
			Debug.Log(string.Format("[Ixnelix] user info: {0} {1} {2} {3} {4} {5}", language, userId, nickname, level, vipLevel, isPayer));
		}
	}

	public class IxnelixAccount
	{
		public interface IDelegate
		{
			void OnOpenSession (bool isLoggedIn);
			void OnLoginError (IxnelixError error);
			void OnLoginSuccess (IxnelixSession session);
			void OnLogout ();
			void OnBindAccountError (IxnelixError error);
			void OnBindAccountSuccess (IxnelixSession session);
			void OnUnbindAccountError (IxnelixError error);
			void OnUnbindAccountSuccess (IxnelixSession session);
			void OnResetPasswordError (IxnelixError error);
			void OnResetPasswordSuccess (string fpid);
			void OnCloseUserCenter ();
		}

		/// <summary>
		/// Test switch: the player cancels the next login, which comes back as a login error.
		/// </summary>
		public static bool NextLoginCancelled;

		public static readonly IxnelixAccount Instance = new IxnelixAccount();
		IDelegate accountDelegate;
		internal IxnelixSession session;

		public void SetDelegate (IDelegate accountDelegate) { this.accountDelegate = accountDelegate; }

		public void OpenSession ()
		{
			accountDelegate.OnOpenSession(session != null);
		}

		public bool IsUserLoggedIn () { return session != null; }

		/// <summary>
		/// The express account's id is kept under persistentDataPath, so every run is the same player.
		/// </summary>
		public void Login (IxnelixAccountType type)
		{
			if (NextLoginCancelled)
			{
				NextLoginCancelled = false;
				accountDelegate.OnLoginError(new IxnelixError("Login cancelled by the user."));
				return;
			}
			string path = Path.Combine(Application.persistentDataPath, "ixnelix_user");
			string fpid = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
			if (fpid.Length == 0)
			{
				fpid = new System.Random().Next(10000000, 100000000).ToString();
				File.WriteAllText(path, fpid);
			}
			session = new IxnelixSession(fpid);
			accountDelegate.OnLoginSuccess(session);
		}
	}

	public class IxnelixPayment
	{
		public interface IDelegate
		{
			void OnInitializeError (IxnelixError error);
			void OnInitializeSuccess (List<IxnelixProduct> products);
			void OnPurchaseError (IxnelixError error);
			void OnPurchaseSuccess (string productId, string throughCargo);
		}

		/// <summary>
		/// Test switch: only a test sets it; the next purchase is then paid, once.
		/// </summary>
		public static bool NextPurchasePaid;

		public static readonly IxnelixPayment Instance = new IxnelixPayment();
		IDelegate paymentDelegate;

		public void SetDelegate (IDelegate paymentDelegate) { this.paymentDelegate = paymentDelegate; }

		/// <summary>
		/// Starts the store helper; the stand-in store has no products to list.
		/// </summary>
		public void StartHelper ()
		{
			if (paymentDelegate != null)
			{
				paymentDelegate.OnInitializeSuccess(new List<IxnelixProduct>());
			}
		}

		/// <summary>
		/// Billing is not available here: a purchase fails unless a test has set NextPurchasePaid.
		/// </summary>
		public void Buy (string productId, string throughCargo)
		{
			if (NextPurchasePaid)
			{
				NextPurchasePaid = false;
				paymentDelegate.OnPurchaseSuccess(productId, throughCargo);
				return;
			}
			paymentDelegate.OnPurchaseError(new IxnelixError("Billing is not available: " + productId + " was not paid."));
		}
	}

	/// <summary>
	/// The support screens; accepted, nothing is shown.
	/// </summary>
	public class IxnelixHelpshift
	{
		public static readonly IxnelixHelpshift Instance = new IxnelixHelpshift();

		public void ShowFAQs ()
		{
			Debug.Log("[Ixnelix] Helpshift FAQs requested.");
		}
	}
}
