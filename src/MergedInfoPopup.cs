/*
 * Merged-blocks info popup: it logs a "tutorial" analytics event as it is about to appear and
 * stops game time while it is fully shown.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class MergedInfoPopup : Popup {
    public Text mergedText;

    internal override void OnMenuWillAppear() {
        base.OnMenuWillAppear();
        ServiceLocator.GetAnalytics().TrackEvent("tutorial", new Dictionary<string, string>() {
            { "type", "merged" }
        });
    }

    internal override void OnMenuDidAppear() {
        base.OnMenuDidAppear();
        Time.timeScale = 0;
    }

    internal override void OnMenuDidDisappear() {
        base.OnMenuDidDisappear();
        // Sets the scale back to 1 whatever it was before the popup appeared.
        Time.timeScale = 1;
    }
}
