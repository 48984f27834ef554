using UnityEngine;
using Prime31;

/// <summary>
/// Base class for register a IAP product to the IAP plugin & service
/// </summary>
public class ProductBase : MonoBehaviour
{
	/// <summary>
	/// Empty until Init runs. GetProductByID compares against this value.
	/// </summary>
	private string id = string.Empty;
	public string currencyCode = string.Empty;
	public string price = string.Empty;
	
	protected void Init(string id)
	{
		this.id = id;
		InAppPurchase.RegisterProduct(this);
	}
	
	public string GetID()
	{
		return id;
	}
}

/// <summary>
/// Registered consumable product onto the In app purchage service. Per default, it does not keep track of the purchase.
/// </summary>
public class ConsumableProduct: ProductBase
{
	/// <summary>
	/// Registration happens at construction, so products must be created before InAppPurchase runs
	/// DoInitialize.
	/// </summary>
	public ConsumableProduct(string id)
	{
		Init(id);
	}
	
	public void Purchase(System.Action<bool> success)
	{
		Prime31.IAP.purchaseConsumableProduct(GetID(), (didSucceed, error) =>
		                                      {
			if (didSucceed)
			{
				//consumable. Mark it as consumed
				GoogleIAB.consumeProduct(GetID());
				success.Invoke(true);
			}
			else
			{
				success.Invoke(false);		
			}
		});
	}
}

/// <summary>
/// Registered managed product onto the In app purchage service. It keeps track of the purchase.
/// </summary>
public class ManagedProduct: ProductBase
{
	private bool isPurchasedChecked = false;
	private bool isPurchased;

	public ManagedProduct(string id)
	{
		Init(id);
	}

	/// <summary>
	/// Force to mark a product as purchased
	/// </summary>
	public void ForcePurchase()
	{
		// The key "purchased_<id>" with value 1 marks the product as owned.
		PlayerPrefs.SetInt("purchased_" + GetID(), 1);
		isPurchasedChecked = true;
		isPurchased = true;
	}

	public bool IsPurchased()
	{
		// PlayerPrefs is read once and cached afterwards. ForcePurchase updates the cache as well.
		if (!isPurchasedChecked)
		{
			isPurchased = (PlayerPrefs.GetInt ("purchased_" + GetID (), 0) == 1);
		}
		isPurchasedChecked = true;
		return isPurchased;
	}

	public void Purchase(System.Action<bool> success)
	{
		Prime31.IAP.purchaseNonconsumableProduct(GetID(), (didSucceed, error) =>
		                                         {
			if (didSucceed)
			{
				// The purchase is recorded before the caller is told of success.
				ForcePurchase();
				success.Invoke(true);
			}
			else
			{
				success.Invoke(false);		
			}
		});
	}
}
