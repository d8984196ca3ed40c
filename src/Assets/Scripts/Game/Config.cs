using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.CPReporting;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.ABTesting;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.Analytics.Implementations.GramAnalytics;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.GameConfig;
using Assets.Scripts.Framework.Services.HiScore;
using Assets.Scripts.Framework.Services.UserService;
using Assets.Script.Framework.Services.Finance;
using Assets.Script.Framework.Services.VerifyPurchase;
using com.brataren.analytics;

namespace Assets.Scripts.Game
{
	/// <summary>
	/// Boots ServiceLocator with every service, once per process; later calls (each scene's entry
	/// calls it) do nothing. Boot awakes each service as it is added, so the order below matters:
	/// the DB comes first (User and GameService read it in Awake), and Settings before the
	/// services whose Start reads it (Localization, Audio, Advertising).
	/// Environment: AB_TEST_URL is the A/B test server's base URL (unset or empty: no test is
	/// requested), AB_TEST_APP_ID the app's id there.
	/// </summary>
	public static class Config
	{
		private const string AB_TEST_URL_SETTING = "AB_TEST_URL";
		private const string AB_TEST_APP_ID_SETTING = "AB_TEST_APP_ID";
		private const string AB_TEST_APP_ID = "YOUR_AB_TEST_APP_ID";
		private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

		/// <summary>
		/// The languages with a file under Resources/Localization.
		/// </summary>
		private static readonly Language[] LANGUAGES = { Language.DE, Language.EN, Language.ES, Language.FR, Language.IT, Language.PT_BR, Language.RU, Language.TR };

		private static readonly Dictionary<AdPlatformType, Dictionary<MoPubAdUnits, string>> AD_UNIT_IDS = new Dictionary<AdPlatformType, Dictionary<MoPubAdUnits, string>>
		{
			{ AdPlatformType.MOBILE_ANDROID, new Dictionary<MoPubAdUnits, string>
				{
					{ MoPubAdUnits.BANNER, "YOUR_BANNER_AD_UNIT_ID" },
					{ MoPubAdUnits.INTERSTITIAL, "YOUR_INTERSTITIAL_AD_UNIT_ID" },
					{ MoPubAdUnits.INTERSTITIAL_NO_VID, "YOUR_INTERSTITIAL_NO_VIDEO_AD_UNIT_ID" },
					{ MoPubAdUnits.REWARDED_VID, "YOUR_REWARDED_VIDEO_AD_UNIT_ID" }
				}
			}
		};

		public static void Initialize()
		{
			if (ServiceLocator.isBooted)
			{
				return;
			}

			string abTestURL = Environment.GetEnvironmentVariable(AB_TEST_URL_SETTING);
			string abTestAppID = Environment.GetEnvironmentVariable(AB_TEST_APP_ID_SETTING);
			MergedStoreConfig storeConfig = new MergedStoreConfig();

			ServiceLocator.Boot(new Dictionary<Service, Provider>
			{
				{ Service.DB, new PlayerPrefsDB() },
				{ Service.Analytics, new AnalyticsProxy(new List<Analytics> { new GramAnalyticsAdapter(), new AdjustAndroidAdapter() }) },
				{ Service.Settings, new SettingsProvider() },
				{ Service.Localization, new LocalizationProvider(LANGUAGES, typeof(LocalizationKeys)) },
				{ Service.Audio, new AudioProvider() },
				{ Service.Facebook, new FacebookProvider() },
				{ Service.HighScore, new HSProvider() },
				{ Service.Advertising, new MoPubAdapter<MoPubAdUnits>(AD_UNIT_IDS, MoPubAdUnits.BANNER, true,
					new[] { MoPubAdUnits.INTERSTITIAL, MoPubAdUnits.INTERSTITIAL_NO_VID }, new[] { MoPubAdUnits.REWARDED_VID }) },
				{ Service.Store, new MergedAndroidStoreAdapter(storeConfig) },
				{ Service.User, new UserProvider() },
				{ Service.ABTest, new GABTesting(abTestURL, string.IsNullOrEmpty(abTestAppID) ? AB_TEST_APP_ID : abTestAppID,
					() => !string.IsNullOrEmpty(abTestURL), Configuration.IsVariantValid) },
				{ Service.GameConfig, new GameConfigProvider() },
				{ Service.Notification, new NotificationProvider() },
				{ Service.GameService, new GooglePlayServicesProvider(LEADERBOARD_ID) },
				{ Service.Finance, new FinanceProvider() },
				{ Service.VideoAD, new AppLovinAdapter() },
				{ Service.Verification, new VerifyPurchaseProvider(storeConfig.GOOGLE_STOREKEY) },
				{ Service.Achievement, new DummyAchievementProvider() },
				{ Service.Challenge, new ChallengeProvider() },
				{ Service.CPReporting, new UnityGamePerf(AppSettings.version) }
			});
		}
	}
}
