// The three scenes the game loads ("Initial", "MainMenu", "Game"), built as the Unity player would load them: every object
// and serialized field is in place before the first Awake, then the root objects are activated in order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MenuSystem;
using InputSystem;
using static Player.GameAssets;

namespace Player
{
	public static class Scenes
	{
		static List<GameObject> _roots = new List<GameObject>();

		public static void Register(Configuration.Mode? offlineMode)
		{
			StandIn.Scenes["Initial"] = () => Load(() => Initial(offlineMode));
			StandIn.Scenes["MainMenu"] = () => Load(MainMenuScene);
			StandIn.Scenes["Game"] = () => Load(GameScene);
		}

		/// <summary>
		/// Roots are activated in the order they were built, so Awake and OnEnable run root by root
		/// in that order here. Unity itself gives no Awake order between separate objects in a
		/// scene.
		/// </summary>
		static void Load(Action build)
		{
			_roots = new List<GameObject>();
			build();
			foreach (var root in _roots) root.SetActive(true);
		}

		/// <summary>A scene root, inactive until the whole scene is built.</summary>
		static GameObject Root(string name, bool ui = false)
		{
			var go = Child(name, null, ui);
			go.SetActive(false);
			_roots.Add(go);
			return go;
		}

		// ---------------------------------------------------------------- scenes

		static void Initial(Configuration.Mode? offlineMode)
		{
			var initial = Root("Initial").AddComponent<global::Initial>();
			StandIn.SetField(initial, "OfflineGameMode", offlineMode.HasValue);
			StandIn.SetField(initial, "OfflineMode", offlineMode ?? Configuration.Mode.Normal);
		}

		static void MainMenuScene()
		{
			CameraAndEvents();
			var main = Root("Main").AddComponent<Main>();
			var canvas = Canvas(out var menuManager);
			main.parseInitializerPrefab = ParsePrefab;
			main.saveManagerPrefab = SaveManagerPrefab;
			main.menuManager = menuManager;

			var root = Menu<global::MainMenu>(canvas, MenuType.MainMenu, false, null, active: true);
			StandIn.SetField(menuManager, "_rootMenu", root);
			Wire(root, "PlayButton", root.OnPlay);
			Wire(root, "SettingsButton", root.OnSettings);
			Wire(root, "StoreButton", root.OnStore);
			var pack = Child("StarterPack", root.gameObject, true);
			var packModel = pack.AddComponent<StarterPackModel>();
			var packContent = Child("PackButtonContent", pack, true);
			packContent.SetActive(false);
			StandIn.SetField(packModel, "PackButtonContent", packContent);
			Fill(packModel, packContent.transform);
			Wire(packContent, "StarterPackButton", root.OnStarterPack);
			StandIn.SetField(pack.AddComponent<StarterPackController>(), "packModel", packModel);
			var videoButton = Button(Child("VideoRewardButton", root.gameObject, true));
			var rewardedButton = Fill(videoButton.gameObject.AddComponent<RewardedButton>());
			var videoHandler = videoButton.gameObject.AddComponent<RewardedVideoHandler>();
			videoHandler.menuManager = menuManager;
			videoHandler.rewardedButton = rewardedButton;
			videoButton.onClick.AddListener(videoHandler.OnVideoReward);

			var settings = Menu<SettingsMenu>(canvas, MenuType.Settings, true, null, LocalizationKeys.SETTINGS);
			settings.soundSprites = OnOff();
			settings.notificationSprites = OnOff();
			Wire(settings, "SoundButton", settings.OnSoundToogle);
			Wire(settings, "NotificationButton", settings.OnNotificationToggle);
			Wire(settings, "ContactButton", settings.OnContact);
			Wire(settings, "FacebookButton", settings.OnFacebook);
			Wire(settings, "TwitterButton", settings.OnTwitter);
			Wire(settings, "RestorePurchaseButton", settings.OnRestorePurchases);
			Wire(settings, "LanguageButton", settings.OnChangeLanguage);
			Wire(settings, "AboutUsButton", settings.OnAboutUs);
			Wire(settings, "CloseButton", settings.OnClose);
			Store(Menu<StoreMenu>(canvas, MenuType.Store, true, null, LocalizationKeys.STORE));
			var language = Menu<LanguageMenu>(canvas, MenuType.Language, true, null, LocalizationKeys.LANGUAGE);
			Wire(language, "CloseButton", language.OnClose);
			Menu<AboutUsPanel>(canvas, MenuType.AboutUs, true, null, LocalizationKeys.ABOUT_US);
			var lite = Menu<RewardedVideoLitePopup>(canvas, MenuType.RewardedVideoLitePopup, true, null);
			Wire(lite, "WatchButton", lite.OnWatch);
			Wire(lite, "CloseButton", lite.OnClose);
			var video = Menu<RewardedVideoPopup>(canvas, MenuType.RewardedVideoPopup, true, null);
			Wire(video, "WatchButton", video.OnWatch);
			Wire(video, "Permanent2xButton", video.OnBuyCoinDoubler);
			Wire(video, "CloseButton", video.OnClose);
			SharedMenus(canvas, null, "mainMenu");
			Services(canvas);
		}

		static void GameScene()
		{
			var camera = CameraAndEvents();
			var boardRoot = Root("Board");
			var board = Board<global::Board, PieceTray>(boardRoot, out var tray);
			var multiRoot = Root("MultiPieceTrayBoard");
			var multiBoard = Board<MultiPieceTrayBoard, MultiPieceTray>(multiRoot, out var multiTray);
			StandIn.SetField(multiTray, "SizeOfArray", 3);
			StandIn.SetField(multiTray, "MaxHorizontalPosition", CubeSize * 2);
			StandIn.SetField(multiTray, "PieceContainers", Enumerable.Range(-1, 3).Select(i =>
			{
				var slot = Child("Slot" + (i + 1), multiTray.gameObject).transform;
				slot.localPosition = new Vector3(i * 2 * (CubeSize + Spacing), 0, 0);
				return slot;
			}).ToArray());

			var input = Root("InputManager").AddComponent<InputManager>();
			input.camera = camera;
			input.raycastDistance = 100;
			input.isEnabled = true;

			var canvas = Canvas(out var menuManager);
			var previewAnchor = Child("PreviewAnchor", canvas.gameObject, true);
			previewAnchor.transform.position = new Vector3(3 * (CubeSize + Spacing) / 1.5f, -6.5f, 0);
			((RectTransform)previewAnchor.transform).sizeDelta = new Vector2(250, 250);
			StandIn.SetField(tray, "previewAnchor", previewAnchor);
			StandIn.SetField(multiTray, "previewAnchor", previewAnchor);

			var gameRoot = Root("Game");
			var game = gameRoot.AddComponent<Game>();
			gameRoot.AddComponent<DataTracker>();
			var configGameType = Root("ConfigGameType").AddComponent<ConfigGameType>();
			var inGame = Menu<InGameMenu>(canvas, MenuType.InGame, false, input, active: true);
			StandIn.SetField(menuManager, "_rootMenu", inGame);
			var mask = Child("Mask", canvas.gameObject, true);
			mask.SetActive(false);
			var maskComponent = mask.AddComponent<UIMaskComponent>();
			maskComponent.maskRendererPrefab = MaskRendererPrefab;

			game.maskComponent = maskComponent;
			game.inputManager = input;
			game.menuManager = menuManager;
			game.inGameMenu = inGame;
			game.configGameType = configGameType;
			game.scoreMultiplier = 1;
			game.parseInitializerPrefab = ParsePrefab;

			// The booster button carries its price and question mark; ConfigGameType shows it once boosters are on.
			var booster = inGame.replacePieceBoosterButton;
			booster.onClick.AddListener(game.OnReplacePieceBooster);
			inGame.replacePieceBoosterPriceText.transform.SetParent(booster.transform, false);
			inGame.questionMarkGO.transform.SetParent(booster.transform, false);
			booster.gameObject.SetActive(false);
			Wire(inGame, "PauseButton", inGame.OnPause);
			var trash = Child("TrashCan", inGame.gameObject, true);
			trash.transform.position = new Vector3(-3 * (CubeSize + Spacing) / 1.5f, -6.5f, 0);
			Animator(trash);
			inGame.trashCan = trash.AddComponent<TrashCan>();
			inGame.trashCan.pieceTarget = Child("PieceTarget", trash, true).transform;
			var pack = Child("StarterPack", inGame.gameObject, true);
			var packModel = pack.AddComponent<StarterPackModelInGame>();
			var packContent = Child("PackButtonContent", pack, true);
			packContent.SetActive(false);
			StandIn.SetField(packModel, "PackButtonContent", packContent);
			Fill(packModel, packContent.transform);
			var activate = new UnityEvent();
			activate.AddListener(inGame.OnStarterPack);
			StandIn.SetField(packModel, "ActivateEvent", activate);
			StandIn.SetField(pack.AddComponent<StarterPackControllerInGame>(), "packModel", packModel);

			StandIn.SetField(configGameType, "gameTypes", new[] {
				GameType(Configuration.Mode.Normal, board, SingleTrayPieceGenerator),
				GameType(Configuration.Mode.Vanilla, board, SingleTrayPieceGenerator),
				GameType(Configuration.Mode.NextPiece, board, SingleTrayPieceGenerator),
				GameType(Configuration.Mode.ThreePiece, multiBoard, ThreePiecePieceGenerator) });
			var tutorial = Root("MultiPieceTutorial").AddComponent<MultiPieceTutorial>();
			StandIn.SetField(configGameType, "multiPieceTutorial", tutorial);
			StandIn.SetField(tutorial, "game", game);
			StandIn.SetField(tutorial, "gameMenu", inGame);
			StandIn.SetField(tutorial, "multiPieceTray", multiTray);
			StandIn.SetField(tutorial, "Finger", FingerPrefab);
			StandIn.SetField(tutorial, "maskComponent", maskComponent);
			StandIn.SetField(tutorial, "tutPieces", new List<tutorialPieces> {
				new tutorialPieces { blockTypes = new[] { BlockType.ONE }, pieceTypes = PieceType.SINGLE },
				new tutorialPieces { blockTypes = new[] { BlockType.ONE }, pieceTypes = PieceType.SINGLE },
				new tutorialPieces { blockTypes = new[] { BlockType.ONE, BlockType.TWO }, pieceTypes = PieceType.DOUBLE } });
			StandIn.SetField(tutorial, "Steps", new[] {
				TutStep(new Vector2(1, 2)), TutStep(new Vector2(2, 2)), TutStep(new Vector2(3, 2), new Vector2(4, 2)) });

			var pause = Menu<PauseMenu>(canvas, MenuType.Pause, true, input, LocalizationKeys.PAUSED);
			pause.soundSprites = OnOff();
			Wire(pause, "SoundButton", pause.OnSoundToggle);
			Wire(pause, "ResumeButton", pause.OnPlay);
			Wire(pause, "RestartButton", pause.OnRestart);
			Wire(pause, "HomeButton", pause.OnHome);

			var gameOver = Menu<GameOverMenu>(canvas, MenuType.GameOver, false, input);
			gameOver.watchAdButton.gameObject.SetActive(false);   // no code uses it
			var levelButton = Button(Child("LevelButton", gameOver.gameObject, true));
			gameOver.levelWidget = Fill(levelButton.gameObject.AddComponent<LevelWidget>());
			levelButton.onClick.AddListener(gameOver.levelWidget.OnClick);
			levelButton.onClick.AddListener(gameOver.OnLevelInfo);
			Wire(gameOver, "HomeButton", gameOver.OnHome);
			Wire(gameOver, "RestartButton", gameOver.OnRestart);
			Wire(gameOver, "CoinInfoButton", gameOver.OnCoinInfo);
			Wire(gameOver, "MergedInfoButton", gameOver.OnMergedInfo);
			Wire(gameOver, "StoreButton", gameOver.OnStore);
			var share = Child("SharePanel", gameOver.gameObject, true);
			gameOver.sharePanel = Fill(share.AddComponent<SharePanel>());
			gameOver.sharePanel.screenshotCamera = Child("ScreenshotCamera", share).AddComponent<Camera>();
			var shareContent = Child("ShareButton", share, true).AddComponent<ShareContent>();
			shareContent.ID = "score";
			Button(shareContent.gameObject).onClick.AddListener(shareContent.OnShare);
			gameOver.shareOverlayPrefab = ShareOverlayPrefab;
			gameOver.shareInfos = new[] { new GameOverMenu.ShareImageInfo { prefab = ShareOverlayPrefab, ID = "score", includeGrid = true } };

			var videoMenu = Menu<RewardedVideoMenu>(canvas, MenuType.RewardedVideo, true, input);
			Wire(videoMenu, "WatchButton", videoMenu.OnWatch);
			Wire(videoMenu, "CloseButton", videoMenu.OnClose);
			Wire(videoMenu, "PopupCloseButton", videoMenu.OnClose);
			Store(Menu<InGameStoreMenu>(canvas, MenuType.InGameStore, true, input, LocalizationKeys.STORE));
			Closable(Menu<CoinInfoPopup>(canvas, MenuType.CoinInformationPopup, true, input, LocalizationKeys.TUTORIAL_UI_COINS_EARNED));
			Closable(Menu<MergedInfoPopup>(canvas, MenuType.MergedInformationPopup, true, input, LocalizationKeys.TUTORIAL_UI_MERGED));
			Closable(Menu<LevelInfoPopup>(canvas, MenuType.LevelInformationPopup, true, input, LocalizationKeys.LEVEL));
			Closable(Menu<BoosterTutorialPopup>(canvas, MenuType.BoosterTutorialPopup, true, input, LocalizationKeys.TUTORIAL_TRASH_SWAP_NEXT_PIECE));
			Closable(Menu<Popup>(canvas, MenuType.MTutorialPopup, true, input, LocalizationKeys.TUTORIAL_M_INFORMATION));
			SharedMenus(canvas, input, "inGame");
			Services(canvas);
		}

		// ---------------------------------------------------------------- parts

		static Camera CameraAndEvents()
		{
			var go = Root("Main Camera");
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0, 0, -10);
			var camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 10;
			Root("EventSystem").AddComponent<EventSystem>();
			return camera;
		}

		/// <summary>The canvas holds the MenuManager; every menu is a direct child of it.</summary>
		static Transform Canvas(out MenuManager menuManager)
		{
			var canvas = Root("Canvas", true);
			((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			canvas.AddComponent<Canvas>();
			menuManager = canvas.AddComponent<MenuManager>();
			return canvas.transform;
		}

		/// <summary>Menus both scenes present: the message popup, the reward popup, the starter pack; the loading circle.</summary>
		static void SharedMenus(Transform canvas, InputManager input, string trackingType)
		{
			var generic = Menu<GenericPopup>(canvas, MenuType.GenericPopup, true, input);
			Wire(generic, "OkButton", generic.OnClose);
			Wire(generic, "ActionButton", generic.OnAction);
			Wire(generic, "CancelButton", generic.OnClose);
			Closable(Menu<RewardMenu>(canvas, MenuType.Reward, true, input));
			var pack = Menu<StarterPackPopUpController>(canvas, MenuType.StarterPack, true, input, LocalizationKeys.STARTER_PACK);
			var model = Fill(Child("Offer", pack.gameObject, true).AddComponent<StarterPackPopUpModel>());
			var purchase = pack.gameObject.AddComponent<StarterPackagePurchase>();
			StandIn.SetField(pack, "starterPackModel", model);
			StandIn.SetField(pack, "starterPackagePurchase", purchase);
			StandIn.SetField(pack, "popUpActivationTypeForTrack", trackingType);
			Wire(pack, "BuyStarterPackButton", purchase.OnBuyStarterPack);
			Closable(pack);
			Child("LoadingCircle", canvas.gameObject, true).AddComponent<LoadingCircle>();
		}

		static void Services(Transform canvas)
		{
			Root("AudioManager").AddComponent<AudioManager>().canvases = new[] { canvas.GetComponent<Canvas>() };
			Root("FloatingTextManager").AddComponent<FloatingTextManager>();
		}

		static void Store(StoreMenu store)
		{
			Wire(store, "CoinDoublerButton", store.OnBuyCoinDoubler);
			Wire(store, "RemoveAdsButton", store.OnBuyRemoveAds);
			Wire(store, "MediumPackButton", () => store.OnBuyCoins(1));
			Wire(store, "LargePackButton", () => store.OnBuyCoins(2));
			Wire(store, "XLargePackButton", () => store.OnBuyCoins(6));
			Wire(store, "CloseButton", store.OnClose);
		}

		static void Closable(Popup popup) { Wire(popup, "CloseButton", popup.OnClose); }

		static TBoard Board<TBoard, TTray>(GameObject root, out TTray tray) where TBoard : global::Board where TTray : PieceTray
		{
			var board = root.AddComponent<TBoard>();
			StandIn.SetField(board, "_grid", Child("Grid", root).AddComponent<GridSystem.Grid>());
			tray = Child("PieceTray", root).AddComponent<TTray>();
			StandIn.SetField(board, "_pieceTray", tray);
			StandIn.SetField(board, "_gridSize", 5);
			StandIn.SetField(board, "_spacing", Spacing);
			StandIn.SetField(board, "_cubeSize", CubeSize);
			var circle = Child("RotateCircle", tray.gameObject);
			tray.rotateCircleSpriteRenderer = Sprite(circle, Color.white);
			tray.rotateCircleAnimator = Animator(circle);
			return board;
		}

		static ConfigGameType.GameType GameType(Configuration.Mode mode, global::Board board, PieceGenerator generator)
		{
			return new ConfigGameType.GameType { mode = mode, board = board, pieceGenerator = generator };
		}

		static TutSteps TutStep(params Vector2[] cells)
		{
			var c = cells[0];
			var place = GridSystem.Grid.GetPositionForGridIndex((int)c.x, (int)c.y, -2.5f * CubeSize - 2 * Spacing, 2.5f * CubeSize + 2 * Spacing, CubeSize, Spacing);
			return new TutSteps { isRotating = false, PositionPlace = place, GridPosition = cells };
		}

		static Animator Animator(GameObject go)
		{
			var animator = go.AddComponent<Animator>();
			// The default state name and clip length are set directly on this Animator. A Unity
			// Animator takes its states and clip lengths from an Animator Controller asset.
			animator.defaultState = "Idle";
			animator.clipLength = 0.3f;
			return animator;
		}

		static ToggleSprites OnOff()
		{
			Sprite on = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2), off = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2);
			on.name = "on";
			off.name = "off";
			return new ToggleSprites { onSprite = on, offSprite = off };
		}

		// ---------------------------------------------------------------- UI: menus, generic fields and buttons

		/// <summary>A menu under the canvas: type and overlay flag as serialized, its unassigned UI fields filled, an optional
		/// localized title. Menus other than the root start inactive.</summary>
		static T Menu<T>(Transform canvas, MenuType type, bool overlay, InputManager input, LocalizationKeys? title = null, bool active = false) where T : Menu
		{
			var go = Child(type.ToString(), canvas.gameObject, true);
			go.SetActive(active);
			var menu = go.AddComponent<T>();
			StandIn.SetField(menu, "_type", type);
			StandIn.SetField(menu, "_isOverlay", overlay);
			if (menu is Popup popup) popup.inputManager = input;
			Fill(menu);
			if (title.HasValue)
			{
				var text = Child("Title", Container(menu).gameObject, true).AddComponent<Text>();
				var localized = text.gameObject.AddComponent<LocalizedText>();
				localized.key = title.Value;
				localized.defaultString = title.Value.ToString();
			}
			return menu;
		}

		static readonly Type[] FilledTypes = { typeof(Text), typeof(Button), typeof(Image), typeof(GameObject), typeof(RectTransform), typeof(Transform) };

		/// <summary>Gives each unassigned Text/Button/Image/GameObject/RectTransform/Transform field (public or [SerializeField]) a
		/// child object named after it; a popup's innerPanel and an expanding menu's content are made first and hold the
		/// rest. Other serialized fields get what Unity's serializer gives them (empty arrays, lists and strings).</summary>
		public static T Fill<T>(T component, Transform container = null) where T : Component
		{
			// In Unity, an object reference field left unassigned in a scene stays null. Here each
			// unassigned Text, Button, Image, GameObject, RectTransform or Transform field gets a
			// new child object, so a null check on such a field finds a value that a real scene
			// would not give. Fields whose names end in Prefab are skipped and stay null, as in
			// Unity.
			var fields = SerializedFields(component.GetType()).OrderBy(f => f.Name == "content" || f.Name == "innerPanel" ? 0 : 1).ToList();
			foreach (var f in fields)
			{
				var value = f.GetValue(component);
				if (value is UnityEngine.Object o ? o != null : value != null) continue;
				// A field of a plain [Serializable] class type stays null here. Unity's serializer
				// gives such a field a new instance.
				if (FilledTypes.Contains(f.FieldType) && !f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
				{
					var parent = container ?? Container(component);
					var go = Child(f.FieldType == typeof(Button) ? ButtonName(f.Name) : f.Name, parent.gameObject, true);
					f.SetValue(component, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Button) ? Button(go)
						: f.FieldType == typeof(RectTransform) || f.FieldType == typeof(Transform) ? go.transform : (object)go.AddComponent(f.FieldType));
				}
				else if (f.FieldType == typeof(string)) f.SetValue(component, "");
				else if (f.FieldType.IsArray) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(f.FieldType));
			}
			return component;
		}

		static IEnumerable<System.Reflection.FieldInfo> SerializedFields(Type type)
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(flags))
					if (!f.IsInitOnly && (f.Attributes & System.Reflection.FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
		}

		/// <summary>Where a menu's parts go: an expanding menu's content, a popup's inner panel, else the object itself.</summary>
		static Transform Container(Component c)
		{
			if (c is ExpandingMenu e && e.content != null) return e.content;
			if (c is Popup p && p.innerPanel != null) return p.innerPanel;
			return c.transform;
		}

		static string ButtonName(string field)
		{
			var name = char.ToUpperInvariant(field[0]) + field.Substring(1);
			return name.EndsWith("Button") ? name : name + "Button";
		}

		/// <summary>A button as the UI menu makes one: Image and Button, an icon (child 0) and a label.</summary>
		public static Button Button(GameObject go)
		{
			go.AddComponent<Image>().sprite = Blank;
			var button = go.AddComponent<Button>();
			Child("Icon", go, true).AddComponent<Image>().sprite = Blank;
			Child("Label", go, true).AddComponent<Text>();
			return button;
		}

		/// <summary>Wires a handler to the button of that name in the menu (the object made for a field, or a new one), as the
		/// editor wires a button's On Click list.</summary>
		static void Wire(Component owner, string buttonName, UnityAction handler)
		{
			var container = owner as Transform ?? Container(owner);
			var go = owner.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)
				.FirstOrDefault(g => string.Equals(g.name, buttonName, StringComparison.OrdinalIgnoreCase));
			if (go == null) go = Child(buttonName, container.gameObject, true);
			go.name = buttonName;
			var button = go.GetComponent<Button>() ?? Button(go);
			// AddListener adds a runtime listener, not a persistent one like those in the editor's
			// On Click list. So a later onClick.RemoveAllListeners() drops these handlers here,
			// while in Unity it would leave editor-wired handlers in place.
			button.onClick.AddListener(handler);
		}

		static void Wire(GameObject owner, string buttonName, UnityAction handler) { Wire(owner.transform, buttonName, handler); }
	}
}
