// Stands in for HockeyApp's Android crash reporter component: there is no crash server here, so it only
// says so in the log (crashes and exceptions are in the log already).
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("[HockeyApp] Crash reporting: reports stay in the log");
    }
}
