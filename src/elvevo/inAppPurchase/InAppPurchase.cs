using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

namespace elvevo.inAppPurchase
{
    public class InAppPurchase: MonoBehaviour, IInitializer
    {
        public static bool producsAvailable;
        public static List<ProductBase> products;
        private string status = "waiting";

        public static InapPurchaseImpl inapPurchaseImpl = null;
        
        public static void RegisterProduct(ProductBase product)
        {
            if( products == null )
            {
                products = new List<ProductBase>();
            }
            products.Add(product);
        }

        public static ProductBase GetProductByID(string id)
        {
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].GetID() == id)
                {
                    return products[i];
                }
            }
            return null;
        }

        public static void Restore()
        {
            inapPurchaseImpl.Restore();
        }

        public void Initialize(Action<bool> success)
        {
            #if UNITY_IPHONE
                inapPurchaseImpl = new IOSAppPurchase();
            #else
                inapPurchaseImpl = new AndroidInAppPurchase();
                (inapPurchaseImpl as AndroidInAppPurchase).PreInitialize("YOUR_GOOGLE_PLAY_LICENSE_KEY");
            #endif
            inapPurchaseImpl.Initialize()
                .OnTimeout(15, result =>
                    {
                        Retry();
                    }
                )
                .StartTimeout()
                .OnFail(error =>
                    {
                        Retry();
                    }
                )
                .OnSuccess(result =>
                    {
                        producsAvailable = true;
                        status = "success";
                    }
                );
            success(true);
        }

        void Retry()
        {
            status = "retrying";
            inapPurchaseImpl.Retry()
                .OnTimeout(5, result =>
                    {
                        Retry();
                    }
                )
                .StartTimeout()
                .OnFail(error =>
                    {
                        Retry();
                    }
                )
                .OnSuccess(result =>
                    {
                        status = "success";
                        producsAvailable = true;
                    }
                );
        }

        void Update()
        {

        }

        public string GetName()
        {
            return "in app purchase";
        }

        public string GetStatus()
        {
            return status;
        }
    }
}
