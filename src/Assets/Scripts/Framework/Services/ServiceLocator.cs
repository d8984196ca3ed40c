/*
 * Keeps one provider object per Service key in a static registry that is filled once by Boot and
 * read through typed getters. Boot registers each passed provider and calls Awake on it as it is
 * added. It then calls Start on every registered provider and only after that marks the locator
 * booted, so any later Boot call has no effect. Each getter goes through GetService, which casts
 * the stored Provider to the requested type and throws if the key is missing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.ABTesting;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.StoreSystem;
using Assets.Scripts.Framework.Services.UserService;
using Assets.Scripts.Framework.Services.GameConfig;
using Assets.Script.Framework.Services.VerifyPurchase;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.HiScore;

namespace Assets.Scripts.Framework.Services
{
    public static class ServiceLocator
    {

        /// <summary>
        /// Boot, GetService and Destroy all share this dictionary, and each Service key holds at
        /// most one provider.
        /// </summary>
        static readonly Dictionary<Service, Provider> serviceDict = new Dictionary<Service, Provider>();

        /// <summary>
        /// This becomes true only after every Awake and Start call has finished. If Boot throws
        /// partway, it stays false while the providers already added stay in the dictionary.
        /// </summary>
        public static bool isBooted { get; private set; }

        public static void Boot(Dictionary<Service, Provider> services)
        {
            //if already booted do nothing
            if (isBooted)
            {
                // A repeat call ignores its argument entirely, so the services from the first
                // successful call are final.
                return;
            }

            //go thru passed services
            foreach (var service in services)
            {
                //if service is alrdy defined
                //this could have been happened if we organize Boot functions incorrect
                if (serviceDict.ContainsKey(service.Key))
                {
                    // Keys within one passed dictionary are unique, so this can only fire for
                    // entries left behind by an earlier Boot that threw before isBooted was set.
                    throw new Exception("Service already loaded for: " + service.Key);
                }

                //add to services
                serviceDict.Add(service.Key, service.Value);

                //awake(called once) for every service
                service.Value.Awake();
            }

            //start(called once) for every service
            StartServices();

            //booted
            isBooted = true;
        }

        /// <summary>
        /// This runs after every provider has been added and awakened, so a provider's Start can
        /// look up any registered service.
        /// </summary>
        static void StartServices()
        {
            foreach (KeyValuePair<Service, Provider> service in serviceDict)
            {
                service.Value.Start();
            }
        }

        #region Getters for every service

        public static AchievementService GetAchievement()
        {
            return GetService<AchievementService>(Service.Achievement);
        }

        public static Assets.Scripts.Framework.Services.GameConfig.GameConfig GetGameConfig()
        {
            return GetService<Assets.Scripts.Framework.Services.GameConfig.GameConfig>(Service.GameConfig);
        }

        public static Notification GetNotification()
        {
            return GetService<Notification>(Service.Notification);
        }

        public static GameService GetGameService()
        {
            return GetService<GameService>(Service.GameService);
        }

        public static VideoAD GetVideoAD()
        {
            return GetService<VideoAD>(Service.VideoAD);
        }

        public static DB GetDB()
        {
            return GetService<DB>(Service.DB);
        }

        public static Assets.Scripts.Framework.Services.ABTesting.ABTesting GetABTesting()
        {
            return GetService<Assets.Scripts.Framework.Services.ABTesting.ABTesting>(Service.ABTest);
        }

        public static Assets.Scripts.Framework.Services.Analytics.Analytics GetAnalytics()
        {
            return GetService<Assets.Scripts.Framework.Services.Analytics.Analytics>(Service.Analytics);
        }

        public static Settings GetSettings()
        {
            return GetService<Settings>(Service.Settings);
        }

        public static Audio GetAudio()
        {
            return GetService<Audio>(Service.Audio);
        }

        public static Localization GetLocalization()
        {
            return GetService<Localization>(Service.Localization);
        }

        public static Challenge GetChallenge()
        {
            return GetService<Challenge>(Service.Challenge);
        }

        public static HighScore GetHighScore()
        {
            return GetService<HighScore>(Service.HighScore);
        }

        /// <summary>
        /// The stored provider must be exactly the MoPubAdUnits instantiation of Advertising, or
        /// the cast in GetService fails.
        /// </summary>
        public static Assets.Scripts.Framework.Services.Advertising.Advertising<MoPubAdUnits> GetAdvertising()
        {
            return GetService<Assets.Scripts.Framework.Services.Advertising.Advertising<MoPubAdUnits>>(Service.Advertising);
        }

        public static Finance GetFinance()
        {
            return GetService<Finance>(Service.Finance);
        }
            
        public static Store GetStore()
        {
            return GetService<Store>(Service.Store);
        }

        public static User GetUserService()
        {
            return GetService<User>(Service.User);
        }

        public static VerifyPurchase GetVerification()
        {
            return GetService<VerifyPurchase>(Service.Verification);
        }

        /// <summary>
        /// The key check comes first, so a missing key gives the "not ready" exception. A provider
        /// of the wrong type under a key throws on the cast instead.
        /// </summary>
        private static T GetService<T>(Service serviceType)
        {
            //if service is not defined
            if (!serviceDict.ContainsKey(serviceType))
            {
                // This message covers both a call made before Boot and a key that was never passed
                // to Boot.
                throw new Exception("Service(" + serviceType + ") not ready.");
            }

            //get service
            return (T)serviceDict[serviceType];
        }

        #endregion

        public static void Destroy()
        {
            // Providers are destroyed in dictionary order but not removed, and isBooted is not
            // reset. Getters still return the destroyed providers, and Boot stays a no-op.
            foreach (KeyValuePair<Service, Provider> service in serviceDict)
            {
                service.Value.Destroy();
            }
        }

        public static Assets.Scripts.Framework.Services.Facebook.Facebook GetFacebook()
        {
            return GetService<Assets.Scripts.Framework.Services.Facebook.Facebook>(Service.Facebook);
        }
    }
}
