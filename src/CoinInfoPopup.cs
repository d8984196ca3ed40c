/*
 * Popup that sends a "tutorial" analytics event of type "coin" as it starts to appear and keeps
 * game time stopped from full appearance until full disappearance.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class CoinInfoPopup : Popup {
    public Text coinText;

    internal override void OnMenuWillAppear() {
        base.OnMenuWillAppear();
        ServiceLocator.GetAnalytics().TrackEvent("tutorial", new Dictionary<string, string>() {
            { "type", "coin" }
        });
    }

    internal override void OnMenuDidAppear() {
        base.OnMenuDidAppear();
        Time.timeScale = 0;
    }

    internal override void OnMenuDidDisappear() {
        base.OnMenuDidDisappear();
        // Time is set back to a fixed 1, not to the value it had before.
        Time.timeScale = 1;
    }
}
