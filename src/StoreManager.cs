/*
 * Keeps three one-time purchases as flags. Start loads them from the DB service, and each grant
 * method writes its flag back when the item is bought. The store service reports purchases to
 * HandleOnPurchaseProduct, which sends each product type to its grant method, while coin packs pay
 * coins through the finance service. A grant method does nothing if its flag is already set;
 * otherwise it saves the flag and raises OnStoreUpdate. Start subscribes to the store service and
 * Destroy unsubscribes.
 */
using System;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.StoreSystem;
using com.brataren.tentenworld.finance.transactions;
using UnityEngine;

public class StoreManager : Provider {
    // KEYS
    const string COIN_DOUBLER_KEY = "has_coin_doubler";
    const string REMOVE_ADS_KEY = "has_remove_ads";
    const string STARTER_PACK_KEY = "has_starter_pack";

    public event EventHandler OnStoreUpdate;

    /// <summary>
    /// These flags are set only by Start and by the grant methods, and nothing here sets them back
    /// to false.
    /// </summary>
    public bool hasCoinDoubler { get; private set; }
    public bool hasRemoveAds { get; private set; }
    public bool hasStarterPack { get; private set; }

    /// <summary>
    /// Once the flag is set, a repeat call does nothing, so the DB write and the update event
    /// happen at most once.
    /// </summary>
    public void OnBuyCoinDoubler() {
        if (hasCoinDoubler) { return; }

        hasCoinDoubler = true;
        ServiceLocator.GetDB().SetBool(COIN_DOUBLER_KEY, true, true);

        if (OnStoreUpdate != null) {
            OnStoreUpdate(this, EventArgs.Empty);
        }
    }

    public void OnBuyRemoveAds() {
        if (hasRemoveAds) { return; }

        hasRemoveAds = true;
        ServiceLocator.GetDB().SetBool(REMOVE_ADS_KEY, true, true);
        // Along with saving the flag, this turns ads off in the settings service.
        ServiceLocator.GetSettings().SetSetting(SettingsType.ADS_ENABLED, false);

        if (OnStoreUpdate != null) {
            OnStoreUpdate(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The starter pack also grants the doubler if it is missing and pays coinReward before saving
    /// its own flag, and a single OnStoreUpdate covers all of it.
    /// </summary>
    public void OnBuyStarterPack(int coinReward) {
        if (hasStarterPack) { return; }

        // The doubler flag is set here directly rather than through OnBuyCoinDoubler, so no
        // separate update event is raised for it.
        if (!hasCoinDoubler) {
            hasCoinDoubler = true;
            ServiceLocator.GetDB().SetBool(COIN_DOUBLER_KEY, true, true);
        }

        ServiceLocator.GetFinance().Reward(Reason.PURCHASE, coinReward);

        hasStarterPack = true;
        ServiceLocator.GetDB().SetBool(STARTER_PACK_KEY, true, true);

        if (OnStoreUpdate != null) {
            OnStoreUpdate(this, EventArgs.Empty);
        }
    }

    void HandleOnPurchaseProduct(Product product) {
        switch (product.type) {
            case ProductType.REMOVE_ADS:
                Debug.Log("On purchase remove ads");
                OnBuyRemoveAds();
                break;
            case ProductType.DOUBLE_COIN:
                Debug.Log("On purchase double coin");
                OnBuyCoinDoubler();
                break;
            case ProductType.STARTER_PACK:
                Debug.Log("On purchase starter pack");
                // The starter pack pays a fixed 3400 coins, while the coin packs below pay
                // product.reward.
                OnBuyStarterPack(3400);
                break;

            // The three coin packs share one path that credits product.reward, and product types
            // not listed here are ignored.
            case ProductType.PACK_MEDIUM:
            case ProductType.PACK_LARGE:
            case ProductType.PACK_XLARGE:
                OnBuyCoins(product.reward);
                break;
        }
    }

    void OnBuyCoins(int coins) {
        ServiceLocator.GetFinance().Reward(Reason.PURCHASE, coins);
    }

    public void Awake() {

    }

    public void Start() {
        // The saved flags are loaded before the purchase handler is attached.
        hasCoinDoubler = ServiceLocator.GetDB().GetBool(COIN_DOUBLER_KEY);
        hasRemoveAds = ServiceLocator.GetDB().GetBool(REMOVE_ADS_KEY);
        hasStarterPack = ServiceLocator.GetDB().GetBool(STARTER_PACK_KEY);

        ServiceLocator.GetStore().OnPurchaseProduct += HandleOnPurchaseProduct;
    }

    /// <summary>
    /// This is an ordinary method, not a Unity message, so the handler is removed only when
    /// something calls it.
    /// </summary>
    public void Destroy() {
        ServiceLocator.GetStore().OnPurchaseProduct -= HandleOnPurchaseProduct;
    }
}
