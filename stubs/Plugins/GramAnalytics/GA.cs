// Stands in for the GramAnalytics SDK (GA, GAConfig, SceneAdapter): there is no analytics server here, so
// each tracked event or revenue is written to the log with its payload and kept in GA.Sent.
using System;
using System.Collections.Generic;
using System.Linq;
using GramAnalytics;
using UnityEngine;

namespace GramAnalytics
{
    public enum Mode
    {
        PROD
    }

    public class GAConfig
    {
        internal string applicationId, applicationVersion, userId, idfa;
        internal Mode mode;
        internal readonly Dictionary<string, Func<string>> payload = new Dictionary<string, Func<string>>();

        public GAConfig SetApplicationId(string id) { applicationId = id; return this; }
        public GAConfig SetApplicationVersion(string version) { applicationVersion = version; return this; }
        public GAConfig SetMode(Mode mode) { this.mode = mode; return this; }
        public GAConfig SetUserId(string userId) { this.userId = userId; return this; }
        public GAConfig SetIDFA(string idfa) { this.idfa = idfa; return this; }

        /// <summary>The value is computed each time an event is sent.</summary>
        public GAConfig AddToPayload(string key, Func<string> value) { payload[key] = value; return this; }
    }

    /// <summary>Receives the app's pause and resume (Unity's message, or one forwarded with SendMessage).</summary>
    public class SceneAdapter : MonoBehaviour
    {
        private void OnApplicationPause(bool isPaused)
        {
            Debug.Log("[GA] Session " + (isPaused ? "paused" : "resumed"));
        }
    }
}

public static class GA
{
    /// <summary>Each event sent: its name and its data together with the config's payload.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Sent = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static GAConfig config { get; private set; } = new GAConfig();

    public static void Init(GAConfig config)
    {
        GA.config = config;
        var adapter = new GameObject("GramAnalytics");
        UnityEngine.Object.DontDestroyOnLoad(adapter);
        adapter.AddComponent<SceneAdapter>();
        Debug.Log("[GA] Init " + config.applicationId + " " + config.applicationVersion + " (" + config.mode + "), user " + config.userId);
    }

    public static void TrackRevenue(int amount, Dictionary<string, string> eventData)
    {
        var data = new Dictionary<string, string>(eventData ?? new Dictionary<string, string>()) { { "amount", amount.ToString() } };
        Send("revenue", data);
    }

    public static void TrackEvent(string eventName, Dictionary<string, string> eventData)
    {
        Send(eventName, new Dictionary<string, string>(eventData ?? new Dictionary<string, string>()));
    }

    private static void Send(string name, Dictionary<string, string> data)
    {
        foreach (var p in config.payload.Where(p => !data.ContainsKey(p.Key)))
            data[p.Key] = p.Value();
        Sent.Add(new KeyValuePair<string, Dictionary<string, string>>(name, data));
        Debug.Log("[GA] " + name + " {" + string.Join(", ", data.Select(d => d.Key + ": " + d.Value)) + "}");
    }
}
