/*
 * Adapts the Prime31 Google in-app billing plugin to the Store base class. Start sends an Init
 * request, and when billing is supported it sets canMakePurchase and then calls FetchProducts.
 * FetchProducts queries the inventory for every configured product ID, keeps the SKUs the config
 * knows, and stores them sorted by price. Purchases and restored owned items both go through
 * FinishTransaction, which consumes consumable products, and then through TrackPurchase, which
 * verifies the receipt before revenue is recorded. Consume and QueryInventory each wrap one plugin
 * call: they subscribe to GoogleIABManager events while the call is pending and invoke the
 * caller's callbacks from those events.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

using Prime31;

using Assets.Scripts.Framework.Services;

namespace Assets.Scripts.Framework.Services.StoreSystem
{
  public class AndroidStoreAdapter : Store
  {
    public AndroidStoreAdapter(Config config)
      : base(config)
    {
    }

    /// <summary>
    /// Raised for each owned product found by the inventory query whose transaction then finishes
    /// successfully.
    /// </summary>
    public override event OnPurchaseProductHandler OnPurchaseProduct;

    public override void Start()
    {
      Debug.Log("Will make init request");
      MakeRequest(new Init(config.GOOGLE_STOREKEY, (isBillingSupported) =>
      {
        Debug.Log("Init completed. Is billing supported: " + isBillingSupported);
        // canMakePurchase must be assigned before FetchProducts runs, because FetchProducts
        // returns early while it is false. OnRequestComplete is called for the Init request before
        // FetchProducts makes its own request.
        canMakePurchase = isBillingSupported;

        OnRequestComplete();

        if (canMakePurchase)
        {
          Debug.Log("Will fetch products");
          FetchProducts();
        }
      }));
    }

    public override void Destroy()
    {
      // Releases the plugin's billing service.
      GoogleIAB.unbindService();
    }

    /// <summary>
    /// Reports false without querying when billing is unsupported or products are already loaded.
    /// Otherwise its callback gets true only after products is filled, and filling products is what
    /// makes didFetchProducts true.
    /// </summary>
    public override void FetchProducts(Action<bool> callback = null)
    {
      if (!canMakePurchase)
      {
        Debug.Log("User cannot make purchase");
        if (callback != null)
          callback(false);
        return;
      }
      
      if (didFetchProducts)
      {
        Debug.Log("Already fetched products. Calling callback");
        if (callback != null)
          callback(false);
        return;
      }

      Action<GoogleSkuInfo[]> completion = (products) =>
      {
        Debug.Log("Query succesfull.");

        foreach (var p in products)
          Debug.Log(p);

        // SKUs whose productId is not in config are dropped. Each kept SKU supplies the store id
        // and price text, while its type, reward, default price and consumable flag come from the
        // matching config product.
        this.products = products
          .Where((sku) => config.GetProductWithID(sku.productId) != null)
          .Select((sku) => new Product(sku, config.GetProductWithID(sku.productId).Value))
          .ToArray();

        // Sorts ascending by parsed priceText, through Product.CompareTo.
        Array.Sort(this.products);

        OnRequestComplete();

        if (callback != null)
          callback(true);
      };

      // Called with owned items in Purchased state before completion runs; purchases whose id is
      // not in config are skipped.
      Action<GooglePurchase[]> restore = (purchases) =>
      {
        foreach (GooglePurchase purchase in purchases)
        {
          Debug.Log("Restored product: " + purchase.productId);
          if (config.GetProductWithID(purchase.productId) == null) continue;
          Product restoredProduct = config.GetProductWithID(purchase.productId).Value;

          // A consumable restored item is consumed and its receipt verified. A non-consumable
          // reports success without being consumed or tracked. In both cases success raises
          // OnPurchaseProduct.
          FinishTransaction(restoredProduct, purchase, (success, isConsumable) =>
          {
            if (success)
            {
              if (isConsumable)
              {
                Debug.Log("Restored product is consumable. Consume & track purchase");
                TrackPurchase(restoredProduct, purchase);
              }
            }

            if (success)
            {
              Debug.Log("Product restored successfully");
              if (OnPurchaseProduct != null)
                OnPurchaseProduct(restoredProduct);
            }
          });
        }
      };

      Action failure = () =>
      {
        Debug.Log("Fetch product failed");
        // On failure ClearQueue runs before OnRequestComplete, and the caller gets false. products
        // stays null, so a later FetchProducts call queries again.
        ClearQueue();
        OnRequestComplete();

        if (callback != null)
        {
          callback(false);
        }
      };

      // Check if already sending query, if yes just change the callback in the query, instead of making a new query
      if (_currentRequest is QueryInventory)
      {
        Debug.Log("Already fetching inventory. Attaching new callback");
        // Replacing the public callback fields means only the newest caller's callbacks run when
        // the pending query answers; earlier callers are not called back.
        QueryInventory query = (QueryInventory)_currentRequest;
        query.completionCallback = completion;
        query.restoreCallback = restore;
        query.failureCallback = failure;
      }
      else
      {
        Debug.Log("Making new fetch product request");
        // The query covers every ID in config, so its answer can include items the user already
        // owns, which feed the restore callback.
        MakeRequest(new QueryInventory(config.GetProductIDs(), completion, restore, failure));
      }
    }

    public override void RestorePurchases(Action<bool, Product[]> callback)
    {
      Debug.LogWarning("[AndroidStoreAdapter] Warning: Restore purchases not available/necessary on Android. Ignoring.");
      // The callback always gets success with a null product array; owned Android items are
      // restored through the restore callback in FetchProducts instead.
      callback(true, null);
    }

    /// <summary>
    /// Runs three checks in order before any request is made: billing support, then fetched
    /// products, then a configured product of this type. A failed check reports STORE_ERROR,
    /// PRODUCTS_NOT_FETCHED or PRODUCT_NOT_AVAILABLE respectively.
    /// </summary>
    public override void PurchaseProductWithType(int productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback)
    {
      if (!canMakePurchase)
      {
        Debug.Log("User cannot make purchase");
        if (failureCallback != null)
          failureCallback(StoreError.STORE_ERROR);
        return;
      }

      if (!didFetchProducts)
      {
        Debug.Log("Cannot make purchase before fetching");
        if (failureCallback != null)
          failureCallback(StoreError.PRODUCTS_NOT_FETCHED);
        return;
      }

      bool containsProduct = GetProductWithType(productType) != null;
      if (!containsProduct)
      {
        Debug.Log("Product is not in list");
        if (failureCallback != null)
          failureCallback(StoreError.PRODUCT_NOT_AVAILABLE);
        return;
      }

      Product product = GetProductWithType(productType).Value;

      Purchase purchaseRequest = new Purchase(product, purchaseSuccess: (GooglePurchase purchase) =>
      {
        Debug.Log("Purchase success");

        Debug.Log("Finishing transaction");

        FinishTransaction(product, purchase, (success, _) =>
        {
          // OnRequestComplete runs before either callback. On success the caller's confirmCallback
          // runs, and its bool result is not read here; the receipt is then verified and tracked.
          OnRequestComplete();

          if (success)
          {
            Debug.Log("Transaction success");
            confirmCallback(product);
            TrackPurchase(product, purchase);
          }

          else
          {
            Debug.Log("Transaction fail");
            if (failureCallback != null)
              failureCallback(StoreError.STORE_ERROR);
          }
        });
      },
        purchaseFailure: (StoreError error) =>
        {
          // When Google reports a consumable as already owned, the owned copy is consumed and the
          // caller is confirmed as if the purchase went through. No purchase object exists on this
          // path, so nothing is tracked. Any other error goes straight to failureCallback.
          if (error == StoreError.ALREADY_OWNED && product.isConsumable)
          {
            Debug.Log("Consumable product is already owned. Trying to consume it");
            FinishTransaction(product, null, (success, _) =>
            {
              if (success)
              {
                Debug.Log("Transaction success");
                confirmCallback(product);
              }

              else
              {
                Debug.Log("Transaction fail");
                if (failureCallback != null)
                  failureCallback(StoreError.STORE_ERROR);
              }

              OnRequestComplete();
            });
          }

          else
          {
            Debug.Log("Purchase failure");
            if (failureCallback != null)
              failureCallback(error);

            OnRequestComplete();
          }
        });

      Debug.Log("Making the purchase: " + productType);
      MakeRequest(purchaseRequest);
    }

    /// <summary>
    /// Non-consumables report (true, false) at once. Consumables start a Consume directly rather
    /// than through MakeRequest, and report (consume result, true).
    /// </summary>
    void FinishTransaction(Product product, GooglePurchase transaction, Action<bool, bool> callback)
    {
      if (!product.isConsumable)
      {
        Debug.Log("Item is non-consumable");
        if (callback != null) callback(true, false);
        return;
      }

      var consume = new Consume(product.id, consumeCallback: (bool success) =>
      {
        Debug.Log("Consume is finished");
        if (callback != null)
          callback(success, true);
      });

      consume.Execute();
    }

    protected virtual void TrackPurchase(Product product, GooglePurchase transaction)
    {
      // Verifies the purchase JSON and signature through the verification service. Revenue is
      // recorded only on success, and a sandbox purchase also sends an is_tester analytics event.
      // Neither result is reported back to the caller.
      ServiceLocator.GetVerification().Verify(transaction.originalJson, transaction.signature, (result, isSandbox) =>
      {
        Debug.LogError("[AndroidStoreAdapter] Verification success");
        product.TrackPurchase();
        if (isSandbox)
          ServiceLocator.GetAnalytics().TrackEvent("is_tester");
      },
      error =>
      {
        Debug.LogError("[AndroidStoreAdapter] Verification failed");
      });
    }
  }

  /// <summary>
  /// Wraps one consume call. It subscribes to both consume events, and on either one it calls back
  /// and unsubscribes, so each instance handles a single result.
  /// </summary>
  class Consume : IStoreRequest
  {
    System.Action<bool> callback;
    string productID;

    public Consume(string productID, System.Action<bool> consumeCallback)
    {
      this.productID = productID;
      callback = consumeCallback;
    }

    public void Execute()
    {
      GoogleIABManager.consumePurchaseSucceededEvent += onConsume;
      GoogleIABManager.consumePurchaseFailedEvent += onConsumeFailed;

      GoogleIAB.consumeProduct(productID);
    }

    public void Destroy()
    {
      GoogleIABManager.consumePurchaseSucceededEvent -= onConsume;
      GoogleIABManager.consumePurchaseFailedEvent -= onConsumeFailed;
    }

    void onConsume(GooglePurchase purchase)
    {
      callback(true);
      Destroy();
    }

    void onConsumeFailed(string error)
    {
      Debug.Log("Consume Request: Failed with error: " + error);
      callback(false);
      Destroy();
    }
  }

  /// <summary>
  /// Wraps one inventory query. Its callback fields are public so FetchProducts can swap them while
  /// the query is pending.
  /// </summary>
  class QueryInventory : IStoreRequest
  {
    public System.Action failureCallback;
    public System.Action<GoogleSkuInfo[]> completionCallback;
    public System.Action<GooglePurchase[]> restoreCallback;
    string[] _productIDs;

    public QueryInventory(
      string[] productIDs,
      System.Action<GoogleSkuInfo[]> completionCallback,
      System.Action<GooglePurchase[]> restoreCallback,
      System.Action failureCallback)
    {
      this.completionCallback = completionCallback;
      this.restoreCallback = restoreCallback;
      this.failureCallback = failureCallback;
      _productIDs = productIDs;
    }

    public void Execute()
    {
      GoogleIABManager.queryInventorySucceededEvent += OnQuerySuccess;
      GoogleIABManager.queryInventoryFailedEvent += OnQueryFail;
      GoogleIAB.queryInventory(_productIDs);
    }

    public void Destroy()
    {
      GoogleIABManager.queryInventorySucceededEvent -= OnQuerySuccess;
      GoogleIABManager.queryInventoryFailedEvent -= OnQueryFail;
    }

    void OnQuerySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
      // List out the restorable purchases
      GooglePurchase[] restorablePurchases = purchases
        .Where((purchase) => purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased
          && skus.Any((sku) => sku.productId == purchase.productId))
        .ToArray();

      if (restorablePurchases.Length > 0 && restoreCallback != null)
      {
        restoreCallback(restorablePurchases);
      }

      if (completionCallback != null)
      {
        completionCallback(skus.ToArray());
      }
    }

    void OnQueryFail(string error)
    {
      Debug.Log("Query Inventory Request : Store query failed with error: " + error);

      if (failureCallback != null)
        failureCallback();
    }
  }
}
