using elvevo.pPromize;

namespace elvevo.inAppPurchase
{
    /// <summary>
    /// The store behind InAppPurchase: one implementation per platform.
    /// </summary>
    public interface InapPurchaseImpl
    {
        PPromize Initialize();
        PPromize Retry();
        void Restore();
        PPromize PurchaseManaged(ManagedProduct managedProduct);
        PPromize PurchaseConsumable(ConsumableProduct consumableProduct);
    }
}
