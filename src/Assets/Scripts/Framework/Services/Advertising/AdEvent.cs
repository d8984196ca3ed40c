namespace Assets.Scripts.Framework.Services.Advertising
{
	/// <summary>
	/// What an ad adapter reports to its listeners, for each kind of ad.
	/// </summary>
	public enum AdEvent
	{
		BANNER_SHOWN,
		BANNER_FAILED,
		BANNER_DISMISSED,
		INTERSTITIAL_LOADED,
		INTERSTITIAL_FAILED,
		INTERSTITIAL_SHOWN,
		INTERSTITIAL_DISMISSED,
		INTERSTITIAL_EXPIRED,
		REWARDED_LOADED,
		REWARDED_FAILED,
		REWARDED_FAILED_TO_PLAY,
		REWARDED_SHOWN,
		REWARDED_REWARD_RECEIVED,
		REWARDED_DISMISSED,
		REWARDED_EXPIRED
	}
}
