/*
 * Common product data: the ID, plus price and currency filled in by the platform queries; Init
 * sets the ID and adds the product to the static registry.
 */
using UnityEngine;
using Prime31;


namespace elvevo.inAppPurchase
{
    public class ProductBase
    {
        /// <summary>
        /// Stays empty until a subclass constructor calls Init.
        /// </summary>
        string id = string.Empty;
        public string currencyCode = string.Empty;
        public string price = string.Empty;

        public ProductBase()
        {
        }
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
}
