/*
 * Product that can be bought more than once; constructing one registers it, and Purchase hands it
 * to the platform implementation.
 */
using Prime31;

namespace elvevo.inAppPurchase
{
	public class ConsumableProduct: ProductBase
	{
        public ConsumableProduct(string id)
        {
            Init(id);
        }

        private pPromize.PPromize Purchase()
        {
            return InAppPurchase.inapPurchaseImpl.PurchaseConsumable(this);
        }
	}
}
