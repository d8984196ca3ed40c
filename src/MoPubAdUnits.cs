/// <summary>
/// Lists four ad unit kinds with implicit values from 0 to 3.
/// </summary>
public enum MoPubAdUnits
{
    BANNER
    ,INTERSTITIAL
    ,INTERSTITIAL_NO_VID
    ,REWARDED_VID
}
