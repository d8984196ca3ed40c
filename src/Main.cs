/*
 * Bootstraps the app in Awake. It initializes configuration and binds LevelManager and
 * RewardedVideoManager only when they are not already bound. It creates each persistent helper
 * object only when its static isInitialized flag or a scene search shows none exists, so reloading
 * this scene does not duplicate them. It then seeds the booster price config and initializes
 * Facebook. Update routes the Escape key, which is the Android back button, to the menu unless the
 * loading circle is showing, and OnDestroy tears down the menu config.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Data;
using Assets.Scripts.Framework.UI;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Framework.Views;
using Utils = Assets.Scripts.Framework.Util.Utils;
using Stopwatch = System.Diagnostics.Stopwatch;
using MenuSystem;
using UnityEngine;
using Parse;

public class Main : MonoBehaviour {

    public GameObject parseInitializerPrefab;
	public GameObject saveManagerPrefab;
    public MenuManager menuManager;

    void Awake() {
        Config.Initialize();
        MergedConfig.InitializeMenu();
        if (!MergedServiceProvider.HasService<LevelManager>()) {
            MergedServiceProvider.Bind<LevelManager>(new LevelManager());
        }
    	if (!MergedServiceProvider.HasService<RewardedVideoManager>()) {
            MergedServiceProvider.Bind<RewardedVideoManager>(new RewardedVideoManager(7200, 2));
        }
        if (!ParseManager.isInitialized) {
            // Instantiating an active prefab runs ParseManager's Awake, which sets
            // ParseManager.isInitialized, so this branch and the UpdateManager binding run once
            // per process.
            var parseInitializerGO = UnityEngine.Object.Instantiate(parseInitializerPrefab);
            var parseManager = parseInitializerGO.GetComponent<ParseManager>();
            MergedServiceProvider.Bind<ParseManager>(parseManager);
            MergedServiceProvider.Bind<UpdateManager>(new UpdateManager());
        }
    	if (!SaveManager.isInitialized) {
    		UnityEngine.Object.Instantiate(saveManagerPrefab);
    	}
        if (!RetentionBehaviour.isInitialized) {
            var retentionTracker = new GameObject("Retention Tracker");
            retentionTracker.AddComponent<RetentionBehaviour>();
        }
        if (!PauseFixer.isInitialized) {
            var pauseFixer = new GameObject("Pause Fixer");
            pauseFixer.AddComponent<PauseFixer>();
        }
        if (FindObjectOfType<HockeyAppAndroid>() == null) {
            var hockeyAppAndroid = new GameObject("HockeyAppUnityAndroid");
            hockeyAppAndroid.AddComponent<HockeyAppAndroid>();
        }

        ServiceLocator.GetGameConfig().SetConfig("ReplacePieceBoosterPrice", Configuration.DefaultConfiguration.boosterInitialPrice);

        ServiceLocator.GetFacebook().Initialize();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !LoadingCircle.isVisible) {
        	menuManager.HandleBackButton();
        }
    }

	void OnDestroy() {
		MergedConfig.DestroyMenu();
	}
}
