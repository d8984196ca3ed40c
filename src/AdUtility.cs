/*
 * Reports an ad request to the located analytics service as an ad_request event carrying the type
 * and unit ID.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;

public class AdUtility
{
	public static void TrackAdEvent(string type, string adUnitID)
	{
		ServiceLocator.GetAnalytics().TrackEvent("ad_request", new Dictionary<string, string> {
			{ "type", type },
			{ "ad_unit_id", adUnitID }
		});
	}
}
