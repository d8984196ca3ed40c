using System;
using Assets.Scripts.Framework.Services;

namespace Assets.Scripts.Framework.Services.Advertising
{
	// keep track of our ad platform, since we may be running on 4 diferent hardware combos
	public enum AdPlatformType
	{
		MOBILE_IOS,		// this should be the right setting for Phones and Pods
		TABLET_IOS,     // this should be the right setting for iPads and Tabs
		MOBILE_ANDROID, // this should be the right setting for Phones and Pods
		TABLET_ANDROID  // this should be the right setting for Tablets
	}

	/// <summary>
	/// T must be a struct, such as an enum, naming the ad unit. Every call takes the unit it acts
	/// on.
	/// </summary>
	public interface Advertising<T> : Provider where T : struct
	{
		#region Banner ad methods

		bool IsBannerShown();
		void ShowBanner();
		void HideBanner();

		#endregion

		#region Interstitial methods

		/// <summary>
		/// reloadAfterDismiss defaults to false, so a caller that wants the next ad loaded must
		/// pass true or prepare it again.
		/// </summary>
		void ShowInterstitial(T unitType, bool reloadAfterDismiss = false);
		void PrepareInterstitial(T unitType);
		
		bool IsInterstitialLoaded(T unitType);
		bool IsInterstitialLoading(T unitType);
		
		bool CanShowInterstitial(T unitType);

		#endregion
		
		#region Rewarded Video Methods
		
		void EnableRewardedVideo();
		void PrepareRewardedVideo(T adUnitId);
		
		void ShowRewardedVideo(T adUnitId, bool reloadAfterDismiss = false);
		bool IsRewardedVideoLoaded(T unitType);
		bool IsRewardedVideoLoading(T unitType);
		bool CanShowRewardedVideo(T unitType);
		
		#endregion

		#region Listeners
		
		void ResetListeners();
		/// <summary>
		/// onlyOnce defaults to false. Callbacks get both the event and the unit, so one handler
		/// can serve several units.
		/// </summary>
		void AddListener(AdEvent eventType, Action<AdEvent, T> callBack, bool onlyOnce = false);
		void RemoveListener(AdEvent eventType, Action<AdEvent, T> callBack);
		
		#endregion
	}
}
