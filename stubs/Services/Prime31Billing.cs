// Stand-in for the Prime31 in-app billing plug-in (IAP, GoogleIAB, GoogleIABManager).
// Billing answers unpaid: product data for the ids asked about, no purchase succeeds and nothing
// is owned, unless a test sets the public static hooks of IAP. Answers are given at once; each
// purchase answer is logged (Debug.Log), as the store's dialog would show it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId;
		public string price;
		public string currencyCode;
	}

	public class GooglePurchase
	{
		public string productId;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;

		internal static void RaiseSupported()
		{
			if (billingSupportedEvent != null)
			{
				billingSupportedEvent();
			}
		}

		internal static void RaiseNotSupported(string error)
		{
			if (billingNotSupportedEvent != null)
			{
				billingNotSupportedEvent(error);
			}
		}
	}

	public static class GoogleIAB
	{
		/// <summary>Marks a bought consumable as used: it is no longer owned.</summary>
		public static void consumeProduct(string productId)
		{
			IAP.Owned.Remove(productId);
		}
	}

	public static class IAP
	{
		/// <summary>Test hook: false makes billing never answer (no event, no callback).</summary>
		public static bool Answering = true;
		/// <summary>Test hook: false makes init report billing as not supported.</summary>
		public static bool BillingSupported = true;
		/// <summary>Test hook: true makes purchases succeed (paid). Never set by the game.</summary>
		public static bool PurchasesSucceed = false;
		/// <summary>Test hook: ids of the products the player owns.</summary>
		public static HashSet<string> Owned = new HashSet<string>();
		/// <summary>Test hook: store price per product id; ids not listed cost DefaultPrice.</summary>
		public static Dictionary<string, string> Prices = new Dictionary<string, string>();
		public static string DefaultPrice = "$0.99";
		/// <summary>Ids of every purchase asked for, in order.</summary>
		public static List<string> PurchaseRequests = new List<string>();

		public static List<GooglePurchase> androidPurchasedItems
		{
			get
			{
				List<GooglePurchase> items = new List<GooglePurchase>();
				foreach (string id in Owned)
				{
					items.Add(new GooglePurchase { productId = id });
				}
				return items;
			}
		}

		public static void init(string androidPublicKey)
		{
			if (!Answering)
			{
				return;
			}
			if (BillingSupported)
			{
				GoogleIABManager.RaiseSupported();
			}
			else
			{
				GoogleIABManager.RaiseNotSupported("billing not supported");
			}
		}

		public static void requestProductData(string[] iosProductIds, string[] androidProductIds, Action<List<IAPProduct>> completion)
		{
			if (!Answering)
			{
				return;
			}
			List<IAPProduct> products = new List<IAPProduct>();
			foreach (string id in androidProductIds)
			{
				string price;
				if (!Prices.TryGetValue(id, out price))
				{
					price = DefaultPrice;
				}
				products.Add(new IAPProduct { productId = id, price = price, currencyCode = "USD" });
			}
			completion(products);
		}

		public static void purchaseConsumableProduct(string productId, Action<bool, string> completion)
		{
			Purchase(productId, completion);
		}

		public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completion)
		{
			Purchase(productId, completion);
		}

		static void Purchase(string productId, Action<bool, string> completion)
		{
			PurchaseRequests.Add(productId);
			if (!Answering)
			{
				return;
			}
			Debug.Log("BILLING purchase of " + productId + (PurchasesSucceed ? ": paid" : ": not paid"));
			if (!PurchasesSucceed)
			{
				completion(false, "purchase of " + productId + " not paid");
				return;
			}
			Owned.Add(productId);
			completion(true, null);
		}

		/// <summary>Calls back once per owned product id.</summary>
		public static void restoreCompletedTransactions(Action<string> productRestored)
		{
			if (!Answering)
			{
				return;
			}
			foreach (string id in new List<string>(Owned))
			{
				productRestored(id);
			}
		}
	}
}
