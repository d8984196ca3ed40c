using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Analytics;
using UnityEngine;

namespace com.brataren.analytics
{
    /// <summary>
    /// The Adjust slot of the analytics proxy on Android; retention events go only here. No Adjust
    /// SDK is in the game, so events are written to the analytics log.
    /// </summary>
    public class AdjustAndroidAdapter : Analytics
    {
        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void TrackRevenue(int amount)
        {
            Debug.Log("[Adjust] revenue " + amount);
        }

        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            Debug.Log("[Adjust] event " + eventName + (eventData == null ? string.Empty : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
