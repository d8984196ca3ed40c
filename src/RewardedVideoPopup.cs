/*
 * Offers two ways to get more coins: watching a rewarded video through RewardedVideoManager, whose
 * duration is shown in hours, or buying the permanent coin doubler. Successful paths and
 * non-cancel errors pop this popup, and errors present a GenericPopup with a localized message.
 * Outcomes are reported through RewardedVideoManager.TrackEvent.
 */
using Assets.Scripts.Framework.Services;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services.StoreSystem;
using System;
using System.Collections.Generic;

public class RewardedVideoPopup : Popup
{
	public Text Permanent2xInfo;
	public Button Permanent2xButton;
	public Text Price;
	public Text InfoText;

	public override void OnClose()
	{
		base.OnClose();
		RewardedVideoManager.TrackEvent("cancel");
	}

	public void OnWatch()
	{
		var manager = MergedServiceProvider.GetService<RewardedVideoManager>();

		if(manager.isVideoAvailable)
		{
			// A "restart" event is tracked before "videoStarted" when a reward is already active.
			if(manager.hasActiveRerward)
			{
				RewardedVideoManager.TrackEvent("restart");
			}

			RewardedVideoManager.TrackEvent("videoStarted");
			manager.ShowVideo(() =>
			{
				// The popup is popped only after the video's completion callback runs.
				_menuManager.Pop();
				RewardedVideoManager.TrackEvent("videoEnded");
			});
		}
		else
		{
			_menuManager.Pop();

			var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
			popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.NO_VIDEOS_AVAILABLE);
			popup.ShowSingleButton();

			RewardedVideoManager.TrackEvent("noVideoAvailable");
		}
	}

	public void OnBuyCoinDoubler()
	{
		LoadingCircle.Show();
		ServiceLocator.GetStore().PurchaseProductWithType(StoreType.COIN_DOUBLER, (product) =>
		{
			LoadingCircle.Hide();

			// The doubler is recorded before UpdateIAPUI runs, so that call disables the buy
			// button.
			MergedServiceProvider.GetService<StoreManager>().OnBuyCoinDoubler();

			_menuManager.Pop();

			var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
			popup.infoText.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.NONCONSUMABLE_PURCHASE_SUCCESS), "'" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.COIN_DOUBLER) + "'");
			popup.ShowSingleButton();

			RewardedVideoManager.TrackEvent("purchaseSuccess");
			SendIAPEvent(StoreType.COIN_DOUBLER);
			UpdateIAPUI();

			return true;
		}, (error) =>
		{
			LoadingCircle.Hide();

			// A cancelled purchase leaves this popup open; other errors replace it with an error
			// popup. "purchaseFail" is tracked in both cases.
			if(error != StoreError.PURCHASE_CANCELLED)
			{
				_menuManager.Pop();

				var popup = _menuManager.PresentMenu(MenuSystem.MenuType.GenericPopup) as GenericPopup;
				popup.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.PURCHASE_ERROR);
				popup.ShowSingleButton();
			}

			RewardedVideoManager.TrackEvent("purchaseFail");
		});
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();

		// duration is in seconds; 7200 gives "2", 1800 gives "0.5", and anything under 0.05 hours
		// formats as "0" with "0.#".
		var timespan = new TimeSpan(0, 0, MergedServiceProvider.GetService<RewardedVideoManager>().duration);
		InfoText.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.WATCH_A_VIDEO_TO_DOUBLE_COINS), timespan.TotalHours.ToString("0.#"));

		// only refresh UI if IAP products available
		if(ServiceLocator.GetStore().didFetchProducts)
		{
			UpdateIAPUI();
		}
	}

	void UpdateIAPUI()
	{
		var products = ServiceLocator.GetStore().products;
		// First throws if no coin doubler product is listed, so this runs only once products are
		// fetched or after a purchase succeeds.
		var doubler = products.First((st) => st.type == StoreType.COIN_DOUBLER);

		Price.text = doubler.priceText + doubler.currencyText;

		if(MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler)
		{
			// Only disables the button; nothing here re-enables it.
			Permanent2xButton.interactable = false;
		}
	}

	void SendIAPEvent(int productType)
	{
		var db = ServiceLocator.GetDB();
		// Defaults to true, so the first purchase event reports isFirst "true" and then clears the
		// stored flag.
		var isFirst = db.GetBool("is_first_purchase", true);

		var analyticsProduct = ServiceLocator.GetStore().products.First((Product p) => p.type == productType);
		// amount is the default price in hundredths, rounded: a price of 2.99 gives "299".
		ServiceLocator.GetAnalytics().TrackEvent("iap",
												 new Dictionary<string, string>() { { "isFirst", isFirst ? "true" : "false" }, { "amount", Mathf.RoundToInt(analyticsProduct.defaultPrice * 100).ToString() }, { "item", analyticsProduct.id } });

		if(isFirst)
		{
			db.SetBool("is_first_purchase", false, true);
		}
	}
}
