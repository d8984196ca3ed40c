/*
 * Store requests over the Prime31 Google billing plugin, which Store runs one at a time. Execute
 * attaches handlers to the static GoogleIABManager events and then calls the plugin. The handlers
 * pass the result to the callbacks given at construction. Destroy, called by Store when the
 * request completes, detaches those handlers again.
 */
using UnityEngine;

using Prime31;

namespace Assets.Scripts.Framework.Services.StoreSystem
{
  class Init : IStoreRequest
  {
    System.Action<bool> callback;
    string publicKey;

    public Init(string publicKey, System.Action<bool> billingSupported)
    {
      this.publicKey = publicKey;
      callback = billingSupported;
    }

    public void Execute()
    {
      // The handlers are attached before init is called, so this request is listening when the
      // plugin reports the result.
      GoogleIABManager.billingSupportedEvent += OnBillingSupported;
      GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;

      GoogleIAB.init(publicKey);
    }

    /// <summary>
    /// Detaches exactly what Execute attached; without this, a finished request would still answer
    /// later plugin events, since the events are static.
    /// </summary>
    public void Destroy()
    {
      GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
      GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
    }

    void OnBillingSupported()
    {
      callback(true);
    }

    void OnBillingNotSupported(string error)
    {
      Debug.Log("Init Request: Billing not supported: " + error);
      callback(false);
    }
  }

  class Purchase : IStoreRequest
  {
    // Google Play billing response codes
    const int USER_CANCELED = 1;
    const int ITEM_ALREADY_OWNED = 7;
    const int HELPER_USER_CANCELLED = -1005;

    System.Action<GooglePurchase> successCallback;
    System.Action<StoreError> failureCallback;
    Product product;

    public Purchase(Product product, System.Action<GooglePurchase> purchaseSuccess, System.Action<StoreError> purchaseFailure)
    {
      this.product = product;
      successCallback = purchaseSuccess;
      failureCallback = purchaseFailure;
    }

    public void Execute()
    {
      GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
      GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;

      GoogleIAB.purchaseProduct(product.id);
    }

    public void Destroy()
    {
      GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
      GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
    }

    void OnPurchaseSucceeded(GooglePurchase purchase)
    {
      successCallback(purchase);
    }

    void OnPurchaseFailed(string error, int response)
    {
      Debug.Log("Purchase Request: Failed with error: " + error + " (" + response + ")");

      // Response 7 maps to ALREADY_OWNED, and 1 or -1005 map to PURCHASE_CANCELLED; any other
      // code, for example 3, maps to STORE_ERROR.
      if (response == ITEM_ALREADY_OWNED)
        failureCallback(StoreError.ALREADY_OWNED);
      else if (response == USER_CANCELED || response == HELPER_USER_CANCELLED)
        failureCallback(StoreError.PURCHASE_CANCELLED);
      else
        failureCallback(StoreError.STORE_ERROR);
    }
  }
}
