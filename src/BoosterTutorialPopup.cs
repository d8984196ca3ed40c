/*
 * Popup that sends a "tutorial" analytics event of type "booster" as it starts to appear, then
 * stops game time while it is fully shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;

public class BoosterTutorialPopup : Popup {
    public Text boosterPriceText;
    public Animator boosterAnimator;

    internal override void OnMenuWillAppear() {
        base.OnMenuWillAppear();
        ServiceLocator.GetAnalytics().TrackEvent("tutorial", new Dictionary<string, string>() {
            { "type", "booster" }
        });
    }

    internal override void OnMenuDidAppear() {
        base.OnMenuDidAppear();
        // Setting timeScale to 0 halts every time-scaled update and animation behind the popup
        // until OnMenuDidDisappear sets it back.
        Time.timeScale = 0;
    }

    internal override void OnMenuWillDisappear() {
        base.OnMenuWillDisappear();
    }

    internal override void OnMenuDidDisappear() {
        base.OnMenuDidDisappear();
        // Time is set back to a fixed 1, not to whatever scale was in effect before the popup
        // appeared.
        Time.timeScale = 1;
    }
}
