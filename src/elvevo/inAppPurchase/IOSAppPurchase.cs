/*
 * App Store side of the purchase layer. Initialize and Retry both query product data for the
 * registered products, copy price and currency onto the product objects, and then resolve the
 * current initialize promise. No key or billing-support check is used here. Restore takes the
 * restored product IDs and marks the managed products among them as purchased.
 */
using Prime31;
using elvevo.pPromize;

namespace elvevo.inAppPurchase
{
    class IOSAppPurchase : InapPurchaseImpl
    {
        /// <summary>
        /// Replaced on each Initialize or Retry, and the product query callback resolves whichever
        /// promise is current.
        /// </summary>
        PPromize initializePromize;

        public IOSAppPurchase()
        {
        }

        public PPromize Initialize()
        {
            initializePromize = new PPromize();

            InitProducts();
            return initializePromize;
        }

        void InitProducts()
        {
            string[] productIDList = new string[InAppPurchase.products.Count];

            for (int i = 0; i < InAppPurchase.products.Count; i++)
            {
                productIDList[i] = InAppPurchase.products[i].GetID();
            }

            IAP.requestProductData(productIDList, productIDList, productList =>
                
                {
                    // Products the store does not return keep their empty price and currency
                    // strings.
                    for (int i = 0; i < productList.Count; i++)
                    {
                        ProductBase product = InAppPurchase.GetProductByID(productList[i].productId);
                        product.currencyCode = productList[i].currencyCode;
                        product.price = productList[i].price;

                    }
                    initializePromize.Success(null);
                });
        }

        public PPromize Retry()
        {
            initializePromize = new PPromize();
            InitProducts();
            return initializePromize;
        }

        public void Restore()
        {
            // Each product ID the callback receives is looked up, and consumables or unknown IDs
            // are left alone by the type check.
            IAP.restoreCompletedTransactions(productId =>
                {
                    ProductBase product = InAppPurchase.GetProductByID(productId);
                    if (product is ManagedProduct)
                    {
                        ManagedProduct iapProduct = product as ManagedProduct;
                        iapProduct.ForcePurchase();
                    }
                }
            );
        }

        public PPromize PurchaseManaged(ManagedProduct managedProduct)
        {
            PPromize promize = new PPromize();
            IAP.purchaseNonconsumableProduct(managedProduct.GetID(), (didSucceed, error) =>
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
                    if (didSucceed == true)
                    {
                        // Resolves with this implementation object rather than the product, and no
                        // consume step is made here.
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
