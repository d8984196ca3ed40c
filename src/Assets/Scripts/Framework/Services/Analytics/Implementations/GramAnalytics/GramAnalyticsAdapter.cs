/*
 * Adapts the GramAnalytics library to the Analytics and Provider interfaces. Start builds a
 * GAConfig and passes it to GA.Init, the two Track methods forward straight to GA, and Awake and
 * Destroy do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using global::GramAnalytics;

namespace Assets.Scripts.Framework.Services.Analytics.Implementations.GramAnalytics
{
    public class GramAnalyticsAdapter : Analytics, Provider
    {
        public const string APPLICATION_IDENTIFIER = "YOUR_APPLICATION_ID";

        public void Awake()
        {
            
        }

        public void Start()
        {
            // User id and IDFA are read once, when Start runs. Each AddToPayload entry takes a
            // function rather than a value, so game state is read each time the payload is
            // evaluated, with "NaN" standing in when a manager or game is missing.
            GAConfig config = new GAConfig()
                .SetApplicationId(APPLICATION_IDENTIFIER)
                .SetApplicationVersion(AppSettings.version)
                .SetMode(global::GramAnalytics.Mode.PROD)
                .SetUserId(ServiceLocator.GetUserService().GetUserID())
                .SetIDFA(ServiceLocator.GetUserService().GetIDFA())
                .AddToPayload("goldBalance", () => {
                    return ServiceLocator.GetFinance().GetBalance().ToString();
                })
                .AddToPayload("parseConfigVersion", () => {
                    ParseManager manager = MergedServiceProvider.GetService<ParseManager>();
                    if (manager == null)
                    {
                        return "NaN";
                    }
                    return manager.configVersion.ToString();
                })
                .AddToPayload("currentLevel", () => 
                {
                    LevelManager manager = MergedServiceProvider.GetService<LevelManager>();
                    if (manager == null)
                    {
                        return "NaN";
                    }
                    return manager.level.ToString();
                })
                .AddToPayload("isOnline", () =>
                {
                    // Any reachability other than NotReachable counts as online, so both carrier
                    // data and a local network give "true".
                    return (Application.internetReachability == NetworkReachability.NotReachable) ? "false" : "true";
                })
                .AddToPayload("game_id", () =>
                {
                    // game_id is reported only while a game is running or a saved game exists.
                    if (GameState.isInGame || SaveManager.HasSavedGame())
                    {
                        return GameState.gameID.ToString();
                    }
                    return "NaN";
                });

            GA.Init(config);

        }

        public void Destroy()
        {
            
        }

        

        public void TrackRevenue(int amount)
        {
            // Revenue is forwarded with null as the second argument.
            GA.TrackRevenue(amount, null);
        }

        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            GA.TrackEvent(eventName, eventData);
        }
    }
}
