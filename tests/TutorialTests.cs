using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Script.Framework.Services.Finance.Transaction;
using com.brataren.tentenworld.finance.transactions;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TutorialTests
	{
		static string Prefs(string dir) { return File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")); }

		/// <summary>The n-th "screen" of a run, with what was logged until the next one.</summary>
		static string Screen(string output, int n)
		{
			var parts = output.Split("scene: ");
			return parts[n + 1];
		}

		static string Board(string screen)
		{
			int start = screen.IndexOf("    0 1");
			return screen.Substring(start, screen.IndexOf("tray:") - start);
		}

		[Fact]
		public void TheFirstRoundIsTheScriptedTutorialThenRoundsStartNormally()
		{
			string dir = PlayerRun.NewDataDir();
			string output = PlayerRun.Run(dir, "press PlayButton", "screen",
				"place 0 0", "place 1 2", "place 3 2", "place 3 0", "screen", "tap", "screen", "place 3 0", "screen", "quit-app");
			Assert.DoesNotContain("Exception", output);
			// Step 1: only the two target cells are open and a drop elsewhere is refused.
			Assert.Contains(" 2  x . . x x", Screen(output, 0));
			Assert.Contains("tray: [1 1]", Screen(output, 0));
			// Step 3: the pair cannot be dragged before it is turned; the finger says tap.
			Assert.Contains(" 0  x x x . x", Screen(output, 1));
			Assert.Contains("tray: [2 2] rot 0", Screen(output, 1));
			Assert.Contains("floating: Tap!", Screen(output, 1));
			Assert.Contains("tray: [2 2] rot 90", Screen(output, 2));
			// Finished: the board opens, the flag is stored, the banner shows; the round goes on with tutorial spawning
			// (no preview).
			string done = Screen(output, 3);
			Assert.Contains(" 1  . . . 3 .", done);
			Assert.Contains("tray: [2]", done);
			Assert.DoesNotContain("next:", done);
			Assert.Contains("Showing banner", output);
			Assert.Contains("initial_tutorial_finished\t1", Prefs(dir));

			// The tutorial never starts again; until a game end rounds spawn as in the tutorial, then normally.
			output = PlayerRun.Run(dir, "press PlayButton", "screen", "press PauseButton", "press RestartButton", "screen");
			Assert.DoesNotContain("Mask is ready", output);
			Assert.DoesNotContain("x", Board(Screen(output, 0)));
			Assert.DoesNotContain("next:", Screen(output, 0));
			Assert.Contains("next:", Screen(output, 1));
			Assert.Contains("ReplacePieceBoosterButton", Screen(output, 1));
		}

		[Fact]
		public void ThreePieceModePlaysTheMultiPieceTutorial()
		{
			string dir = PlayerRun.NewDataDir();
			string output = PlayerRun.Run(dir, new[] { "press PlayButton", "screen", "place 1 2 1", "place 0 0 0", "screen",
				"place 1 2 0", "place 2 2 1", "place 3 2 2", "screen" }, new Dictionary<string, string> { { "GAME_MODE", "ThreePiece" } });
			Assert.DoesNotContain("Exception", output);
			Assert.Contains(" 2  x . x x x", Screen(output, 0));
			Assert.Contains("tray: 0:[1]  1:[1]  2:[1 2]", Screen(output, 0));
			// Only the step's piece may be taken, and only to the step's cell.
			Assert.Contains("tray: 0:[1]  1:[1]  2:[1 2]", Screen(output, 1));
			Assert.Contains(" 2  x . x x x", Screen(output, 1));
			// The three ONEs merge into a TWO; then the board opens with a new tray.
			string done = Screen(output, 2);
			Assert.Contains(" 2  . . . 2 2", done);
			Assert.DoesNotContain("x", Board(done));
			Assert.Contains("initial_tutorial_finished\t1", Prefs(dir));
		}

		[Fact]
		public void TappingAnMBlockShowsTheMPopup()
		{
			string dir = PlayerRun.NewDataDir();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			StandIn.Reset();
			DB db = new PlayerPrefsDB();
			db.Awake();
			db.SetBool("initial_tutorial_finished", true);
			db.SetInt("game_end_count", 1);
			db.SetString("gameState", "{\"board\":{\"maxUnlockedBlock\":7,\"blockData\":[{\"position\":{\"x\":0,\"y\":0},\"type\":7}]," +
				"\"activePiece\":{\"blocks\":[2],\"rotation\":0},\"previewPiece\":{\"blocks\":[1],\"rotation\":0}},\"score\":{},\"analytics\":{}}", save: true);

			string output = PlayerRun.Run(dir, "screen", "touchcell 0 0", "release 0 0", "screen", "press CloseButton", "quit-app");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains(" 0  7 . . . .", Screen(output, 0));
			Assert.Contains("menu: InGame > MTutorialPopup", Screen(output, 1));
			// The question mark over the M is shown on this device once.
			Assert.Contains("m_first_display_key\t0", Prefs(dir));
		}

		[Fact]
		public void AShortDragBackStaysOnThePage()
		{
			StandIn.Reset();
			// Five pages of 400 in a 400-wide view, the content's left edge at the view's left, resting on page 2.
			var view = new GameObject("Pages", typeof(RectTransform));
			view.SetActive(false);
			((RectTransform)view.transform).sizeDelta = new Vector2(400, 300);
			var content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
			content.SetParent(view.transform);
			content.anchorMin = content.anchorMax = content.pivot = new Vector2(0, 0.5f);
			content.sizeDelta = new Vector2(2000, 300);
			var pages = view.AddComponent<PagedScrollRect>();
			pages.content = content;
			pages.pageWidth = 400;
			pages.indicatorPanel = view.AddComponent<IndicatorPanel>();
			pages.indicatorPanel.indicators = new UnityEngine.UI.Image[0];
			view.SetActive(true);
			pages.horizontalNormalizedPosition = 0.5f;

			// A 20-point drag back, below the flip threshold.
			var drag = new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(20, 0) };
			pages.OnBeginDrag(drag);
			pages.OnDrag(drag);
			pages.OnEndDrag(drag);
			StandIn.Frames(30);
			Assert.Equal(0.5f, pages.horizontalNormalizedPosition, 3);
		}

		/// <summary>Coins as the game's ledger records a purchase of them.</summary>
		static void GiveCoins(string dir, int amount)
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			var file = (string)typeof(Persistence).GetField("FILE", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			string ledgerDir = Path.GetDirectoryName(file);
			var names = new[] { "trxpers", "trxsign" };
			var kept = Array.ConvertAll(names, n => File.Exists(Path.Combine(ledgerDir, n)) ? File.ReadAllBytes(Path.Combine(ledgerDir, n)) : null);
			Array.ForEach(names, n => File.Delete(Path.Combine(ledgerDir, n)));
			TRXFacade.BalanceUpdate(Reason.PURCHASE, amount);
			if (ledgerDir == dir) return;
			for (int i = 0; i < names.Length; i++)
			{
				File.Copy(Path.Combine(ledgerDir, names[i]), Path.Combine(dir, names[i]));
				if (kept[i] == null) File.Delete(Path.Combine(ledgerDir, names[i]));
				else File.WriteAllBytes(Path.Combine(ledgerDir, names[i]), kept[i]);
			}
		}

		[Fact]
		public void TheFirstBoosterTapExplainsTheBoosterThenItWorks()
		{
			string dir = PlayerRun.NewDataDir();
			GiveCoins(dir, 600);
			string output = PlayerRun.Run(dir, "press PlayButton", "place 1 2", "place 3 2", "tap", "place 3 0", "press PauseButton",
				"press RestartButton", "press ReplacePieceBoosterButton", "screen", "press CloseButton", "press ReplacePieceBoosterButton",
				"wait 60", "screen");
			Assert.DoesNotContain("Exception", output);
			string popup = Screen(output, 0);
			Assert.Contains("menu: InGame > BoosterTutorialPopup", popup);
			Assert.Contains("boosterPriceText: 250", popup);
			Assert.Contains("coinText: 600", popup);
			// The second tap buys the swap: no popup again, the coins are spent.
			string after = Screen(output, 1);
			Assert.Contains("menu: InGame\n", after);
			Assert.Contains("coinText: 350", after);
		}
	}
}
