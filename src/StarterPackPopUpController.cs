/*
 * Drives the starter pack popup through its menu lifecycle. On appear it fills the price texts
 * from the store's starter pack product. If needed, it first fetches products behind a loading
 * circle, and it replaces itself with an error popup when the fetch fails. The model calls
 * PauseGameFromStarterPack when its intro animation ends, and disappearing cancels those
 * animations and restores the time scale. Opening and closing are each tracked as starter_pack
 * events.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.StoreSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StarterPackPopUpController : Popup
{
	[SerializeField] private StarterPackPopUpModel starterPackModel;
	[SerializeField] private StarterPackagePurchase starterPackagePurchase;
	[SerializeField] private string popUpActivationTypeForTrack;

	private void OnEnable()
	{
		// The purchase component also creates its analytics helper here, so this has to run before
		// any buy action.
		starterPackagePurchase.SetMenuManager(_menuManager);
	}

	protected virtual void InitializeModelPopUp()
	{
		var products = ServiceLocator.GetStore().products;
		var starterProduct = products.First(st => st.type == ProductType.STARTER_PACK);

		CreateLocalizedStruct(starterProduct.priceText, starterProduct.currencyText);
	}

	protected virtual void CreateLocalizedStruct(string starterPackPrice, string currency)
	{
		StarterLocalizedTexts discountData = new StarterLocalizedTexts(starterPackPrice, currency);
		starterPackModel.PopulateDiscountedPopUp(discountData, this);
	}

	internal override void OnMenuDidDisappear()
	{
		base.OnMenuDidDisappear();
		TrackPanelClosed();
		// Undoes the pause set by PauseGameFromStarterPack.
		Time.timeScale = 1;
	}

	internal override void OnMenuWillDisappear()
	{
		base.OnMenuWillDisappear();
		// Stopping the tweens before the popup goes keeps their completion callback from pausing
		// the game afterwards.
		starterPackModel.CancelAnimations();
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();

		if(ServiceLocator.GetStore().didFetchProducts)
			InitializeModelPopUp();
	}

	internal override void OnMenuDidAppear()
	{
		base.OnMenuDidAppear();
		TrackPanelOpened();

		var store = ServiceLocator.GetStore();

		if(!store.didFetchProducts || store.isFetchingProducts)
		{
			LoadingCircle.Show();
			store.FetchProducts(success =>
			{
				LoadingCircle.Hide();

				if(!success)
				{
					_menuManager.Pop();

					var menu = _menuManager.PresentMenu(MenuType.GenericPopup) as GenericPopup;
					menu.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.STORE_FETCH_ERROR);
					menu.ShowSingleButton();

					ServiceLocator.GetAnalytics().TrackEvent("starter_pack", new Dictionary<string, string>
					{
						{ "type", "fetchFail" },
					});

					return;
				}

				InitializeModelPopUp();
			});
		}
	}

	protected virtual void TrackPanelOpened()
	{
		ServiceLocator.GetAnalytics().TrackEvent("starter_pack", new Dictionary<string, string>
		{
			{ "type", popUpActivationTypeForTrack },
		});
	}

	protected virtual void TrackPanelClosed()
	{
		ServiceLocator.GetAnalytics().TrackEvent("starter_pack", new Dictionary<string, string>
		{
			{ "type", "closed" },
		});
	}

	public void PauseGameFromStarterPack()
	{
		// Pauses only while this popup is still the active menu, because the callback can arrive
		// after another menu is shown.
		if (_menuManager.activeMenu == this)
		{
			Time.timeScale = 0;
		}
	}
}
