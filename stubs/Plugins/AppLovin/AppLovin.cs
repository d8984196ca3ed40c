// Stands in for the AppLovin Unity plug-in: a rewarded interstitial loads a few frames after it is asked
// for, shows, rewards and closes by itself; events reach the listener object named by SetUnityAdListener
// through SendMessage("onAppLovinEventReceived"), as the SDK sends them. Shown ads and tracked events are kept.
// With "rewarded" in the env var AD_NO_FILL there is no ad to fill: loads answer LOADFAILED.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    private const int LOAD_FRAMES = 3, SHOW_FRAMES = 5;

    /// <summary>One entry per rewarded interstitial shown.</summary>
    public static readonly List<string> Shown = new List<string>();
    /// <summary>Events passed to TrackEvent, with their parameters.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    private static string _listener;
    private static bool _rewardedLoaded;

    /// <summary>No server checks the key here.</summary>
    public static void SetSdkKey(string sdkKey)
    {
    }

    public static void InitializeSdk()
    {
        Debug.Log("[AppLovin] SDK initialized");
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        _listener = gameObjectName;
    }

    public static void LoadRewardedInterstitial()
    {
        SdkCallbacks.After(LOAD_FRAMES, () =>
        {
            _rewardedLoaded = !MoPub.NoFill("rewarded");
            Send(_rewardedLoaded ? "LOADEDREWARDED" : "LOADFAILED");
        });
    }

    public static void ShowRewardedInterstitial()
    {
        if (!_rewardedLoaded)
        {
            SdkCallbacks.After(1, () => Send("LOADFAILED"));
            return;
        }
        _rewardedLoaded = false;
        Shown.Add("rewarded interstitial");
        Debug.Log("[AppLovin] Showing rewarded interstitial");
        SdkCallbacks.After(1, () => Send("VIDEOBEGAN"));
        SdkCallbacks.After(1 + SHOW_FRAMES, () =>
        {
            Send("VIDEOSTOPPED");
            Send("REWARDAPPROVEDINFO|1|coins");
            Send("HIDDENREWARDED");
        });
    }

    public static void TrackEvent(string eventName, Dictionary<string, string> parameters)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        Debug.Log("[AppLovin] Event " + eventName + (parameters == null ? "" : " " + string.Join(", ", parameters)));
    }

    private static void Send(string ev)
    {
        var listener = _listener == null ? null : GameObject.Find(_listener);
        if (listener != null)
            listener.SendMessage("onAppLovinEventReceived", ev, SendMessageOptions.DontRequireReceiver);
    }
}
