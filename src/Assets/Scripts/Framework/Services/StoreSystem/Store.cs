/*
 * Defines the shared store contract, the product configuration it reads from, a mock store and the
 * Product value. A Store is built from a Config whose defaultProducts list is the source of
 * product IDs, types and default prices. didFetchProducts turns true as soon as products is set.
 * MockStoreProvider serves the config products directly and confirms every purchase at once.
 * Product combines store price text with config data and sorts by price.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.StoreSystem
{
  public abstract partial class Store
  {
    public abstract event OnPurchaseProductHandler OnPurchaseProduct;

    public Store(Config config)
    {
      this.config = config;
    }

    /// <summary>
    /// Derived from products: null means not fetched, and an empty array still counts as fetched.
    /// </summary>
    public bool didFetchProducts => products != null;
    protected Config config;

    public virtual Product[] products { get; protected set; }
    public virtual bool canMakePurchase { get; protected set; }

    // IStoreProvider //
    public virtual void Start() {}
    public virtual void Destroy() {}

    public abstract void FetchProducts(Action<bool> callback = null);
    public abstract void RestorePurchases(Action<bool, Product[]> callback);
    public abstract void PurchaseProductWithType(int productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback);
  }

  public abstract class Config
  {
    public abstract string GOOGLE_STOREKEY { get; }
    public abstract Product[] defaultProducts { get; }
    const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";

    /// <summary>
    /// Returns the first product with this id, or null when none matches; with duplicate ids, the
    /// earliest entry in defaultProducts wins.
    /// </summary>
    internal Product? GetProductWithID(string id)
    {
      IEnumerable<Product> results = defaultProducts.Where((pd) => (pd.id == id));
      return results.Count() > 0 ? results.First() : (Product?)null;
    }

    /// <summary>
    /// Same lookup by type; duplicates resolve to the first entry.
    /// </summary>
    internal Product? GetProductWithType(int type)
    {
      IEnumerable<Product> results = defaultProducts.Where((pd) => (pd.type == type));
      return results.Count() > 0 ? results.First() : (Product?)null;
    }

    internal string[] GetProductIDs()
    {
      return defaultProducts.Select((p) => p.id).ToArray();
    }

    /// <summary>
    /// Returns true only while the stored flag reads false, and sets the flag in the same call, so
    /// only the first call returns true and every later one returns false.
    /// </summary>
    internal static bool CheckAndFireFirstPurchase()
    {
      if (ServiceLocator.GetDB().GetBool(IS_FIRST_PURCHASE_KEY) == false)
      {
        ServiceLocator.GetDB().SetBool(IS_FIRST_PURCHASE_KEY, true);
        return true;
      }

      return false;
    }
  }

  class MockStoreProvider : Store
  {
    public MockStoreProvider(Config config) : base(config) {}

    public override event OnPurchaseProductHandler OnPurchaseProduct;

    public override void FetchProducts(Action<bool> callback = null)
    {
      callback(true);
    }

    public override void RestorePurchases(Action<bool, Product[]> callback)
    {
      callback(true, null);
    }

    public override void PurchaseProductWithType(int productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback)
    {
      // Assumes a product of this type exists; it logs and confirms with no store call.
      Product product = config.GetProductWithType(productType).Value;
      Debug.Log("MOCK PurchaseItem (" + productType + ") with price (" + product.priceText + ")"); 
      confirmCallback(product);
    }

    public override Product[] products => config.defaultProducts;
    public override bool canMakePurchase => true;
  }

  public struct Product : IComparable
  {
    public int type;
    public string id;
    public int reward;
    public float defaultPrice;
    public string priceText;
    public string currencyText;
    public bool isConsumable;
    public Product(string id, int type, float defaultPrice, string currencyText, int reward, bool isConsumable)
    {
      this.id = id;
      this.type = type;
      this.reward = reward;
      // Price text starts as the default price's ToString, so 0.99 gives "0.99" under a culture
      // that uses a dot as decimal separator.
      this.priceText = defaultPrice.ToString();
      this.defaultPrice = defaultPrice;
      this.currencyText = currencyText;
      this.isConsumable = isConsumable;
    }

    /// <summary>
    /// Merges a Google SKU with its config entry. The id and price text come from the store,
    /// currency text is empty, and every other field comes from config.
    /// </summary>
    public Product(Prime31.GoogleSkuInfo androidSKU, Product defaultProduct)
    {
      this.id = androidSKU.productId;
      this.priceText = androidSKU.price;
      this.currencyText = string.Empty;
      this.type = defaultProduct.type;
      this.reward = defaultProduct.reward;
      this.defaultPrice = defaultProduct.defaultPrice;
      this.isConsumable = defaultProduct.isConsumable;
    }

    public void TrackPurchase()
    {
      // Revenue is sent in hundredths of the config default price, not the store price, so 0.99 is
      // sent as 99.
      ServiceLocator.GetAnalytics().TrackRevenue(Mathf.RoundToInt(defaultPrice * 100));
    }

    /// <summary>
    /// Compares by priceText parsed as float. Text that does not parse, such as "N/A", counts as 0
    /// and so sorts before "0.99". A null argument makes this product sort after it, and a
    /// non-Product argument throws ArgumentException.
    /// </summary>
    public int CompareTo(object obj)
    {
      if (obj == null) return 1;

      Product? otherProduct = obj as Product?;
      if (otherProduct != null)
      {
        float cost = 0;
        float.TryParse(priceText, out cost);

        float otherCost = 0;
        float.TryParse(otherProduct.Value.priceText, out otherCost);

        return cost.CompareTo(otherCost);
      }
      else
        throw new ArgumentException("IComparable: Object is not a Product");
    }
  }
}
