// Stand-in for the EasyMobile plugin (in-app purchasing): a billing stand-in that knows the game's product list and answers unpaid.
// Every Purchase fails (PurchaseFailed fires on a later frame, the reason is logged), restoring finds nothing.
// Test-facing: InAppPurchasing.CompletePurchaseForTest(productName) is the only way a purchase completes: it fires
// PurchaseCompleted for that product at once (false if the name is unknown). Nothing else completes one.
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using EasyMobile.Internal;

namespace EasyMobile
{
    public class IAPProduct
    {
        internal IAPProduct(string name, string id, decimal price)
        {
            Name = name;
            Id = id;
            Price = price;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
        internal decimal Price { get; private set; }
    }

    public static class InAppPurchasing
    {
        private const string CurrencyCode = "USD";

        /// <summary>The products as the plugin's settings would list them (name, store id, price in USD).</summary>
        private static readonly IAPProduct[] products =
        {
            Product("Some Chunks", 0.99m),
            Product("Gold Pile", 4.99m),
            Product("Bag O' Gold", 9.99m),
            Product("Cart Full", 19.99m),
            Product("Big Haul", 49.99m),
            Product("Motherload", 99.99m),
            Product("Starter Pack", 2.99m),
        };

        private static bool isInitialized;

        public static event Action InitializeFailed;
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action<IAPProduct> PromotionalPurchaseIntercepted;

        internal static void ResetState()
        {
            isInitialized = false;
            PurchaseCompleted = null;
            PurchaseFailed = null;
        }

        private static IAPProduct Product(string name, decimal price)
        {
            // Store id made from the name: lower case, runs of other characters as one '_'.
            System.Text.StringBuilder id = new System.Text.StringBuilder();
            foreach (char c in name.ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c))
                {
                    id.Append(c);
                }
                else if (id.Length > 0 && id[id.Length - 1] != '_')
                {
                    id.Append('_');
                }
            }
            return new IAPProduct(name, id.ToString().TrimEnd('_'), price);
        }

        public static void InitializePurchasing()
        {
            if (!isInitialized)
            {
                isInitialized = true;
                Debug.Log("EasyMobile: in-app purchasing initialized with " + products.Length + " products");
            }
        }

        public static bool IsInitialized()
        {
            return isInitialized;
        }

        public static IAPProduct GetIAPProductByName(string productName)
        {
            return Array.Find(products, p => p.Name == productName);
        }

        /// <summary>The store's data of a product (null before initialisation or for an unknown name).</summary>
        public static ProductMetadata GetProductLocalizedData(string productName)
        {
            IAPProduct product = GetIAPProductByName(productName);
            if (!isInitialized || product == null)
            {
                return null;
            }
            string priceString = "$" + product.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            return new ProductMetadata(priceString, product.Name, CurrencyCode, product.Price);
        }

        /// <summary>Always fails: no payment can be made through the stand-in.</summary>
        public static void Purchase(string productName)
        {
            IAPProduct product = GetIAPProductByName(productName);
            string reason = !isInitialized ? "in-app purchasing is not initialized" : product == null ? "unknown product" : "payment declined (billing stand-in)";
            Debug.Log("EasyMobile: purchase of " + productName + " failed: " + reason);
            RuntimeHelper.RunOnNextFrame(() =>
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(product);
                }
            });
        }

        public static void RestorePurchases()
        {
            Debug.Log("EasyMobile: restore purchases found nothing to restore");
        }

        /// <summary>No promotional purchase is ever intercepted, so there is nothing to continue.</summary>
        public static void ContinueApplePromotionalPurchases()
        {
            Debug.Log("EasyMobile: no promotional purchases to continue");
        }

        /// <summary>Test-facing: completes a purchase of the named product as if the store had charged for it.</summary>
        public static bool CompletePurchaseForTest(string productName)
        {
            IAPProduct product = GetIAPProductByName(productName);
            if (product == null)
            {
                Debug.LogWarning("EasyMobile: no product named " + productName);
                return false;
            }
            Debug.Log("EasyMobile: purchase of " + productName + " completed (test)");
            if (PurchaseCompleted != null)
            {
                PurchaseCompleted(product);
            }
            return true;
        }
    }
}
