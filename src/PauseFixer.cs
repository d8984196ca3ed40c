/*
 * Tracks a paused flag and raises the static OnAppPause event when it changes, from two sources:
 * Unity's OnApplicationPause callback and interstitial ads being shown or dismissed. Pauses caused
 * by ads also forward the state to the analytics SceneAdapter by message. The object survives
 * scene loads, adds its ad listeners in Awake and removes them in OnDestroy.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using GramAnalytics;
using UnityEngine;

public class PauseFixer : MonoBehaviour
{
    public delegate void OnAppPauseHandler(bool isPaused);
    public static event OnAppPauseHandler OnAppPause;
    /// <summary>
    /// Set true in Awake and never reset in this class.
    /// </summary>
    public static bool isInitialized { get; private set; }

    private bool _isPaused;
    private SceneAdapter _gaSceneAdapter;

    void Awake()
    {
        isInitialized = true;
        DontDestroyOnLoad(gameObject);
        ServiceLocator.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_SHOWN, HandleInterstitialEvent);
        ServiceLocator.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_DISMISSED, HandleInterstitialEvent);
    }

    void OnDestroy()
    {
        ServiceLocator.GetAdvertising().RemoveListener(AdEvent.INTERSTITIAL_SHOWN, HandleInterstitialEvent);
        ServiceLocator.GetAdvertising().RemoveListener(AdEvent.INTERSTITIAL_DISMISSED, HandleInterstitialEvent);
    }

    void OnApplicationPause(bool isPaused)
    {
        // Only a change of state raises the event, so a repeated callback with the same value is
        // dropped.
        if (_isPaused != isPaused)
        {
            _isPaused = isPaused;

            if (OnAppPause != null)
            {
                OnAppPause(isPaused);
            }
        }
    }

    private void HandleInterstitialEvent(AdEvent eventType, MoPubAdUnits unitId)
    {
        // Showing an ad pauses only when not already paused, and dismissing unpauses only when
        // paused, so listeners hear one event per transition.
        switch(eventType)
        {
            case AdEvent.INTERSTITIAL_DISMISSED:
                if (_isPaused)
                {
                    Unpause();
                }
                break;
            case AdEvent.INTERSTITIAL_SHOWN:
                if (!_isPaused)
                {
                    Pause();
                }
                break;
            default:
                break;
        }
    }

    private void Pause()
    {
        _isPaused = true;

        if (OnAppPause != null)
        {
            OnAppPause(true);
        }

        SendPauseEventToGramAnalytics(true);
    }

    private void Unpause()
    {
        _isPaused = false;

        if (OnAppPause != null)
        {
            OnAppPause(false);
        }

        SendPauseEventToGramAnalytics(false);
    }

    private void SendPauseEventToGramAnalytics(bool isPaused)
    {
        // Send event directly to Gram Analytics, since we don't pause the app and OnApplicationPause event is not called.
        if (_gaSceneAdapter == null)
        {
            // Cached once found; while no adapter exists, the scene search repeats on each call.
            _gaSceneAdapter = FindObjectOfType<SceneAdapter>();
        }

        if (_gaSceneAdapter != null)
        {
            // DontRequireReceiver means no error is raised if no component on the adapter handles
            // OnApplicationPause.
            _gaSceneAdapter.SendMessage("OnApplicationPause", isPaused, SendMessageOptions.DontRequireReceiver);
        }
    }

}
