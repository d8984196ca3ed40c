/*
 * Extends the base purchase tracking: it splits the localized price text into amount and currency,
 * then reports both with the receipt data and signature as an iap event.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.StoreSystem;
using UnityEngine;

public class MergedAndroidStoreAdapter : AndroidStoreAdapter
{
    private static readonly System.Text.RegularExpressions.Regex _REGEX = new System.Text.RegularExpressions.Regex(@"^(\D*)(\d+[.|,]\d+)(\D*)$");

    public MergedAndroidStoreAdapter(Config config) : base(config)
    {
    }

	protected override void TrackPurchase(Product product, Prime31.GooglePurchase transaction)
	{
		base.TrackPurchase(product, transaction);

		var match = _REGEX.Match(product.priceText);

		// A price with no decimal part, such as "100", fails the match, so only the base tracking
		// runs.
		if(!match.Success)
		{
			Debug.LogWarning("[STORE] Invalid price text. Cannot regex.");
			return;
		}

		var amount = match.Groups[2].Value;
		// Currency is the prefix, or the suffix when there is no prefix: "$4.99" gives "$", and
		// "4,99 €" gives " €" with its space.
		var currency = match.Groups[1].Length == 0 ? match.Groups[3].Value : match.Groups[1].Value;

		var parameters = new Dictionary<string, string>();

		parameters.Add("amount", amount);
		parameters.Add("currency", currency);
		parameters.Add("receipt_data", transaction.originalJson);
		parameters.Add("receipt_data_signature", transaction.signature);

		AppLovin.TrackEvent("iap", parameters);
	}
}
