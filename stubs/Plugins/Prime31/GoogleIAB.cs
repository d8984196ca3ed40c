// Stands in for Prime31's Google in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo): billing is supported, the inventory prices the SKUs asked from a local table, and a
// purchase is not paid: it fails as Google billing reports a cancelled purchase. Answers come on the next frame.
// Setting BILLING_UNAVAILABLE (any value) makes it a device without Google Play billing: init reports billing not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased, Canceled, Refunded }

        public string orderId;
        public string productId;
        public long purchaseTime;
        public GooglePurchaseState purchaseState;
        public string purchaseToken;
        public string originalJson;
        // Only Google can sign a purchase: the stand-in's purchases carry no signature.
        public string signature = string.Empty;

        public override string ToString()
        {
            return "<GooglePurchase> productId: " + productId + ", state: " + purchaseState + ", orderId: " + orderId;
        }
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;

        public override string ToString()
        {
            return "<GoogleSkuInfo> productId: " + productId + ", price: " + price;
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        /// <summary>Error text and billing response code (-1005: user cancelled, 7: item already owned).</summary>
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        private static void Raise(Action raise)
        {
            SdkCallbacks.After(1, raise);
        }

        internal static void BillingSupported() { Raise(() => billingSupportedEvent?.Invoke()); }
        internal static void BillingNotSupported(string e) { Raise(() => billingNotSupportedEvent?.Invoke(e)); }
        internal static void InventoryQueried(List<GooglePurchase> p, List<GoogleSkuInfo> s) { Raise(() => queryInventorySucceededEvent?.Invoke(p, s)); }
        internal static void PurchaseSucceeded(GooglePurchase p) { Raise(() => purchaseSucceededEvent?.Invoke(p)); }
        internal static void PurchaseFailed(string e, int code) { Raise(() => purchaseFailedEvent?.Invoke(e, code)); }
        internal static void ConsumeSucceeded(GooglePurchase p) { Raise(() => consumePurchaseSucceededEvent?.Invoke(p)); }
        internal static void ConsumeFailed(string e) { Raise(() => consumePurchaseFailedEvent?.Invoke(e)); }
    }

    public static class GoogleIAB
    {
        private const int USER_CANCELLED = -1005, ITEM_ALREADY_OWNED = 7;

        // The player's owned (not yet consumed) purchases, by SKU.
        private static readonly Dictionary<string, GooglePurchase> Owned = new Dictionary<string, GooglePurchase>();
        private static bool _nextPurchasePaid;

        public static void init(string publicKey)
        {
            Debug.Log("[GoogleIAB] init");
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BILLING_UNAVAILABLE")))
                GoogleIABManager.BillingNotSupported("Billing service unavailable on device. (response: 3:Billing Unavailable)");
            else
                GoogleIABManager.BillingSupported();
        }

        public static void unbindService()
        {
            Debug.Log("[GoogleIAB] unbindService");
        }

        /// <summary>Prices the SKUs asked in order: $0.99, $1.99, $2.99...; also lists the owned purchases.</summary>
        public static void queryInventory(string[] skus)
        {
            var infos = skus.Select((sku, i) => new GoogleSkuInfo
            {
                productId = sku,
                price = "$" + (0.99m + i).ToString("0.00", CultureInfo.InvariantCulture),
                priceCurrencyCode = "USD"
            }).ToList();
            GoogleIABManager.InventoryQueried(Owned.Values.ToList(), infos);
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            bool paid = _nextPurchasePaid;
            _nextPurchasePaid = false;
            if (Owned.ContainsKey(sku))
                GoogleIABManager.PurchaseFailed("Unable to buy item (response: 7:Item Already Owned)", ITEM_ALREADY_OWNED);
            else if (!paid)
                GoogleIABManager.PurchaseFailed("User canceled. (response: -1005:User cancelled)", USER_CANCELLED);
            else
                GoogleIABManager.PurchaseSucceeded(Own(sku));
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase;
            if (Owned.TryGetValue(sku, out purchase))
            {
                Owned.Remove(sku);
                GoogleIABManager.ConsumeSucceeded(purchase);
            }
            else
            {
                GoogleIABManager.ConsumeFailed("Error consuming sku " + sku + " (response: 8:Item not owned)");
            }
        }

        /// <summary>TESTS ONLY: the next purchaseProduct is paid and succeeds.</summary>
        public static void TestSetNextPurchasePaid(bool paid)
        {
            _nextPurchasePaid = paid;
        }

        /// <summary>TESTS ONLY: the player owns the SKU (the next inventory query lists it).</summary>
        public static void TestAddOwnedPurchase(string sku)
        {
            Own(sku);
        }

        private static GooglePurchase Own(string sku)
        {
            long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var purchase = new GooglePurchase
            {
                orderId = "LOCAL." + time,
                productId = sku,
                purchaseTime = time,
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                purchaseToken = Guid.NewGuid().ToString("N")
            };
            purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + time
                + ",\"purchaseState\":0,\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";
            Owned[sku] = purchase;
            return purchase;
        }
    }
}
