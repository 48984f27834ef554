using UnityEngine;
using System.Collections;
using Prime31;
using System;
using System.Collections.Generic;

public class InAppPurchase : MonoBehaviour, IInitializer
{
	/// <summary>
	/// Static, so only the first completion counts. Either the timeout or the billing path wins,
	/// and the later one is ignored.
	/// </summary>
	private static bool __initialized = false;
	private BalloonManager bm = GameStatic.balloonManager;
	string status = "waiting";
	
	/// <summary>
	/// Called at the end of the initialisation.
	/// </summary>
	private Action<bool> initializeSuccess;

	string AndroidAPIKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	
	/// <summary>
	/// List of registered products on this build
	/// </summary>
	static List<ProductBase> products;

	
	/// <summary>
	/// Register a product on the In app purchase plugin. must be called
	/// before its Initialize()
	/// </summary>
	public static void RegisterProduct(ProductBase product)
	{
		// RegisterProduct must run before DoInitialize, which reads products.Count.
		if (products == null)
			products = new List<ProductBase>();
		products.Add(product);
	}

	/// <summary>
	/// Gets the registered product by id.
	/// </summary>
	private static ProductBase GetProductByID(string id)
	{
		// Returns null when no registered product has the id.
		for (int i = 0; i < products.Count; ++i)
		{
			if (products[i].GetID() == id)
				return products[i];
		}
		return null;
	}

	/// <summary>
	/// Initialisation completed
	/// </summary>
	private void SetAsInitialized()
	{
		if (__initialized == false)
		{
			__initialized = true;
			initializeSuccess.Invoke(true);
			status = "success";
		}
	}

	/// <summary>
	/// If somme of the ressources cannot be loaded from the plugin, then trigger a timeout in 1 seconds
	/// </summary>
	void InitTimeout()
	{
		StartCoroutine(TimeoutInitialize());
	}

	IEnumerator TimeoutInitialize()
	{
		// After 1 second without completion, reports failure so the Initializer chain can move on.
		yield return new WaitForSeconds(1.0f);

		if (__initialized == false)
		{
			status = "fail / timeout";
			__initialized = true;
			initializeSuccess.Invoke(false);
		}
	}

	/// <summary>
	/// Restore transactions. Must be on settings menu. For iOS platform.
	/// </summary>
	/// 
	public static void Restore()
	{
		IAP.restoreCompletedTransactions(productId =>
		{
			// Restored ids that are unknown or not ManagedProduct are ignored by the as-cast.
			ManagedProduct item = GetProductByID(productId) as ManagedProduct;
			if (item != null)
				item.ForcePurchase();
		});
	}

	/// <summary>
	/// Initialize the service
	/// </summary>
	/// <param name="success">Success.</param>
	public void Initialize(Action<bool> success)
	{
		Debug.Log("call IAP INITIALIZE !!");
		this.initializeSuccess = success;
		// The timeout starts first so the chain still completes if no billing event ever arrives.
		InitTimeout();

		// then initialize
		InitializeAndroid();
	}

	/// <summary>
	/// Called after the IAP has been properly initialized, with valid AndroidAPIKey.
	/// Request information (price..) on the registered products.
	/// </summary>
	public void DoInitialize()
	{
		// query information on the items
		string[] itemSkuList = new string[products.Count];
		for (int i = 0; i < products.Count; ++i)
		{
			Debug.Log("prepare to initialize : " + products[i].GetID());
			itemSkuList[i] = products[i].GetID();
		}

		// load information on the skus ( at least, the iOS user does not need to login ...)
		Prime31.IAP.requestProductData(itemSkuList, itemSkuList, productList
		                               =>
		{
			for (int i=0; i < productList.Count; i++)
				{
					ProductBase pb = GetProductByID(productList[i].productId);
					pb.currencyCode = productList[i].currencyCode;
					pb.price = productList[i].price;
					Debug.Log("product initialized : " + pb.GetID() + " = " + pb.price);
				}

			//for android, we must restore the products player had already bought.
			 for( var i = 0; i < IAP.androidPurchasedItems.Count; i++ )
			{
				var item = GetProductByID(IAP.androidPurchasedItems[i].productId);
				if (item is ManagedProduct)
				{
					ManagedProduct mp = item as ManagedProduct;
					mp.ForcePurchase();
				}
			}

				SetAsInitialized();
		});
	}


	/// <summary>
	/// Initialize android AP
	/// </summary>
	void InitializeAndroid()
	{
		// Subscribes before IAP.init so the billing event cannot be missed.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		
		// initialize with your key that was given to you by Google
		IAP.init( AndroidAPIKey );
	}


	void billingSupportedEvent()
	{
		DoInitialize();
	}


	void billingNotSupportedEvent(string error)
	{
		// Unsupported billing still reports success.
		SetAsInitialized();
	}


	/// <summary>
	/// Returns the name of this component - used for status info
	/// </summary>
	/// <returns>The name.</returns>
	public string GetName()
	{
		return "In-app purchase";
	}

	/// <summary>
	/// Returns the status of this component - used for status info
	/// </summary>
	/// <returns>The status.</returns>
	public string GetStatus()
	{
		return status;
	}

}
