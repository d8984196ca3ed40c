/*
 * Fans each lifecycle and tracking call out to every Analytics implementation in the list, in list
 * order, so callers deal with a single Analytics service. The list is kept as passed to the
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics
{
    class AnalyticsProxy : Analytics, Provider
    {
        public List<Analytics> implementations { get; private set; }
        public AnalyticsProxy(List<Analytics> implementations)
        {
            this.implementations = implementations;
        }
        public void Awake()
        {
            foreach (Analytics implementation in implementations)
            {
                implementation.Awake();
            }
        }

        public void Start()
        {
            foreach (Analytics implementation in implementations)
            {
                implementation.Start();
            }
        }

        public void Destroy()
        {
            foreach (Analytics implementation in implementations)
            {
                implementation.Destroy();
            }
        }

        /// <summary>
        /// If an implementation throws, the implementations after it in the list are not called for
        /// that call.
        /// </summary>
        public void TrackRevenue(int amount)
        {
            foreach (Analytics implementation in implementations)
            {
                implementation.TrackRevenue(amount);
            }
        }

        /// <summary>
        /// eventData is passed on as given, including null, to every implementation.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            foreach (Analytics implementation in implementations)
            {
                implementation.TrackEvent(eventName, eventData);
            }
        }
    }
}
