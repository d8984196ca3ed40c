/*
 * Builds analytics events for a single store product type: starter pack steps, store funnel steps
 * and purchases.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using UnityEngine;

public class SendPurchaseAnalytics
{
    private int productType;

    public SendPurchaseAnalytics(int productType)
    {
        this.productType = productType;
    }

    public void StarterPackPurchase(string type)
    {
        ServiceLocator.GetAnalytics().TrackEvent("starter_pack", new Dictionary<string, string>
        {
            {"type", type},
        });
    }

	public void SendIAPEvent()
	{
		var db = ServiceLocator.GetDB();
		// Defaults to true, so the first report is flagged as first; the flag is cleared after the
		// event below.
		bool isFirst = db.GetBool("is_first_purchase", true);

		// First throws if the store lists no product of this type.
		var storeProduct = ServiceLocator.GetStore().products.First(p => p.type == productType);

		// Amount is sent in hundredths: a default price of 4.99 becomes "499".
		ServiceLocator.GetAnalytics().TrackEvent("iap", new Dictionary<string, string>
		{
			{"isFirst", isFirst ? "true" : "false"},
			{"amount", Mathf.RoundToInt(storeProduct.defaultPrice * 100).ToString()},
			{"item", storeProduct.id},
        });

		if(isFirst)
		{
			db.SetBool("is_first_purchase", false, true);
		}
	}

	public void SendStoreFunnelEvent(string eventType)
	{
		ServiceLocator.GetAnalytics().TrackEvent("store_funnel", new Dictionary<string, string>
		{
			{"type", eventType},
			{"screen", "main"},
		});
	}
}
