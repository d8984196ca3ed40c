// The player's run loop: runs frames, feeds touches, taps and keys as a finger and the device's buttons would, and prints
// what a player would see as text. Program.Main reads commands from standard input; tests call Start and Run in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MenuSystem;

namespace Player
{
	public class GamePlayer
	{
		/// <summary>Frames run after each command; a drop also waits (up to MaxSettleFrames) until the next piece can be taken
		/// or a menu comes up.</summary>
		public int SettleFrames = 30;
		public int MaxSettleFrames = 300;
		/// <summary>Set before Start to play offline in this mode (the Initial scene's OfflineGameMode and OfflineMode).</summary>
		public Configuration.Mode? OfflineMode;
		public bool HasQuit { get; private set; }

		Vector2 _finger;
		bool _fingerDown;

		/// <summary>Clears the engine, builds the assets and loads the first scene; returns what was printed.</summary>
		public string Start(string firstScene = "Initial")
		{
			return Capture(() =>
			{
				StandIn.Reset();
				HasQuit = false;
				_fingerDown = false;
				GameAssets.Build();
				Scenes.Register(OfflineMode);
				try { StandIn.LoadFirstScene(firstScene); }
				catch (Exception e) { Console.WriteLine("[Exception] " + e); }
				Frames(SettleFrames);
			});
		}

		/// <summary>Runs one command line; returns what it printed.</summary>
		public string Run(string command) { return Capture(() => Execute(command)); }

		static string Capture(Action action)
		{
			var old = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try { action(); }
			finally { Console.SetOut(old); }
			return output.ToString();
		}

		void Execute(string line)
		{
			var args = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0 || args[0].StartsWith("#")) return;
			if (HasQuit) { Console.WriteLine("error: the game has ended"); return; }
			try
			{
				switch (args[0].ToLowerInvariant())
				{
					case "press": Press(string.Join(" ", args.Skip(1))); Frames(SettleFrames); break;
					case "touch": Down(World(args)); Frames(SettleFrames); break;
					case "drag": MoveTo(World(args)); Frames(SettleFrames); break;
					case "release": MoveTo(World(args)); Up(); Settle(); break;
					case "touchcell": Down(Cell(args)); Frames(SettleFrames); break;
					case "dragcell": DragCell(Cell(args)); Frames(SettleFrames); break;
					case "releasecell": DragCell(Cell(args)); Up(); Settle(); break;
					case "tap": Tap(TrayPiece(args, 1)); Frames(SettleFrames); break;
					case "place": Place(TrayPiece(args, 3), Cell(args)); Settle(); break;
					case "back": StandIn.PressKey(KeyCode.Escape); Frames(SettleFrames); break;
					case "pause": StandIn.ApplicationPause(true); break;
					case "resume": StandIn.ApplicationPause(false); Frames(SettleFrames); break;
					case "quit-app": StandIn.ApplicationQuit(); HasQuit = true; break;
					case "wait": Frames(int.Parse(args[1], CultureInfo.InvariantCulture)); break;
					case "screen": Console.Write(ScreenText()); break;
					case "help": Console.Write(Help); break;
					case "quit": HasQuit = true; break;
					default: Console.WriteLine("error: unknown command '" + args[0] + "' (type help)"); break;
				}
			}
			catch (PlayerError e) { Console.WriteLine("error: " + e.Message); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("error: bad arguments for '" + args[0] + "' (type help)"); }
			catch (Exception e) { Console.WriteLine("[Exception] " + e); }
			if (StandIn.QuitRequested && !HasQuit) { Console.WriteLine("the application quit"); HasQuit = true; }
		}

		class PlayerError : Exception { public PlayerError(string message) : base(message) { } }

		// ---------------------------------------------------------------- frames

		public void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				try { StandIn.Frame(); }
				catch (Exception e) { Console.WriteLine("[Exception] " + e); }
			}
		}

		/// <summary>After a drop: the settle frames, then until the next piece can be taken, a menu is up or the scene has no
		/// board.</summary>
		void Settle()
		{
			Frames(SettleFrames);
			for (int i = 0; i < MaxSettleFrames && !Idle(); i++) Frames(1);
		}

		bool Idle()
		{
			var board = ActiveBoard();
			var menus = UnityEngine.Object.FindObjectOfType<MenuManager>();
			if (_fingerDown || board == null || (menus != null && menus.activeMenu != menus.rootMenu)) return true;
			try
			{
				var pieces = (board.pieceTray is MultiPieceTray multi ? multi.piecesArray.Cast<IPiece>() : new[] { board.pieceTray.CurrentPiece })
					.Where(p => !Gone(p)).ToList();
				return pieces.Count > 0 && pieces.All(Pickable);
			}
			catch (NullReferenceException) { return false; }
		}

		static bool Gone(IPiece piece) { return piece == null || (piece is UnityEngine.Object o && o == null); }

		static bool Pickable(IPiece piece)
		{
			var collider = piece.transform.GetComponent<BoxCollider2D>();
			return piece.transform.gameObject.activeInHierarchy && collider != null && collider.enabled;
		}

		// ---------------------------------------------------------------- input

		/// <summary>Clicks a visible, interactable button by its object's name, as a tap on it would: refused while the event
		/// system is off or the loading circle covers the screen, and for a button behind the menu on top.</summary>
		void Press(string name)
		{
			var named = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
			var usable = named.Where(b => b.IsActive() && b.IsInteractable()).ToList();
			if (usable.Count == 0) throw new PlayerError(named.Count == 0 ? "no button '" + name + "' on the screen (see screen)" : "button '" + name + "' is not interactable");
			if (EventSystem.current == null) throw new PlayerError("input is blocked (the event system is off)");
			if (LoadingCircle.isVisible) throw new PlayerError("the loading circle covers the screen");
			var top = TopMenu();
			var button = usable.FirstOrDefault(b => top != null && Under(b.transform, top.transform))
				?? usable.FirstOrDefault(b => b.GetComponentInParent<Menu>() == null);
			if (button == null) throw new PlayerError("button '" + name + "' is behind the " + (top == null ? "top" : top.type.ToString()) + " menu");
			// A real tap reaches onClick through the EventSystem's raycast and pointer events, so
			// the button's place on the screen and anything drawn over it matter. Here the
			// listeners are invoked directly, and only the checks above decide whether the press
			// lands.
			button.onClick.Invoke();
		}

		void Queue(Vector2 screen, TouchPhase phase)
		{
			StandIn.Touch(screen, phase);
			_finger = screen;
			_fingerDown = phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
			Frames(1);
		}

		void Down(Vector3 world)
		{
			if (_fingerDown) Up();
			Queue(ToScreen(world), TouchPhase.Began);
		}

		void MoveTo(Vector3 world, int steps = 10)
		{
			if (!_fingerDown) throw new PlayerError("no finger is down (touch first)");
			Vector2 from = _finger, to = ToScreen(world);
			for (int i = 1; i <= steps; i++) Queue(Vector2.Lerp(from, to, i / (float)steps), TouchPhase.Moved);
		}

		void Up()
		{
			if (!_fingerDown) throw new PlayerError("no finger is down (touch first)");
			Queue(_finger, TouchPhase.Ended);
		}

		/// <summary>Moves the finger so that the held piece's first block ends over the cell (the piece floats above the finger
		/// while dragged); without a held piece the finger itself goes to the cell.</summary>
		void DragCell(Vector3 cell)
		{
			var piece = HeldPiece();
			if (piece == null) { if (_fingerDown) MoveTo(cell); else Down(cell); return; }
			for (int i = 0; i < 20 && piece != null && piece.blocks.Count > 0; i++)
			{
				var delta = cell - piece.blocks[0].transform.position;
				delta.z = 0;
				Queue(ToScreen(World(_finger) + delta / Math.Max(1, 12 - i)), TouchPhase.Moved);
			}
		}

		void Tap(IPiece piece)
		{
			Down(piece.transform.position);
			Up();
		}

		void Place(IPiece piece, Vector3 cell)
		{
			Down(piece.transform.position);
			Frames(2);
			DragCell(cell);
			Up();
		}

		static Piece HeldPiece()
		{
			var selected = UnityEngine.Object.FindObjectsOfType<InputSystem.Selectable>().FirstOrDefault(s => s.isSelected);
			return selected == null ? null : selected.GetComponent<Piece>();
		}

		// ---------------------------------------------------------------- positions

		static Camera MainCamera()
		{
			var camera = Camera.main;
			if (camera == null) throw new PlayerError("this scene has no camera");
			return camera;
		}

		static Vector2 ToScreen(Vector3 world) { var p = MainCamera().WorldToScreenPoint(world); return new Vector2(p.x, p.y); }

		static Vector3 World(Vector2 screen)
		{
			var camera = MainCamera();
			var p = camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, -camera.transform.position.z));
			return new Vector3(p.x, p.y, 0);
		}

		static Vector3 World(string[] args)
		{
			return new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0);
		}

		static Board ActiveBoard() { return UnityEngine.Object.FindObjectOfType<Board>(); }

		static GridSystem.GridBlock[][] Cells()
		{
			var board = ActiveBoard();
			var cells = board == null || board.grid == null ? null : board.grid.GetGridBlocks();
			if (cells == null) throw new PlayerError("no board on the screen");
			return cells;
		}

		static Vector3 Cell(string[] args)
		{
			int col = int.Parse(args[1], CultureInfo.InvariantCulture), row = int.Parse(args[2], CultureInfo.InvariantCulture);
			var cells = Cells();
			if (row < 0 || row >= cells.Length || col < 0 || col >= cells[row].Length) throw new PlayerError("no cell " + col + " " + row);
			var p = cells[row][col].transform.position;
			return new Vector3(p.x, p.y, 0);
		}

		/// <summary>The tray piece to take: the current one, or the given slot of the three-piece tray.</summary>
		static IPiece TrayPiece(string[] args, int slotArg)
		{
			var board = ActiveBoard();
			if (board == null) throw new PlayerError("no board on the screen");
			IPiece piece;
			if (board.pieceTray is MultiPieceTray multi)
			{
				int slot = args.Length > slotArg ? int.Parse(args[slotArg], CultureInfo.InvariantCulture) : Array.FindIndex(multi.piecesArray, p => p != null);
				piece = slot >= 0 && slot < multi.piecesArray.Length ? multi.piecesArray[slot] : null;
			}
			else piece = board.pieceTray.CurrentPiece;
			if (Gone(piece)) throw new PlayerError("no piece in the tray");
			return piece;
		}

		// ---------------------------------------------------------------- screen

		static Menu TopMenu()
		{
			var menus = UnityEngine.Object.FindObjectOfType<MenuManager>();
			return menus == null ? null : menus.activeMenu;
		}

		static bool Under(Transform t, Transform ancestor)
		{
			for (; t != null; t = t.parent) if (t == ancestor) return true;
			return false;
		}

		static string Label(Component c)
		{
			var name = c.gameObject.name;
			if (name == "Label" && c.transform.parent != null) return c.transform.parent.name;
			return name == "tempTextGC" ? "floating" : name;
		}

		/// <summary>What a player would see: the scene, the menu on top with its texts and buttons, the rest of the visible
		/// texts (score, coins), the board's cells and the tray's pieces.</summary>
		public static string ScreenText()
		{
			var s = new StringBuilder();
			s.AppendLine("scene: " + SceneManager.GetActiveScene().name);
			var top = TopMenu();
			var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text) && t.IsActive()).ToList();
			var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsActive()).ToList();
			if (top != null)
			{
				var stack = new List<string>();
				for (var m = top; m != null; m = m.presentingMenu) stack.Insert(0, m.type.ToString());
				s.AppendLine("menu: " + string.Join(" > ", stack));
				foreach (var t in texts.Where(t => Under(t.transform, top.transform))) s.AppendLine("  " + Label(t) + ": " + t.text.Replace("\n", " / "));
				var own = buttons.Where(b => Under(b.transform, top.transform)).Select(b => b.name + Icon(b) + (b.IsInteractable() ? "" : "(off)"));
				s.AppendLine("  buttons: " + string.Join(" ", own));
			}
			var rest = texts.Where(t => top == null || !Under(t.transform, top.transform)).Select(t => Label(t) + ": " + t.text.Replace("\n", " / ")).ToList();
			if (rest.Count > 0) s.AppendLine("also visible: " + string.Join(" | ", rest));
			var other = buttons.Where(b => top == null || b.GetComponentInParent<Menu>() == null).Select(b => b.name).ToList();
			if (other.Count > 0) s.AppendLine("other buttons: " + string.Join(" ", other));
			if (LoadingCircle.isVisible) s.AppendLine("loading circle shown");
			var board = ActiveBoard();
			var cells = board == null || board.grid == null ? null : board.grid.GetGridBlocks();
			if (cells != null && cells.Length > 0 && cells[0][0] != null)
			{
				s.AppendLine("board (col row; . empty, x closed, 1-8 block level):");
				s.AppendLine("    " + string.Join(" ", Enumerable.Range(0, cells[0].Length)));
				for (int row = 0; row < cells.Length; row++)
					s.AppendLine(" " + row + "  " + string.Join(" ", cells[row].Select(CellChar)));
				s.AppendLine("tray: " + Tray(board.pieceTray));
			}
			return s.ToString();
		}

		/// <summary>A toggle button's icon (its first child's named sprite) as [on] or [off]; other buttons show nothing.</summary>
		static string Icon(Button b)
		{
			var image = b.transform.childCount > 0 ? b.transform.GetChild(0).GetComponent<Image>() : null;
			return image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name) ? "[" + image.sprite.name + "]" : "";
		}

		static string CellChar(GridSystem.GridBlock cell)
		{
			if (cell.HasElement() && cell.element != null) return ((int)cell.element.GetBlock().type).ToString();
			return cell.HasElement() ? "?" : cell.isDisabled ? "x" : ".";
		}

		static string Tray(PieceTray tray)
		{
			if (!tray.gameObject.activeInHierarchy) return "hidden";
			if (tray is MultiPieceTray multi)
				return multi.piecesArray == null ? "-" : string.Join("  ", multi.piecesArray.Select((p, i) => i + ":" + PieceText(p)));
			try
			{
				IPiece current = tray.CurrentPiece, next = tray.PreviewPiece;
				return PieceText(current) + (!Gone(next) && next != current ? "  next: " + PieceText(next, false) : "");
			}
			catch (NullReferenceException) { return "-"; }
		}

		static string PieceText(IPiece piece, bool takeable = true)
		{
			if (Gone(piece)) return "-";
			var text = "[" + string.Join(" ", piece.blocks.Select(b => (int)b.type)) + "]";
			if (piece.blocks.Count > 1) text += " rot " + piece.rotation;
			return !takeable || Pickable(piece) ? text : text + " (moving)";
		}

		public const string Help =
@"commands (one per line; each runs frames until the game settles):
  press <Button>          tap the button of that name (see 'screen' for the buttons shown)
  touch x y | drag x y | release x y            finger down / move / up at world position x y
  touchcell c r | dragcell c r | releasecell c r the same at grid cell column c, row r (0 0 = top left);
                          dragging a held piece moves it so its first block is over the cell
  tap [slot]              tap the tray piece (turns a pair); slot 0-2 in the three-piece tray
  place c r [slot]        take the tray piece and drop it with its first block on cell c r
  back                    the device's back key
  pause | resume          the app goes to the background / comes back
  quit-app                the app is closed (OnApplicationQuit) and the player ends
  wait N                  run N frames (30 per second)
  screen                  print what is on the screen
  help | quit
buttons:
  main menu:   PlayButton SettingsButton StoreButton VideoRewardButton StarterPackButton
  settings:    SoundButton NotificationButton ContactButton FacebookButton TwitterButton LanguageButton
               AboutUsButton RestorePurchaseButton CloseButton
  language:    Language_<LANGUAGE> (e.g. Language_EN) CloseButton      about us: CloseButton
  store:       CoinDoublerButton RemoveAdsButton MediumPackButton LargePackButton XLargePackButton CloseButton
  video popups: WatchButton Permanent2xButton CloseButton
  in game:     PauseButton ReplacePieceBoosterButton
  pause:       ResumeButton RestartButton HomeButton SoundButton
  game over:   RestartButton HomeButton CoinInfoButton MergedInfoButton LevelButton StoreButton ShareButton
  coins video: WatchButton CloseButton PopupCloseButton AcceptButton
  popups:      OkButton ActionButton CancelButton (message), CloseButton (info, reward, starter pack),
               BuyStarterPackButton (starter pack)
";
	}
}
