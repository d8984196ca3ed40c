/*
 * Drives the store screen: it shows prices and rewards for three coin packs and two one-time
 * items, runs purchases through the store service, and reports each step to analytics. Every
 * purchase follows the same path: show a loading circle, call PurchaseProductWithType with a
 * success and an error callback, and on success grant the item, pop this menu, present a result
 * menu and send an IAP event and a funnel event. Labels are filled from the store's fetched
 * product list, so UpdatePrices runs only once products exist, on appear or after a fetch. The
 * panel's offsetMax is animated with LeanTween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.StoreSystem;
using Assets.Scripts.Framework.Services.AudioService;
using Dictionary = System.Collections.Generic.Dictionary<string, string>;
using Reason = com.brataren.tentenworld.finance.transactions.Reason;

public class StoreMenu : ExpandingMenu
{
    public Button coinDoublerButton;
    public Button removeAdsButton;
    public Text coinDoublerPriceText;
    public Text removeAdsPriceText;
    public Text xlargePackRewardText;
    public Text xlargePackPriceText;
    public Text mediumPackRewardText;
    public Text mediumPackPriceText;
    public Text largePackRewardText;
    public Text largePackPriceText;
     
    /// <summary>
    /// Each click logs itemClicked before the store call; the funnel then ends with success, fail
    /// or cancel, depending on which callback runs.
    /// </summary>
    public void OnBuyCoinDoubler()
    {
        SendStoreFunnelEvent("itemClicked");
        LoadingCircle.Show();
        ServiceLocator.GetStore().PurchaseProductWithType(StoreType.COIN_DOUBLER, 
            (product) => {
                LoadingCircle.Hide();                
                // Ownership is recorded before the menu pops, so the UpdatePrices call below sees
                // hasCoinDoubler as true and disables the button.
                MergedServiceProvider.GetService<StoreManager>().OnBuyCoinDoubler();
                
                _menuManager.Pop();
                GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                // The localized success text is a format string whose placeholder receives the
                // localized item name wrapped in single quotes.
                popup.infoText.text = string.Format(
                    ServiceLocator.GetLocalization().GetString(LocalizationKeys.NONCONSUMABLE_PURCHASE_SUCCESS),
                    "'" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.COIN_DOUBLER) + "'"
                ); 
                popup.ShowSingleButton();

                SendIAPEvent(StoreType.COIN_DOUBLER);
                SendStoreFunnelEvent("success");

                UpdatePrices();
                return true;
            }, 
            (error) => {
                LoadingCircle.Hide();

                // A user cancel shows no popup and is logged as cancel; any other StoreError shows
                // the generic purchase error and is logged as fail.
                if (error != StoreError.PURCHASE_CANCELLED) {
                    GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                    popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.PURCHASE_ERROR);
                    popup.ShowSingleButton();

                    SendStoreFunnelEvent("fail");
                } else {
                    SendStoreFunnelEvent("cancel");
                }
            }
        );
    }

    /// <summary>
    /// Same flow as the coin doubler, but records ad removal as owned, so UpdatePrices disables its
    /// button.
    /// </summary>
    public void OnBuyRemoveAds()
    {
        SendStoreFunnelEvent("itemClicked");
        LoadingCircle.Show();
        ServiceLocator.GetStore().PurchaseProductWithType(StoreType.REMOVE_ADS, 
            (product) => {
                LoadingCircle.Hide();                
                MergedServiceProvider.GetService<StoreManager>().OnBuyRemoveAds();
                
                _menuManager.Pop();
                GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                popup.infoText.text = string.Format(
                    ServiceLocator.GetLocalization().GetString(LocalizationKeys.NONCONSUMABLE_PURCHASE_SUCCESS),
                    "'" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.REMOVE_ADS) + "'"
                );       
                popup.ShowSingleButton();
                
                SendIAPEvent(StoreType.REMOVE_ADS);
                SendStoreFunnelEvent("success");

                UpdatePrices();
                return true;
            },
            (error) => {
                LoadingCircle.Hide();

                if (error != StoreError.PURCHASE_CANCELLED) {
                    GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                    popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.PURCHASE_ERROR);
                    popup.ShowSingleButton();

                    SendStoreFunnelEvent("fail");
                } else {
                    SendStoreFunnelEvent("cancel");
                }                
            }
        );
    }

    /// <summary>
    /// type is compared with Product.type by the store and by SendIAPEvent, so it must name a
    /// product in the fetched list, or the First lookup in SendIAPEvent throws.
    /// </summary>
    public void OnBuyCoins(int type)
    {
        SendStoreFunnelEvent("itemClicked");
        LoadingCircle.Show();
        ServiceLocator.GetStore().PurchaseProductWithType(type, 
            (product) => {
                LoadingCircle.Hide();

                var reward = product.reward;
                // The coin amount comes from the purchased product, and the same number is shown
                // in the reward menu: a pack with reward 500 credits 500 and displays 500.
                ServiceLocator.GetFinance().Reward(Reason.PURCHASE, reward);

                _menuManager.Pop();
                // Coin packs present the Reward menu instead of GenericPopup and play the coin
                // sound; no price refresh follows here.
                RewardMenu menu = _menuManager.PresentMenu(MenuSystem.MenuType.Reward) as RewardMenu;
                menu.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.COIN_PURCHASE_SUCCESS);
                menu.priceText.text = reward.ToString();
                
                SendIAPEvent(type);
                SendStoreFunnelEvent("success");

                ServiceLocator.GetAudio().PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.GAIN_COIN);
                return true;
            }, 
            (error) => {
                LoadingCircle.Hide();

                if (error != StoreError.PURCHASE_CANCELLED) {
                    GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                    popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.PURCHASE_ERROR);
                    popup.ShowSingleButton();

                    SendStoreFunnelEvent("fail");
                } else {
                    SendStoreFunnelEvent("cancel");
                }
            }
        );
    }
    
    public void OnClose()
    {
        Close();
    }

    internal override void OnMenuWillAppear() 
    {
        base.OnMenuWillAppear();        
        // Fills the labels before the menu shows when products are already available; otherwise
        // OnMenuDidAppear fetches them.
        if(ServiceLocator.GetStore().didFetchProducts)
        {
            UpdatePrices();
        }
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();

        Store store = ServiceLocator.GetStore();
        // A fetch is requested when no list exists yet or one is still running; on failure the
        // store menu is popped and replaced by an error popup, logged as fail.
        if(!store.didFetchProducts || store.isFetchingProducts)
        {
            LoadingCircle.Show();
            store.FetchProducts(
                (success) => {
                    LoadingCircle.Hide();
                    if(!success) {
                        _menuManager.Pop();
                        GenericPopup popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
                        popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.STORE_FETCH_ERROR);
                        popup.ShowSingleButton();

                        SendStoreFunnelEvent("fail");
                    } else {
                        UpdatePrices();
                    }
                }
            );
        }

        // storeOpen is logged as soon as the menu appears, before any fetch finishes.
        SendStoreFunnelEvent("storeOpen");
    }

    /// <summary>
    /// Each label comes from the first product of the matching type; Enumerable.First throws
    /// InvalidOperationException when a type is missing, so the fetched list must hold all five.
    /// Price labels join priceText and currencyText with no separator.
    /// </summary>
    private void UpdatePrices()
    {
        Product[] products = ServiceLocator.GetStore().products;
        
        Product mediumPackProduct = System.Linq.Enumerable.First(products, st => st.type == ProductType.PACK_MEDIUM);
        mediumPackRewardText.text = mediumPackProduct.reward.ToString();
        mediumPackPriceText.text = mediumPackProduct.priceText + mediumPackProduct.currencyText;

        Product largePackProduct = System.Linq.Enumerable.First(products, st => st.type == ProductType.PACK_LARGE);
        largePackRewardText.text = largePackProduct.reward.ToString();
        largePackPriceText.text = largePackProduct.priceText + largePackProduct.currencyText;
        
        Product xlargePackProduct = System.Linq.Enumerable.First(products, st => st.type == ProductType.PACK_XLARGE);
        xlargePackRewardText.text = xlargePackProduct.reward.ToString();
        xlargePackPriceText.text = xlargePackProduct.priceText + xlargePackProduct.currencyText;

        // An item already owned keeps its price label filled, but its button is disabled.
        this.coinDoublerButton.interactable = !MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler;
        this.removeAdsButton.interactable = !MergedServiceProvider.GetService<StoreManager>().hasRemoveAds;

        Product coinDobuler = System.Linq.Enumerable.First(products, st => st.type == StoreType.COIN_DOUBLER);
        Product removeAdsProduct = System.Linq.Enumerable.First(products, st => st.type == StoreType.REMOVE_ADS);

        this.coinDoublerPriceText.text = coinDobuler.priceText + coinDobuler.currencyText;
        this.removeAdsPriceText.text = removeAdsProduct.priceText + removeAdsProduct.currencyText;
    }

    /// <summary>
    /// Both sizes return the panel's current offsetMax, so Animate receives the same start and end
    /// values.
    /// </summary>
    protected override Vector2 GetExtendedSize()
    {
        return this._rectTransform.offsetMax;
    }

    protected override Vector2 GetClosedSize()
    {
        return this._rectTransform.offsetMax;
    }

    /// <summary>
    /// Two tweens run side by side, one on the x and one on the y of offsetMax, both easeInCubic
    /// over the same duration. Each completion snaps its axis to _extendedSize, and only the y
    /// tween calls onComplete, so the caller is notified once.
    /// </summary>
    protected override void Animate(Vector2 initialSize, Vector2 finalSize, float duration, System.Action onComplete)
    {
        LeanTween.value(this.gameObject, 
            (float value) => {
                this._rectTransform.offsetMax = new Vector2(value, this._rectTransform.offsetMax.y);
            },
            initialSize.x,
            finalSize.x,
            duration
        ).setOnComplete(() => {
            this._rectTransform.offsetMax = new Vector2(this._extendedSize.x, this._rectTransform.offsetMax.y);
        }).setEase(LeanTweenType.easeInCubic);

        LeanTween.value(this.gameObject, 
            (float value) => {
                this._rectTransform.offsetMax = new Vector2(this._rectTransform.offsetMax.x, value);
            },
            initialSize.y,
            finalSize.y,
            duration
        ).setOnComplete(() => {
            this._rectTransform.offsetMax = new Vector2(this._rectTransform.offsetMax.x, this._extendedSize.y);
            onComplete();
        }).setEase(LeanTweenType.easeInCubic);
    }

    private void SendIAPEvent(int productType)
    {
        DB playerDB = ServiceLocator.GetDB();
        // The flag defaults to true when never stored, so the first tracked purchase reports
        // isFirst true and clears the flag; later purchases report false.
        bool isFirst = playerDB.GetBool("is_first_purchase", true);
        Product product = System.Linq.Enumerable.First(ServiceLocator.GetStore().products, p => p.type == productType);
        // amount is defaultPrice in hundredths, rounded to an int: 1.99 becomes 199.
        ServiceLocator.GetAnalytics().TrackEvent("iap", new Dictionary{
            {"isFirst", isFirst ? "true" : "false"},
            {"amount",  Mathf.RoundToInt(product.defaultPrice * 100).ToString()},
            {"item", product.id}
        });

        if(isFirst) {
            playerDB.SetBool("is_first_purchase", false, true);
        }
    }

    private void SendStoreFunnelEvent(string type)
    {
        // Every funnel event carries screen main; type holds the step name, such as itemClicked,
        // storeOpen, success, fail or cancel.
        ServiceLocator.GetAnalytics().TrackEvent("store_funnel", new Dictionary{
            {"type", type},
            {"screen", "main"}
        });
    }
}
