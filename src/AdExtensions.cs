/*
 * Keeps three ad units primed. For the rewarded video and each of the two interstitial units, it
 * requests a load only when that unit is neither loaded nor already loading.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
 
public static class AdExtensions {
    /// <summary>
    /// The adClass receiver is never read. Every check and request goes through the advertising
    /// service obtained from ServiceLocator.
    /// </summary>
    public static void PersistAdStatus(this Advertising<MoPubAdUnits> adClass) 
    {
        // pre-load ads of each type
        if (!ServiceLocator.GetAdvertising().IsRewardedVideoLoaded(MoPubAdUnits.REWARDED_VID)) 
        {
            // Skipping a unit that is still loading keeps repeated calls from stacking duplicate
            // prepare requests for it.
            if (!ServiceLocator.GetAdvertising().IsRewardedVideoLoading(MoPubAdUnits.REWARDED_VID)) 
            {
                ServiceLocator.GetAdvertising().PrepareRewardedVideo(MoPubAdUnits.REWARDED_VID);
            }
        }
        if (!ServiceLocator.GetAdvertising().IsInterstitialLoaded(MoPubAdUnits.INTERSTITIAL)) 
        {
            if (!ServiceLocator.GetAdvertising().IsInterstitialLoading(MoPubAdUnits.INTERSTITIAL)) 
            {
                ServiceLocator.GetAdvertising().PrepareInterstitial(MoPubAdUnits.INTERSTITIAL);
            }
        }
        if (!ServiceLocator.GetAdvertising().IsInterstitialLoaded(MoPubAdUnits.INTERSTITIAL_NO_VID)) 
        {
            if (!ServiceLocator.GetAdvertising().IsInterstitialLoading(MoPubAdUnits.INTERSTITIAL_NO_VID)) 
            {
                ServiceLocator.GetAdvertising().PrepareInterstitial(MoPubAdUnits.INTERSTITIAL_NO_VID);
            }
        }
    }
}
