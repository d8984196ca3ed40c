/*
 * Compares the app version with a minimum Android version from the fetched remote config and tells
 * listeners once when the app is older. The check runs in Start and again whenever ParseManager
 * reports a fetched config. didNotifyListeners stops repeat events after one listener call or
 * after OnHandleUpdateManually.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;

public class UpdateManager : Provider {
    // EVENTS
    public delegate void OnUpdateAvailableHandler(string versionString);
    public event OnUpdateAvailableHandler OnUpdateAvailable;

    // VARIABLES
    string _platformString { get { return "Android"; }}

    public bool isUpdateAvailable { get; private set; }
    public bool didNotifyListeners { get; private set; }

    void CheckForUpdateAvailability() {
        ParseManager parse = MergedServiceProvider.GetService<ParseManager>();

        if (parse.forceUpdateVersion != null && parse.forceUpdateVersion.ContainsKey(_platformString)) {
            string minVersion = parse.forceUpdateVersion[_platformString] as string;

            if (minVersion != null && AppSettings.version != null) {
                // System.Version compares component by component, so 1.10 counts as newer than
                // 1.9.
                Version minAvailableVersion = new Version(minVersion);
                Version currentVersion = new Version(AppSettings.version);

                // With no listener attached, isUpdateAvailable is still set but didNotifyListeners
                // stays false, so a later check raises the event.
                if (currentVersion < minAvailableVersion && !didNotifyListeners) {
                    isUpdateAvailable = true;

                    if (OnUpdateAvailable != null) {
                        OnUpdateAvailable(minVersion);
                        didNotifyListeners = true;
                    }
                }
            }
        }

    }

    void HandleOnFetchConfig(object sender, EventArgs e) {
        CheckForUpdateAvailability();
    }

    /// <summary>
    /// Opens the app's store page through a market link.
    /// </summary>
    public void OpenStorePage() {
        Application.OpenURL("market://details?id=com.brataren.merged");
    }

    public void OnHandleUpdateManually() {
        didNotifyListeners = true;
    }

    public void Awake() {

    }

    public void Start() {
        CheckForUpdateAvailability();

        ParseManager parse = MergedServiceProvider.GetService<ParseManager>();
        parse.OnFetchConfig += HandleOnFetchConfig;
    }

    public void Destroy() {
        
    }
}
