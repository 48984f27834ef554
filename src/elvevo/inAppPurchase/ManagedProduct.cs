/*
 * One-time product whose bought state is stored in PlayerPrefs under "purchased_" plus its ID;
 * IsPurchased reads that store once and then answers from fields that ForcePurchase also sets.
 */
using UnityEngine;

namespace elvevo.inAppPurchase
{
    public class ManagedProduct: ProductBase
    {
        bool isPurchasedChecked = false;
        bool isPurchased = false;

        public ManagedProduct(string id)
        {
            Init( id );
        }

        public void ForcePurchase()
        {
            PlayerPrefs.SetInt("purchased_" + GetID(), 1);
            isPurchasedChecked = true;
            isPurchased = true;
        }
        
        public bool IsPurchased()
        {
            if (isPurchasedChecked == false)
            {
                // A missing key defaults to 0, so a product never stored reads as not purchased.
                isPurchased = (PlayerPrefs.GetInt("purchased_" + GetID(), 0) == 1)? true: false;
            }
            isPurchasedChecked = true;
            return isPurchased;
        }
        
        public pPromize.PPromize Purchase()
        {
            return InAppPurchase.inapPurchaseImpl.PurchaseManaged(this);
        }
    }
}
