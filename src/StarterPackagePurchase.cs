/*
 * Runs the starter pack purchase for the popup, reports each outcome to analytics and replaces the
 * popup with a result message.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;
using Assets.Scripts.Framework.Services.StoreSystem;
using MenuSystem;

public class StarterPackagePurchase: MonoBehaviour
{
	private IMenuManager menuManager;
	private SendPurchaseAnalytics sendPurchaseAnalytics;

	/// <summary>
	/// Must run before OnBuyStarterPack, which uses both fields set here.
	/// </summary>
	public void SetMenuManager(IMenuManager menuManager)
	{
		this.menuManager = menuManager;
		sendPurchaseAnalytics = new SendPurchaseAnalytics(ProductType.STARTER_PACK);
	}

	public void OnBuyStarterPack()
	{sendPurchaseAnalytics.StarterPackPurchase("startStore");

		LoadingCircle.Show();

		ServiceLocator.GetStore().PurchaseProductWithType(ProductType.STARTER_PACK, product =>
		{
			LoadingCircle.Hide();
			// Hands the purchase to the store manager before the popup is replaced.
			MergedServiceProvider.GetService<StoreManager>().OnBuyStarterPack(3400);

			menuManager.Pop();
			var menu = menuManager.PresentMenu(MenuType.GenericPopup) as GenericPopup;
			// The success text is a format string; its placeholder receives the localized pack
			// name in single quotes.
			menu.infoText.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.NONCONSUMABLE_PURCHASE_SUCCESS), "'" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.STARTER_PACK) + "'");
			menu.ShowSingleButton();

			sendPurchaseAnalytics.SendIAPEvent();
			sendPurchaseAnalytics.StarterPackPurchase("success");
			sendPurchaseAnalytics.SendStoreFunnelEvent("success");

			return true;
			}
			, error =>
			{
			LoadingCircle.Hide();
			sendPurchaseAnalytics.StarterPackPurchase("fail");

			// A cancelled purchase keeps the popup open and is recorded as cancel. Any other error
			// swaps in a generic error popup.
			if(error != StoreError.PURCHASE_CANCELLED)
			{
				menuManager.Pop();
				var menu = menuManager.PresentMenu(MenuType.GenericPopup) as GenericPopup;
				menu.infoText.text = ServiceLocator.GetLocalization().GetString(LocalizationKeys.PURCHASE_ERROR);
				menu.ShowSingleButton();

				sendPurchaseAnalytics.SendStoreFunnelEvent("fail");
			}
			else
			{
				sendPurchaseAnalytics.SendStoreFunnelEvent("cancel");
			}
		}
		);
	}
}
