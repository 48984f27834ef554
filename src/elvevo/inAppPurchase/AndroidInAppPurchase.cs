/*
 * Google Play side of the purchase layer. Initialize subscribes to the billing events and starts
 * the plugin with the stored key. The promise it returns resolves only after billingSupportedEvent
 * has loaded prices for the registered products and marked already owned managed products as
 * bought. A billing-not-supported event fails that same promise. PreInitialize must set the key
 * before Initialize is called.
 */
using Prime31;
using elvevo.pPromize;

namespace elvevo.inAppPurchase
{
    class AndroidInAppPurchase: InapPurchaseImpl
    {
        /// <summary>
        /// Replaced by Initialize and Retry, and the billing event handlers resolve whichever
        /// promise is current.
        /// </summary>
        PPromize initializePromize;
        string androidAPIKey;

         
        public AndroidInAppPurchase()
        {   
        }
        
        public void PreInitialize(string androidAPIKey)
        {
            this.androidAPIKey = androidAPIKey;
        }
        
        public PPromize Initialize()
        {
            initializePromize = new PPromize();
            
            // The handlers are attached before the plugin is started, so they are in place when it
            // reports billing support.
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            IAP.init( androidAPIKey );

            return initializePromize;
        }

        void billingSupportedEvent()
        {
            // IDs come from the static registry, so only products constructed before this point
            // are requested.
            string[] productIDList = new string[InAppPurchase.products.Count];

            for (int i = 0; i < InAppPurchase.products.Count; i++)
            {
                productIDList[i] = InAppPurchase.products[i].GetID();
            }

            IAP.requestProductData(productIDList, productIDList, productList =>
            {
                for (int i = 0; i < productList.Count; i++)
                {
                    // Prices are copied onto the registered product objects; GetProductByID
                    // returns the first registered product with that ID.
                    ProductBase product = InAppPurchase.GetProductByID(productList[i].productId);
                    product.currencyCode = productList[i].currencyCode;
                    product.price = productList[i].price;
                }

                for (int i = 0; i < IAP.androidPurchasedItems.Count; i++)
                {
                    // if it's a managed product we need to tell the manager that it's purchased, becuase managd products only save the bought state
                    // but they cannot know if the purchase is expired or not, or if the user restored its purchase on a new device
                    // the bought state is only verified (iOS) or got (Android) when an purchase is initialized or an purchase is restored.
                    ProductBase product = InAppPurchase.GetProductByID(IAP.androidPurchasedItems[i].productId) as ManagedProduct;
                    // The cast above yields null for products that are not managed, so this check
                    // skips consumables and unknown IDs.
                    if (product is ManagedProduct)
                    {
                        ManagedProduct iapProduct = product as ManagedProduct;
                        iapProduct.ForcePurchase();
                    }
                }
                initializePromize.Success(null);
            });
        }

        void billingNotSupportedEvent(string error)
        {
            initializePromize.Fail(error);
        }

        /// <summary>
        /// Skips plugin start-up and only repeats the product query, resolving a new promise.
        /// </summary>
        public PPromize Retry()
        {
            initializePromize = new PPromize();
            billingSupportedEvent();
            return initializePromize;
        }

        public void Restore()
        {
        }

        public PPromize PurchaseManaged(ManagedProduct managedProduct)
        {
            PPromize promize = new PPromize();

            IAP.purchaseNonconsumableProduct(managedProduct.GetID(), ( didSucceed, error ) =>
                {
                    if (didSucceed == true)
                    {
                        // Ownership is saved before the promise resolves, so handlers already see
                        // IsPurchased as true.
                        managedProduct.ForcePurchase();
                        promize.Success(managedProduct);
                    }
                    else
                    {
                        promize.Fail(error);
                    }
                }
            );

            return promize;
        }

        public PPromize PurchaseConsumable(ConsumableProduct consumableProduct)
        {
            PPromize promize = new PPromize();

            IAP.purchaseConsumableProduct(consumableProduct.GetID(), (didSucceed, error) =>
                {
                    if(didSucceed == true)
                    {
                        // Consumed right after purchase so the same product can be bought again;
                        // the promise result is this implementation object, not the product.
                        GoogleIAB.consumeProduct( consumableProduct.GetID() );
                        promize.Success(this);
                    }
                    else
                    {
                        promize.Fail(error);
                    }
                }
            );
            return promize;
        }
    }
}
