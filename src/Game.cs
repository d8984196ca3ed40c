/*
 * Runs one play session of the block-merging game scene. Awake wires the message bus, score
 * manager, block and piece generators, board and piece tray from the configured game type. It then
 * either restores a saved mid-game state or starts a new numbered game. During play it reacts to
 * bus topics and to the replace-piece booster button. Ending a game awards coins, records the high
 * score and analytics, then routes through interstitial and rewarded-video popups to the game over
 * menu. Going home, pausing the app or quitting saves the board, score and tracker state if the
 * tutorial is done and the game hasn't ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using MenuSystem;
using InputSystem;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Game.Data;
using Assets.Scripts.Framework.Services;
using com.brataren.tentenworld.finance.transactions;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Game;

public class Game : MonoBehaviour, MessageBus.Subscriber
{
    /// <summary>
    /// Set to true only near the end of EndGame. RestartGame, GoHome and CanSaveGame read it to
    /// decide whether to count the game, save state or show an interstitial.
    /// </summary>
    public bool didGameFinish { get; private set; }

	/// <summary>
	/// The stored bool defaults to true when absent, so the first booster tap shows the tutorial
	/// popup instead of buying. OnReplacePieceBooster then stores false.
	/// </summary>
	private const string BOOSTER_TUTORIAL_FIRST_DISPLAY_KEY = "booster_tutorial_first_display_key";
	/// <summary>
	/// Only read by ShouldMigrateGameStartToGameEnd; nothing here writes it.
	/// </summary>
	private const string GAME_START_COUNT = @"game_start_count";
	/// <summary>
	/// Bumped once when a game ends, or on restart of an unfinished game. SetUpBoosterTray uses it
	/// to choose the spawn controller, enable the booster and register notifications.
	/// </summary>
	private const string GAME_END_COUNT = @"game_end_count";
	private const string GAME_ID = @"game_id";

    /// <summary>
    /// Read from the DB on every access, defaulting to 0. Awake increments it only for a new game,
    /// so a resumed game keeps its ID.
    /// </summary>
    public static int gameID => ServiceLocator.GetDB().GetInt(GAME_ID, 0);

    public UIMaskComponent maskComponent;
    public GameObject parseInitializerPrefab;
    public InputManager inputManager;
    public MenuManager menuManager;
    public InGameMenu inGameMenu;
    public ConfigGameType configGameType;
    /// <summary>
    /// Handed to ScoreManager.Init in Awake.
    /// </summary>
    public float scoreMultiplier;
    private BlockData _blockData;
    private PieceGenerator _pieceGeneratorObject;
    private IPieceGenerator _defaultPieceGenerator;
    private BlockGenerator _defaultBlockGenerator;
    private MessageBus _defaultMessageBus;
    private ScoreManager _scoreManager;
    private TutorialEngine _tutorialEngine;
    private DataTracker _dataTracker;
    private Board board;
    /// <summary>
    /// Set by RestartGame so that OnAppPause does not write a saved game while the scene is
    /// reloading after the save was removed.
    /// </summary>
    private bool _isRestarting;
    /// <summary>
    /// Taken from the rewarded video manager on a new game, or restored from the saved state. It is
    /// written back by SaveGame. When true, the end of the game goes through the coins-earned popup
    /// and analytics report it.
    /// </summary>
    private bool _isVideoRewardActive;

    /// <summary>
    /// Reset to 0 on every PIECE_PLACE event.
    /// </summary>
    private float boosterHelpTextTimer;
    private float boosterHelpTextDelay = 4f;
    private float boosterHelpTextDuration = 2.5f;

    void Awake()
    {
        // OnDestroy also resets the time scale, so each scene load starts at normal speed whatever
        // a pause menu left behind.
        Time.timeScale = 1f;
        GameState.isInGame = true;
        Config.Initialize();
        MergedConfig.InitializeGame();
        Application.targetFrameRate = 60;

        // The DataTracker must sit on the same GameObject. It is bound here so other services can
        // reach it, and unbound in OnDestroy.
        _dataTracker = GetComponent<DataTracker>();
        MergedServiceProvider.Bind<DataTracker>(_dataTracker);

        _blockData = Resources.Load<BlockData>("BlockData");
        _defaultMessageBus = MergedServiceProvider.GetService<MessageBus>();
        // This single block generator is shared by the piece generator, the board and the tutorial
        // setup.
        _defaultBlockGenerator = new BlockGenerator(_blockData, _defaultMessageBus);
        _scoreManager = (ScoreManager)MergedServiceProvider.GetService<IScoreManager>();
        _scoreManager.Init(scoreMultiplier);
        // Every topic subscribed here is dispatched in OnEvent. A topic added there also needs a
        // Subscribe call here.
        _defaultMessageBus.Subscribe(MessageBus.Topic.GAME_END, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.GAME_PAUSE, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.GAME_RESTART, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.GAME_GO_HOME, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.TUTORIAL_END, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.M_TUTORIAL_CLICK, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.BLOCKS_MERGE, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);

		// Must run before ConfiguredPieceGen and ConfiguredBoard are read, since those come from
		// the initialized game type.
		configGameType.InitializeGameType();
        _pieceGeneratorObject = configGameType.ConfiguredPieceGen;
        // Instantiated so weight updates and unlocked block types change this copy, not the
        // configured asset.
        PieceGenerator pieceGenerator = Instantiate(_pieceGeneratorObject);
        pieceGenerator.Init(_defaultBlockGenerator, _defaultMessageBus);
        _defaultPieceGenerator = pieceGenerator;

        // The board gets the shared generator and bus. Its tray gets the instantiated piece
        // generator, which OnEvent restores to the tray on TUTORIAL_END.
        board = configGameType.ConfiguredBoard;
        board.Init(_defaultMessageBus, _defaultBlockGenerator);
        board.pieceTray.Init(_defaultPieceGenerator, _defaultMessageBus);

		configGameType.InitializeTutorial(this, _defaultBlockGenerator, _defaultMessageBus, maskComponent, inGameMenu);

		// Runs after the tray is initialized, because it installs the tray's spawn controller.
		SetUpBoosterTray();

        // The banner is held back during the tutorial; OnEvent shows it on TUTORIAL_END.
        if(configGameType.IsTutorialFinished())
        {
            ServiceLocator.GetAdvertising().ShowBanner();
        }

        // The saved game is consumed. It is loaded and then removed, so the next launch starts
        // fresh unless a new save is written.
        if (SaveManager.HasSavedGame())
        {
            Assets.Scripts.Game.Data.GameData savedGameState = SaveManager.GetSavedGameState();
            LoadSavedGame(savedGameState);
            SaveManager.RemoveSavedGame();

            RewardedVideoManager rewardedVideoManager = MergedServiceProvider.GetService<RewardedVideoManager>();
            // if video reward is not persisted, check for active reward
            if (!_isVideoRewardActive && rewardedVideoManager.hasActiveRerward)
            {
                _isVideoRewardActive = true;
            }

            ServiceLocator.GetAnalytics().TrackEvent("start", new Dictionary<string, string> {
                { "type", "midgame" }
            });
        }
        else
        {
            // Only new games advance the game ID; resumed games keep the one they had.
            ServiceLocator.GetDB().SetInt(GAME_ID, gameID + 1, save: true);
            ServiceLocator.GetAnalytics().TrackEvent("start", new Dictionary<string, string> {
                { "type", "newgame" }
            });

            RewardedVideoManager rewardedVideoManager = MergedServiceProvider.GetService<RewardedVideoManager>();
            _isVideoRewardActive = rewardedVideoManager.hasActiveRerward;
        }

        // Runs after any saved game is loaded, so configured weights overwrite the generator's
        // values in both cases.
        if (Configuration.DefaultConfiguration.pieceWeights != null)
        {
            UpdatePieceWeights(Configuration.DefaultConfiguration.pieceWeights);
        }

        // The pause helper object is created only once, and any later Game scene reuses it.
        // OnDestroy unsubscribes the handler added next.
        if (!PauseFixer.isInitialized)
        {
            var go = new GameObject("Pause Fixer");
            go.AddComponent<PauseFixer>();
        }

        PauseFixer.OnAppPause += OnAppPause;
    }

	/// <summary>
	/// Chooses the tutorial or normal spawn controller and sets up the booster. It relies on the
	/// end-of-game count and on whether the tutorial is finished.
	/// </summary>
	private void SetUpBoosterTray()
	{
		bool boosterTutorialNeedsToBeShown = ServiceLocator.GetDB().GetBool(BOOSTER_TUTORIAL_FIRST_DISPLAY_KEY, defaultValue: true);
		// The booster's question mark stays shown until the booster tutorial popup has been
		// displayed once.
		configGameType.SetBoosterQuestionMarkStatus(boosterTutorialNeedsToBeShown);

		// A start count with no end count yet, and a finished tutorial, seeds the end count to 1.
		// This sends the player down the booster branch below instead of the first-game branch.
		if (ShouldMigrateGameStartToGameEnd()) {
			MigrateGameStartCount();
		}

		int gameEndCount = ServiceLocator.GetDB().GetInt(GAME_END_COUNT, defaultValue: 0);
		// For a first game, or whenever the tutorial is unfinished, the tray gets the tutorial
		// spawn controller and the booster is not activated.
		if (gameEndCount == 0 || !configGameType.IsTutorialFinished())
		{
			board.pieceTray.SetSpawnPieceController(new TutorialSpawnPieceController());
		}
		else
		{
			board.pieceTray.SetSpawnPieceController(new SpawnPieceController());
			configGameType.ActivateBoosterInScene();

			// The booster is activated first and then disabled when the remote configuration turns
			// it off.
			if (!Configuration.DefaultConfiguration.isBoosterAvailable)
			{
				configGameType.DisableBooster();
			}


			//On the 4th game and beyond, the game may schedule a push notification. (4th run to reward user for retention since Game Start is fired in the next run)
			if (gameEndCount > 3)
			{
				ServiceLocator.GetNotification().RegisterNotificationService();
			}
		}
	}

	/// <summary>
	/// Runs after Awake, so the booster price reflects a replace count restored from a saved game.
	/// </summary>
	void Start()
	{
        configGameType.SetBoosterPrice(GetCostForReplaceBooster().ToString());
        // Single touch only, so one finger drives piece dragging.
        Input.multiTouchEnabled = false;
        AdExtensions.PersistAdStatus(ServiceLocator.GetAdvertising());
	}

	void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back button is ignored while the loading circle is visible or an animation has
            // input off (taps are off then too).
            if (!LoadingCircle.isVisible && EventSystem.current != null)
            {
                menuManager.HandleBackButton();
            }
        }
    }

	/// <summary>
	/// Undoes Awake's global changes: the pause subscription, the DataTracker binding, the merged
	/// game config, the time scale and the in-game flag.
	/// </summary>
	void OnDestroy()
	{
        PauseFixer.OnAppPause -= OnAppPause;
        MergedServiceProvider.UnBind<DataTracker>();
        MergedConfig.DestroyGame();
        Time.timeScale = 1f;
        GameState.isInGame = false;
    }

	/// <summary>
	/// Called once the end-of-game ad step is over. With a coin doubler or an active video reward
	/// it opens the coins popup. Otherwise it adds the total coins to achievements and opens the
	/// game over menu. For example, 10 raw coins with a doubler make a total of 20.
	/// </summary>
	private void TransitionToGameEnd(int coinsRaw, int coinsTotal)
	{
        var store = MergedServiceProvider.GetService<StoreManager>();
        bool hasCoinDoubler = store.hasCoinDoubler;

        if (hasCoinDoubler || _isVideoRewardActive)
        {
            PresentCoinsEarnedPopup(coinsRaw, coinsTotal);
        }
        else
        {
            ServiceLocator.GetAchievement().AddProgress(AchievementType.COINS, coinsTotal);
            PresentGameOverMenu(coinsTotal, animateCircles: true);
        }
    }

    /// <summary>
    /// The presented menu is cast with as, so a menu of another type would fail on the first
    /// assignment. The float final score is cast to int.
    /// </summary>
    void PresentGameOverMenu(int coinsEarned, bool animateCircles)
    {
        GameOverMenu gameOverMenu = menuManager.PresentMenu(MenuType.GameOver) as GameOverMenu;
        gameOverMenu.score = (int)_scoreManager.finalScore;
        gameOverMenu.merge = _scoreManager.merges;
        gameOverMenu.coin = coinsEarned;
        gameOverMenu.animateCircles = animateCircles;
    }

    /// <summary>
    /// Shows the rewarded video popup. Its close callback opens game over with the popup's
    /// accumulated coins and adds only the extra rewarded coins to achievements. If the popup isn't
    /// a RewardedVideoMenu, it falls back to crediting coinsTotal and showing game over directly.
    /// </summary>
    void PresentCoinsEarnedPopup(int rawCoins, int coinsTotal, Action<RewardedVideoMenu> onDismiss = null)
    {
        RewardedVideoMenu menu = menuManager.PresentMenu(MenuType.RewardedVideo) as RewardedVideoMenu;

        if (menu != null)
        {
            menu.coinsEarnedRaw = rawCoins;
            menu.isVideoRewardActive = _isVideoRewardActive;
            menu.onClose = popup =>
            {
                PresentGameOverMenu(popup.coinsEarnedAccumulated, animateCircles: false);

                if (popup.coinsEarnedRewarded != 0) {
                    ServiceLocator.GetAchievement().AddProgress(AchievementType.COINS, popup.coinsEarnedRewarded);
                }

                if (onDismiss != null) {
                    onDismiss(popup);
                }
            };
        }
        else
        {
            ServiceLocator.GetAchievement().AddProgress(AchievementType.COINS, coinsTotal);
            PresentGameOverMenu(coinsTotal, animateCircles: false);
        }
    }

    /// <summary>
    /// Sends the final score to the high score service and sets the score achievement to it as an
    /// int. Restart, home, app pause and quit all call it.
    /// </summary>
    private void SaveHighScore()
    {
        var result = _scoreManager.finalScore;
        ServiceLocator.GetHighScore().NewScore(result);
        ServiceLocator.GetAchievement().SetProgress(AchievementType.SCORE, (int)result);
    }

    private void RewardCoins(int coins)
    {
        ServiceLocator.GetFinance().Reward(Reason.SCORE_REWARD, coins);
    }

    private void HidePieceTray()
    {
        board.pieceTray.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored unless the root menu is active, so a second pause, or a pause over another menu,
    /// does nothing. A piece being dragged is dropped back and input is turned off; nothing here
    /// turns it back on.
    /// </summary>
    private void PauseGame()
    {
        if (menuManager.activeMenu != menuManager.rootMenu)
        {
            return;
        }

        if (board.pieceTray.CurrentPiece != null)
        {
            board.pieceTray.CurrentPiece.CancelDrop();
            inputManager.isEnabled = false;
        }

        menuManager.PresentMenu(MenuType.Pause);
	}

    /// <summary>
    /// Handles GAME_END. It counts the game, hides the banner, tray and input, and credits coins
    /// and the high score before any menu or ad is shown. It then hands off to the mediation or
    /// legacy flow.
    /// </summary>
    private void EndGame()
    {
		int updatedGameEndCount = ServiceLocator.GetDB().GetInt(GAME_END_COUNT, defaultValue: 0) + 1;
		ServiceLocator.GetDB().SetInt(GAME_END_COUNT, updatedGameEndCount, save: true);

		ServiceLocator.GetAdvertising().HideBanner();
        inputManager.isEnabled = false;
        HidePieceTray();
        int coinsRaw = _scoreManager.coins;
        var store = MergedServiceProvider.GetService<StoreManager>();
        bool hasCoinDoubler = store.hasCoinDoubler;
        // The doubler doubles what is credited, while analytics get the raw amount. For example,
        // 15 raw coins credit 30 with the doubler and 15 without.
        int coinsTotal = coinsRaw * (hasCoinDoubler ? 2 : 1);
        RewardCoins(coinsTotal);
        SaveHighScore();
        MessageBus.Event updateDynamicWeightsEvent = new MessageBus.Event(MessageBus.Topic.UPDATE_DYNAMIC_WEIGHTS, this, null);
        _defaultMessageBus.Publish(updateDynamicWeightsEvent);
        SendGameEvent("endgame", "endgame", coins: coinsRaw);


        // The mediation flow is used whenever rewarded video mediation is enabled, and always in
        // Vanilla mode.
        if (Configuration.DefaultConfiguration.enableRewardedVideoMediation ||
            Configuration.DefaultConfiguration.gameMode == Configuration.Mode.Vanilla)
        {
            TransitionWithMediationFlow(coinsRaw, coinsTotal);
        }
        else
        {
            TransitionWithLegacyFlow(coinsRaw, coinsTotal);
        }

        // Set only after the transition has started, so a flow that presents menus synchronously
        // runs while this is still false.
        didGameFinish = true;
        if (SaveManager.HasSavedGame())
        {
            SaveManager.RemoveSavedGame();
        }
    }

    /// <summary>
    /// If an interstitial can be shown, the game-end transition waits for its one-time dismiss
    /// listener; otherwise it runs at once.
    /// </summary>
    void TransitionWithMediationFlow(int coinsRaw, int coinsTotal)
    {
        if (CanShowInterstitial(MoPubAdUnits.INTERSTITIAL))
        {
            ServiceLocator.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_DISMISSED, (AdEvent adEvent, MoPubAdUnits unit) => {
                TransitionToGameEnd(coinsRaw, coinsTotal);
            }, onlyOnce: true);

            ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
        }
        else
        {
            TransitionToGameEnd(coinsRaw, coinsTotal);
        }
    }

    void TransitionWithLegacyFlow(int coinsRaw, int coinsTotal)
    {
        bool isRewardedVideoAvailable = ServiceLocator.GetVideoAD().isAvailable;
        bool hasCoinDoubler = MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler;
        bool doesRemoveAds = MergedServiceProvider.GetService<StoreManager>().hasRemoveAds;
        bool disableRewardedVideoOnRemoveAds = MergedServiceProvider.GetService<ParseManager>().disableRewardedVideoOnRemoveAds;

        // A bought remove-ads upgrade hides rewarded video only when the remote flag asks for it.
        if (doesRemoveAds && disableRewardedVideoOnRemoveAds)
        {
            isRewardedVideoAvailable = false;
        }

        if (hasCoinDoubler || isRewardedVideoAvailable)
        {
            // After the coins popup closes, an interstitial of the no-video unit may follow when
            // the remote flag allows it.
            PresentCoinsEarnedPopup(coinsRaw, coinsTotal, popup => {
                bool showInterstitialAfterRewarded = MergedServiceProvider.GetService<ParseManager>().ShowInterstitialAfterRewarded;

                if (showInterstitialAfterRewarded && CanShowInterstitial(MoPubAdUnits.INTERSTITIAL_NO_VID))
                {
                    ShowInterstitial(MoPubAdUnits.INTERSTITIAL_NO_VID);
                }
            });
        }
        else
        {
            // Here the interstitial is scheduled and the game over menu is presented in the same
            // step. The ad appears after ShowInterstitial's delay.
            if (CanShowInterstitial(MoPubAdUnits.INTERSTITIAL))
            {
                ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
            }

            ServiceLocator.GetAchievement().AddProgress(AchievementType.COINS, coinsTotal);
            PresentGameOverMenu(coinsTotal, animateCircles: true);
        }
    }

    /// <summary>
    /// Reloads the Game scene. The event system is turned off first so no tap reaches the old scene
    /// while it reloads.
    /// </summary>
    private void RestartGame(bool sendRestartEvent)
    {
        EventSystem.current.enabled = false;
        _isRestarting = true;

		// EndGame already counted a finished game. So a restart after game over adds 0, and a
		// restart mid-game adds 1.
		int updatedGameEndCount = ServiceLocator.GetDB().GetInt(GAME_END_COUNT, defaultValue: 0) + (didGameFinish ? 0 : 1);
		ServiceLocator.GetDB().SetInt(GAME_END_COUNT, updatedGameEndCount, save: true);
		StarterPackController.IncreaseNumberCounter();

		SaveHighScore();
        ServiceLocator.GetAdvertising().HideBanner();

        if (SaveManager.HasSavedGame())
        {
            SaveManager.RemoveSavedGame();
        }

        // Only an abandoned game gets an interstitial on restart.
        if (!didGameFinish && CanShowInterstitial(MoPubAdUnits.INTERSTITIAL))
        {
            ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
        }
        // OnEvent passes true only when the restart came from the pause menu.
        if (sendRestartEvent) {
            SendGameEvent("restart", String.Empty, _scoreManager.coins);
        }

        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Leaves for the main menu. An unfinished game is saved when allowed, and the interstitial
    /// decision runs after the new scene has loaded.
    /// </summary>
    void GoHome()
    {
        EventSystem.current.enabled = false;
        SaveHighScore();

        if (!didGameFinish && CanSaveGame())
        {
            SaveGame();
        }

        ServiceLocator.GetAdvertising().HideBanner();

        if (!didGameFinish)
        {
            SendGameEvent("backtomenu", String.Empty, _scoreManager.coins);
        }

        // StartCoroutine on this component would stop when the scene unloads and destroys it, so
        // the load-then-work coroutine goes through SceneAttachment.
        SceneAttachment.AttachCoroutine(LoadLevel("MainMenu", () => {

            bool showInterstitialOnHome = MergedServiceProvider.GetService<ParseManager>().showInterstitialAfterHomeClick;

            // After a finished game, the interstitial shows only if the remote flag asks for it.
            // An abandoned game always tries to show one.
            if (!didGameFinish || showInterstitialOnHome)
            {
                if (CanShowInterstitial(MoPubAdUnits.INTERSTITIAL))
                {
                    ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
                }
            }
        }));
    }

    /// <summary>
    /// Loads the scene asynchronously, then waits one more frame before running the callback.
    /// </summary>
    private IEnumerator LoadLevel(string name, Action work)
    {
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(name);
        yield return asyncOp;

        // wait for one extra frame so that the other script finishes Awake() which generally
        // registers itself with the message bus
        yield return null;

        work();
    }

    /// <summary>
    /// Sends one analytics event with the score, tracker counters and monetization flags, all as
    /// strings. The coins argument fills coin_won.
    /// </summary>
    void SendGameEvent(string eventName, string type, int coins)
    {
        ServiceLocator.GetAnalytics().TrackEvent(eventName, new Dictionary<string, string> {
            { "type", type },
            { "score", _scoreManager.finalScore.ToString() },
            { "duration", _dataTracker.duration.ToString() },
            { "blocks_placed", _dataTracker.blocksPlaced.ToString() },
            { "blocks_removed", _dataTracker.blocksRemoved.ToString() },
            { "max_tile_count", _dataTracker.eightsCount.ToString() },
            { "moves_count", _dataTracker.moveCount.ToString() },
            { "merge_count", _scoreManager.merges.ToString() },
            { "tiles_removed_by_explosion", _dataTracker.explodedBlocks.ToString() },
            { "coin_won", coins.ToString() },
            { "booster_piece_replace_count", _dataTracker.usedReplacePieceBooster.ToString() },
            { "forced_one_piece", _dataTracker.forcedOnePieceCount.ToString() },
            { "double_piece_count", _dataTracker.doublePieceCount.ToString() },
            { "rotate_count", _dataTracker.rotationCount.ToString() },
            { "video_reward_active", _isVideoRewardActive ? "true" : "false" },
            { "permanent_double_coin", MergedServiceProvider.GetService<StoreManager>().hasCoinDoubler ? "true" : "false" },
            { "booster_clicked_count", _dataTracker.replacePieceBoosterClick.ToString() },
            { "chain_count", _dataTracker.chainCount.ToString() },
            { "max_tile_seen", GetMaxTileUnlocked().ToString() }
        });
    }

    /// <summary>
    /// Thin pass-through to the advertising service; each caller checks it before calling
    /// ShowInterstitial.
    /// </summary>
    bool CanShowInterstitial(MoPubAdUnits adUnit)
    {
        return ServiceLocator.GetAdvertising().CanShowInterstitial(adUnit);
    }

    /// <summary>
    /// Waits the remote interstitial delay in unscaled time, so it still runs when the time scale
    /// is 0. It then registers a one-time listener that tracks the impression and shows the ad
    /// unit.
    /// </summary>
    void ShowInterstitial(MoPubAdUnits adUnit)
    {
        var interstitialDelay = MergedServiceProvider.GetService<ParseManager>().interstitialDelay;
        SceneAttachment.AttachCoroutine(PerformAfterUnscaled(interstitialDelay, () => {
            ServiceLocator.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_SHOWN, (AdEvent adEvent, MoPubAdUnits unit) => {
                AdUtility.TrackAdEvent("impression", adUnit.ToString());
            }, onlyOnce: true);
            ServiceLocator.GetAdvertising().ShowInterstitial(adUnit, true);
        }));
    }

    /// <summary>
    /// Counts unscaled frame time until duration is reached, then runs the work. A duration of 0 or
    /// less runs it on the first step without yielding. At 60 fps, 1 second takes about 60 frames.
    /// </summary>
    IEnumerator PerformAfterUnscaled(float duration, Action work)
    {
        float timeElapsed = 0f;

        while (timeElapsed < duration)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        work();
    }

    /// <summary>
    /// Reads the highest block type unlocked by the tray's generator. It returns 2 when the tray
    /// holds a generator that is not a PieceGenerator.
    /// </summary>
    private int GetMaxTileUnlocked()
    {
        var pieceGen = board.pieceTray.pieceGenerator as PieceGenerator;
        if (pieceGen != null)
        {
            return (int)pieceGen.maxUnlockedBlockType;
        }

        return 2;
    }

    /// <summary>
    /// Overwrites the default generator's weights with the given name-to-weight map. The cast
    /// requires that generator to be a PieceGenerator.
    /// </summary>
    private void UpdatePieceWeights(Dictionary<string, int> pieceWeights)
    {
        ((PieceGenerator)_defaultPieceGenerator).UpdateWithDictionary(pieceWeights, overwritePreviousValues: true);
    }

    /// <summary>
    /// The Conditional attribute drops calls to this method from any build without the UNITY_EDITOR
    /// symbol.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void InitializeParse()
    {
        // Binds a ParseManager from the prefab, plus a new UpdateManager, only if ParseManager
        // isn't initialized yet.
        if (!ParseManager.isInitialized)
        {
            GameObject go = Instantiate<GameObject>(parseInitializerPrefab);
            ParseManager manager = go.GetComponent<ParseManager>();
            MergedServiceProvider.Bind<ParseManager>(manager);
            MergedServiceProvider.Bind<UpdateManager>(new UpdateManager());
        }
    }

    // MessageBus Event Handler
    //
    public void OnEvent(MessageBus.Event anEvent)
    {
        // Handles each topic subscribed in Awake; any other topic is ignored.
        switch (anEvent.topic)
        {
            case MessageBus.Topic.GAME_END:
                EndGame();
                break;
            case MessageBus.Topic.GAME_PAUSE:
                PauseGame();
                break;
            case MessageBus.Topic.GAME_RESTART:
                // Only a restart sent by the pause menu is reported to analytics.
                bool isPaused = anEvent.origin is PauseMenu;
                RestartGame(isPaused);
                break;
            case MessageBus.Topic.GAME_GO_HOME:
                GoHome();
                break;
            case MessageBus.Topic.TUTORIAL_END:
                // Hands the tray back its default generator, then enables the booster button and
                // shows the banner held back during the tutorial.
                board.pieceTray.pieceGenerator = _defaultPieceGenerator;
				configGameType.SetBoosterButtonStatus(isActive: true);
				ServiceLocator.GetAdvertising().ShowBanner();
                break;
            case MessageBus.Topic.PIECE_PLACE:
                // Placing a piece restarts the booster help text timer.
                boosterHelpTextTimer = 0;
                break;
            case MessageBus.Topic.BLOCKS_MERGE:
                // The event data must hold the merged blocks under the key blocks.
                IList<IBlock> mergedBlocks = ((IList<IBlock>)anEvent.data["blocks"]);
                OnBlocksMerge(mergedBlocks);
                break;
            case MessageBus.Topic.PIECE_ROTATE:
                OnPieceRotate();
                break;
            case MessageBus.Topic.M_TUTORIAL_CLICK:
                // The popup opens only while the in-game menu is the active one.
                if (menuManager.activeMenu is InGameMenu)
                {
                    menuManager.PresentMenu(MenuType.MTutorialPopup);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing while the tray is empty or a menu other than the root is open.
    /// </summary>
    public void OnReplacePieceBooster()
    {
        if (board.pieceTray.IsTrayEmpty() || menuManager.activeMenu != menuManager.rootMenu)
        {
            return;
        }

		bool boosterTutorialNeedsToBeShown = ServiceLocator.GetDB().GetBool(BOOSTER_TUTORIAL_FIRST_DISPLAY_KEY, defaultValue: true);
		// The first tap only explains the booster and shows its price. It stores the flag, so
		// later taps purchase.
		if (boosterTutorialNeedsToBeShown)
		{
			BoosterTutorialPopup boosterTutorialPopup = menuManager.PresentMenu(MenuType.BoosterTutorialPopup) as BoosterTutorialPopup;
			boosterTutorialPopup.boosterPriceText.text = GetCostForReplaceBooster().ToString();
			configGameType.SetBoosterQuestionMarkStatus(isActive: false);

			ServiceLocator.GetDB().SetBool(BOOSTER_TUTORIAL_FIRST_DISPLAY_KEY, false, save: true);
		}
		else {
            // Clicks are counted even when the player can't afford the booster.
            _dataTracker.replacePieceBoosterClick += 1;

            if (HasBalanceForReplaceBooster())
            {
				configGameType.SetBoosterQuestionMarkStatus(isActive: false);
                // On a successful purchase the configured booster action runs as a coroutine. When
                // it finishes, its callback refreshes the price, sets the button active and adds
                // one swap achievement. On failure the button is set active again.
                ServiceLocator.GetFinance().Purchase(
                    Item.REPLACE_PIECE_BOOSTER,
                    GetCostForReplaceBooster(),
                    onSuccess: () => {
                        PieceGenerator pieceGen = (PieceGenerator)_defaultPieceGenerator;
                        var action = configGameType.GetBoosterAction(board, inGameMenu.trashCan, _blockData.allTypes, pieceGen.maxUnlockedBlockType);
                        action.callback = () => {
                            configGameType.SetBoosterPrice(GetCostForReplaceBooster().ToString());
                            configGameType.SetBoosterButtonStatus(isActive: true);
                            ServiceLocator.GetAchievement().AddProgress(AchievementType.SWAP_PIECE, 1);
                        };
                        StartCoroutine(action.Execute());
                    },
                    onFailure: () => {
						configGameType.SetBoosterButtonStatus(isActive: true);
					}
                );
            }
            else
            {
                // Without enough balance the in-game store opens instead.
                menuManager.PresentMenu(MenuType.InGameStore);
            }
		}
    }

    bool HasBalanceForReplaceBooster()
    {
        return ServiceLocator.GetFinance().HasBalanceFor(GetCostForReplaceBooster());
    }

    /// <summary>
    /// The multiplier is raised to the number of boosters used and rounded to an int before it is
    /// applied to the base cost. For example, base 10 with multiplier 2 after 3 uses gives 10 × 8 =
    /// 80. Multiplier 1.5 after 1 use rounds to 2, giving 20. With 0 uses the price is the base
    /// cost.
    /// </summary>
    int GetCostForReplaceBooster()
    {
        int baseCost = Cost.GetCost(Item.REPLACE_PIECE_BOOSTER);
        return baseCost * Mathf.RoundToInt(Mathf.Pow(Configuration.DefaultConfiguration.boosterPriceMultiplier, _dataTracker.usedReplacePieceBooster));
    }

    private void LoadSavedGame(Assets.Scripts.Game.Data.GameData gameState)
    {
        // Backward compatibility fix for old gamedata format
        if (gameState.multiPieceBoard == null)
        {
            gameState.multiPieceBoard = new MultiPieceBoardData();
            gameState.multiPieceBoard.blockData = gameState.board.blockData;
            gameState.multiPieceBoard.maxUnlockedBlock = gameState.board.maxUnlockedBlock;
        }
        else
        {
            gameState.board = new BoardData();
            gameState.board.blockData = gameState.multiPieceBoard.blockData;
            gameState.board.maxUnlockedBlock = gameState.multiPieceBoard.maxUnlockedBlock;
        }

        _isVideoRewardActive = gameState.isVideoRewardActive;

        // The max unlocked block is restored only when it is above 2, and is taken from the board
        // section that matches the current mode.
        if (ConfigGameType.IsMode(Configuration.Mode.ThreePiece) && gameState.multiPieceBoard != null && gameState.multiPieceBoard.maxUnlockedBlock > 2)
        {
            ((PieceGenerator)_defaultPieceGenerator).maxUnlockedBlockType = (BlockType)gameState.multiPieceBoard.maxUnlockedBlock;
        }
        else if ((ConfigGameType.IsMode(Configuration.Mode.Normal) || ConfigGameType.IsMode(Configuration.Mode.Vanilla) || ConfigGameType.IsMode(Configuration.Mode.NextPiece)) && gameState.board != null && gameState.board.maxUnlockedBlock > 2)
        {
            ((PieceGenerator)_defaultPieceGenerator).maxUnlockedBlockType = (BlockType)gameState.board.maxUnlockedBlock;
        }
        // Board, score and tracker each read their own part of the same saved state.
        board.LoadState(gameState);
        _scoreManager.LoadState(gameState);
        _dataTracker.LoadState(gameState);
    }

    /// <summary>
    /// False once the game has finished or while the tutorial is unfinished.
    /// </summary>
    private bool CanSaveGame()
    {
        if (didGameFinish) {
            return false;
        }

        if (!configGameType.IsTutorialFinished())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds a fresh state from the board, unlocked block, score, tracker and video reward flag,
    /// then hands it to SaveManager.
    /// </summary>
    private void SaveGame()
    {
        Assets.Scripts.Game.Data.GameData gameState = new Assets.Scripts.Game.Data.GameData();
        board.SaveState(ref gameState);
        board.SaveUnlockedBlock(ref gameState, (int)((PieceGenerator)_defaultPieceGenerator).maxUnlockedBlockType);
        _scoreManager.SaveState(ref gameState);
        _dataTracker.SaveState(ref gameState);
        gameState.isVideoRewardActive = _isVideoRewardActive;
        SaveManager.SaveGame(gameState);
    }

    /// <summary>
    /// Only a pause (not a resume) saves, and never during a restart, when the saved game has just
    /// been removed.
    /// </summary>
    void OnAppPause(bool isPaused)
    {
        if (isPaused && !_isRestarting)
        {
            SaveHighScore();

            if (CanSaveGame())
            {
                SaveGame();
            }
        }
    }

    /// <summary>
    /// Unlike OnAppPause, this path does not check for a restart in progress.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveHighScore();

        if (CanSaveGame())
        {
            SaveGame();
        }
    }

    /// <summary>
    /// Adds the merged block count to the general merge achievement and to the one for the first
    /// block's type. The list must hold at least one block.
    /// </summary>
    private void OnBlocksMerge(IList<IBlock> mergedBlocks)
    {
        ServiceLocator.GetAchievement().AddProgress(AchievementType.MERGE, mergedBlocks.Count);
        ServiceLocator.GetAchievement().AddProgress(GetAchievementType(mergedBlocks.First().type), mergedBlocks.Count);
    }

    private void OnPieceRotate()
    {
        ServiceLocator.GetAchievement().AddProgress(AchievementType.ROTATION, 1);
    }

    /// <summary>
    /// Only ONE through SEVEN map to an achievement; any other type throws.
    /// </summary>
    private AchievementType GetAchievementType(BlockType blockType)
    {
        switch (blockType)
        {
            case BlockType.ONE:
                return AchievementType.MERGE_ONE;
            case BlockType.TWO:
                return AchievementType.MERGE_TWO;
            case BlockType.THREE:
                return AchievementType.MERGE_THREE;
            case BlockType.FOUR:
                return AchievementType.MERGE_FOUR;
            case BlockType.FIVE:
                return AchievementType.MERGE_FIVE;
            case BlockType.SIX:
                return AchievementType.MERGE_SIX;
            case BlockType.SEVEN:
                return AchievementType.MERGE_SEVEN;
            default:
                throw new Exception("Invalid block type to be converted to achievement type: " + blockType);
        }
    }

    /// <summary>
    /// True only when starts are recorded, no end has been recorded yet and the tutorial is
    /// finished.
    /// </summary>
    bool ShouldMigrateGameStartToGameEnd() {
        int gameStartCount = ServiceLocator.GetDB().GetInt(GAME_START_COUNT, defaultValue: 0);
        int gameEndCount = ServiceLocator.GetDB().GetInt(GAME_END_COUNT, defaultValue: 0);

        return gameStartCount > 0 && gameEndCount == 0 && configGameType.IsTutorialFinished();
    }

    void MigrateGameStartCount() {
        ServiceLocator.GetDB().SetInt(GAME_END_COUNT, 1, save: true);
    }
}
