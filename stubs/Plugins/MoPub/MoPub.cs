// Stands in for the MoPub Unity SDK (MoPub, MoPubManager events): banners, interstitials and rewarded
// videos load a few frames after they are requested, show, close by themselves a few frames later and
// report a rewarded view through the SDK's own events. What was shown is kept in MoPub.Shown.
// The env var AD_NO_FILL names the kinds that have no ad to fill ("banner", "interstitial", "rewarded"):
// their loads fail, as they do when the network has no ad.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition
{
    TopCenter
}

public class MoPubMediationSetting : Dictionary<string, object>
{
}

public class MoPubManager
{
    public class RewardedVideoData
    {
        public string adUnitId;
        public string currencyType;
        public float amount;
    }

    public static event Action<float> onAdLoadedEvent;
    public static event Action onAdFailedEvent;
    public static event Action onAdCollapsedEvent;

    public static event Action<string> onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action<string> onInterstitialShownEvent;
    public static event Action<string> onInterstitialDismissedEvent;
    /// <summary>
    /// No code here raises this event or onRewardedVideoExpiredEvent, so loaded ads never expire in
    /// this stub; the SDK raises them when a loaded ad expires unshown.
    /// </summary>
    public static event Action<string> onInterstitialExpiredEvent;

    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
    public static event Action<string> onRewardedVideoClosedEvent;

    internal static void BannerLoaded(float height) { onAdLoadedEvent?.Invoke(height); }
    internal static void BannerFailed() { onAdFailedEvent?.Invoke(); }
    internal static void InterstitialLoaded(string id) { onInterstitialLoadedEvent?.Invoke(id); }
    internal static void InterstitialFailed(string id) { onInterstitialFailedEvent?.Invoke(id); }
    internal static void InterstitialShown(string id) { onInterstitialShownEvent?.Invoke(id); }
    internal static void InterstitialDismissed(string id) { onInterstitialDismissedEvent?.Invoke(id); }
    internal static void RewardedLoaded(string id) { onRewardedVideoLoadedEvent?.Invoke(id); }
    internal static void RewardedFailed(string id) { onRewardedVideoFailedEvent?.Invoke(id); }
    internal static void RewardedShown(string id) { onRewardedVideoShownEvent?.Invoke(id); }
    internal static void RewardedFailedToPlay(string id) { onRewardedVideoFailedToPlayEvent?.Invoke(id); }
    internal static void RewardedReward(RewardedVideoData data) { onRewardedVideoReceivedRewardEvent?.Invoke(data); }
    internal static void RewardedClosed(string id) { onRewardedVideoClosedEvent?.Invoke(id); }
}

public static class MoPub
{
    private const int LOAD_FRAMES = 3, SHOW_FRAMES = 5;

    /// <summary>Every ad shown, as "banner:&lt;id&gt;", "interstitial:&lt;id&gt;" or "rewarded:&lt;id&gt;".</summary>
    public static readonly List<string> Shown = new List<string>();

    private static readonly HashSet<string> LoadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> LoadedRewarded = new HashSet<string>();
    private static bool _rewardedInitialized;
    private static string _bannerId;
    private static int _bannerCount;

    public static void createBanner(string adUnitId, MoPubAdPosition position)
    {
        _bannerId = adUnitId;
        int banner = ++_bannerCount;
        // The stub always reports a banner height of 50, whereas the SDK's loaded event gives the
        // height the banner actually has on the device.
        SdkCallbacks.After(LOAD_FRAMES, () =>
        {
            if (banner != _bannerCount || _bannerId == null)
                return;
            if (string.IsNullOrEmpty(adUnitId) || NoFill("banner"))
                MoPubManager.BannerFailed();
            else
                MoPubManager.BannerLoaded(50f);
        });
    }

    public static void showBanner(bool shouldShow)
    {
        // Hiding only logs and showing only records here; the SDK shows or hides the native banner
        // view.
        if (shouldShow && _bannerId != null)
            Record("banner:" + _bannerId);
        else if (!shouldShow && _bannerId != null)
            Debug.Log("[MoPub] Hiding banner:" + _bannerId);
    }

    public static void destroyBanner()
    {
        _bannerId = null;
    }

    public static void requestInterstitialAd(string adUnitId, string keywords = "")
    {
        SdkCallbacks.After(LOAD_FRAMES, () =>
        {
            if (string.IsNullOrEmpty(adUnitId) || NoFill("interstitial"))
                MoPubManager.InterstitialFailed(adUnitId);
            else
            {
                LoadedInterstitials.Add(adUnitId);
                MoPubManager.InterstitialLoaded(adUnitId);
            }
        });
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (!LoadedInterstitials.Remove(adUnitId))
            return;
        Record("interstitial:" + adUnitId);
        SdkCallbacks.After(1, () => MoPubManager.InterstitialShown(adUnitId));
        SdkCallbacks.After(1 + SHOW_FRAMES, () => MoPubManager.InterstitialDismissed(adUnitId));
    }

    public static void initializeRewardedVideo()
    {
        _rewardedInitialized = true;
        UnityEngine.StandIn.JavaCalls["com.mopub.common.MoPub.hasRewardedVideo"] = args => hasRewardedVideo((string)args[0]);
    }

    public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings = null)
    {
        SdkCallbacks.After(LOAD_FRAMES, () =>
        {
            if (!_rewardedInitialized || string.IsNullOrEmpty(adUnitId) || NoFill("rewarded"))
                MoPubManager.RewardedFailed(adUnitId);
            else
            {
                LoadedRewarded.Add(adUnitId);
                MoPubManager.RewardedLoaded(adUnitId);
            }
        });
    }

    /// <summary>What the Android SDK's MoPub.hasRewardedVideo answers.</summary>
    public static bool hasRewardedVideo(string adUnitId)
    {
        return LoadedRewarded.Contains(adUnitId);
    }

    public static void showRewardedVideo(string adUnitId)
    {
        if (!LoadedRewarded.Remove(adUnitId))
        {
            SdkCallbacks.After(1, () => MoPubManager.RewardedFailedToPlay(adUnitId));
            return;
        }
        Record("rewarded:" + adUnitId);
        SdkCallbacks.After(1, () => MoPubManager.RewardedShown(adUnitId));
        SdkCallbacks.After(1 + SHOW_FRAMES, () =>
        {
            // Every view is rewarded with a fixed "reward" currency and an amount of 1, while the
            // SDK reports the reward set for the ad unit.
            MoPubManager.RewardedReward(new MoPubManager.RewardedVideoData { adUnitId = adUnitId, currencyType = "reward", amount = 1f });
            MoPubManager.RewardedClosed(adUnitId);
        });
    }

    internal static bool NoFill(string kind)
    {
        return (Environment.GetEnvironmentVariable("AD_NO_FILL") ?? "").Contains(kind);
    }

    private static void Record(string ad)
    {
        Shown.Add(ad);
        Debug.Log("[MoPub] Showing " + ad);
    }
}
