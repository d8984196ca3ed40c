using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class SaveTests
	{
		/// <summary>
		/// The moves that carry a fresh data folder through the tutorial; until it is finished no
		/// round is saved.
		/// </summary>
		static readonly string[] Tutorial = { "press PlayButton", "place 1 2", "place 3 2", "tap", "place 3 0" };

		static Dictionary<string, string> Mode(string mode) { return new Dictionary<string, string> { { "GAME_MODE", mode } }; }

		static string Run(string dir, string mode, params string[] commands) { return PlayerRun.Run(dir, commands, Mode(mode)); }

		/// <summary>What a resumed round must show again: the score line, the board and the tray, per `screen`.</summary>
		static string[] Rounds(string output)
		{
			// Singleline lets the lazy ".*?" run from a board header across lines to the next tray
			// line. Each screen of a round so gives two matches: its score line, then its board
			// with the tray.
			return Regex.Matches(output, @"scoreText: \d+|board \(.*?\ntray: [^\n]*", RegexOptions.Singleline).Select(m => m.Value).ToArray();
		}

		/// <summary>
		/// Preference lines are a tab-separated type tag, key and value. This is null when no round
		/// is saved.
		/// </summary>
		static string SavedState(string dir) { return File.ReadAllLines(Path.Combine(dir, "PlayerPrefs.txt")).FirstOrDefault(l => l.StartsWith("s\tgameState\t")); }

		/// <summary>A data folder with the tutorial done, <paramref name="endCount"/> rounds ended and this saved round.</summary>
		static string Saved(int endCount, string gameState)
		{
			string dir = PlayerRun.NewDataDir();
			// One line per key, "i" for an int and "s" for a string, in the layout the game reads
			// back.
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"),
				"i\tinitial_tutorial_finished\t1\ni\tgame_end_count\t" + endCount + "\ns\tgameState\t" + gameState + "\n");
			return dir;
		}

		/// <summary>A round whose board is full but for the top left cell, with a ONE to drop there: the last move.</summary>
		static string LastMove()
		{
			// Every cell but (0,0), since x + y > 0. The type steps by 1 along x and by 2 along y,
			// modulo 4, so no two side-by-side cells match: (1,0) is 5, (0,1) is 6, (1,1) is 7.
			var blocks = from x in Enumerable.Range(0, 5) from y in Enumerable.Range(0, 5) where x + y > 0
				select "{\"position\":{\"x\":" + x + ",\"y\":" + y + "},\"type\":" + (4 + (x + 2 * y) % 4) + "}";
			// An end count of 1 keeps the restore out of the tutorial's spawn rules.
			return Saved(1, "{\"board\":{\"maxUnlockedBlock\":2,\"blockData\":[" + string.Join(",", blocks) + "],\"activePiece\":{\"blocks\":[1],\"rotation\":0},"
				+ "\"previewPiece\":{\"blocks\":[1],\"rotation\":0}},\"score\":{\"merges\":5,\"rawScore\":50,\"coins\":4},\"analytics\":{}}");
		}

		static string FirstScene(string output) { return Regex.Match(output, "scene: (\\w+)").Groups[1].Value; }

		[Fact]
		public void ARoundLeftByPauseHomeOrQuitComesBackAsItWasOnTheNextStart()
		{
			string dir = PlayerRun.NewDataDir();
			// Killed while in the background.
			string left = Run(dir, "Normal", Tutorial.Concat(new[] { "place 0 0", "tap", "screen", "pause", "quit" }).ToArray());
			string resumed = Run(dir, "Normal", "screen", "press PauseButton", "press HomeButton", "screen", "quit-app");
			// Take(2) keeps the first screen's score and board; the later screen is the main menu.
			Assert.Equal(Rounds(left), Rounds(resumed).Take(2));
			Assert.Contains("scene: MainMenu", resumed);
			// Going home kept the save, so the next start opens the round again.
			string again = Run(dir, "Normal", "screen", "quit-app");
			Assert.Equal("Game", FirstScene(again));
			Assert.Equal(Rounds(left), Rounds(again));
			Assert.Equal(Rounds(left), Rounds(Run(dir, "Normal", "screen", "quit")));
			Assert.DoesNotContain("Exception", left + resumed + again);
		}

		[Fact]
		public void ThePauseMenuResumesRestartsGoesHomeAndTogglesSound()
		{
			string output = Run(Saved(1, "{\"board\":{\"maxUnlockedBlock\":2,\"blockData\":[{\"position\":{\"x\":0,\"y\":4},\"type\":3}],"
				+ "\"activePiece\":{\"blocks\":[1],\"rotation\":0},\"previewPiece\":{\"blocks\":[2],\"rotation\":0}},\"score\":{\"merges\":1,\"rawScore\":6,\"coins\":0},\"analytics\":{}}"),
				"Normal", "press PauseButton", "press SoundButton", "screen", "press ResumeButton", "place 2 2", "screen",
				"press PauseButton", "press RestartButton", "screen", "press PauseButton", "press HomeButton", "screen", "quit-app");
			var screens = output.Split("scene: ").Skip(1).ToArray();
			Assert.Contains("menu: InGame > Pause", screens[0]);
			Assert.Contains("SoundButton[off]", screens[0]);
			Assert.Contains(" 2  . . 1 . .", screens[1]);   // input works after resume
			Assert.Contains("scoreText: 0", screens[2]);
			// Restart clears the block saved at (0,4) along with the score.
			Assert.Contains(" 4  . . . . .", screens[2]);
			Assert.StartsWith("MainMenu", screens[3]);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void TheBackKeyClosesTheTopMenuAndWaitsWhileInputIsOff()
		{
			string output = Run(LastMove(), "Normal", "back", "screen", "back", "screen", "place 0 0", "back", "wait 300", "screen",
				"back", "press StoreButton", "back", "screen", "back", "press SettingsButton", "back", "screen", "quit");
			var menus = Regex.Matches(output, "menu: (.*)").Select(m => m.Groups[1].Value).ToArray();
			// The back pressed while the round-end coins count up (taps off) does not close the popup.
			Assert.Equal(new[] { "InGame > Pause", "InGame", "InGame > RewardedVideo", "InGame > GameOver", "MainMenu" }, menus);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void NoSaveDuringTheTutorialOrOfAFinishedRound()
		{
			string dir = PlayerRun.NewDataDir();
			Run(dir, "Normal", "press PlayButton", "place 1 2", "pause", "quit-app");
			Assert.Null(SavedState(dir));
			Assert.Equal("MainMenu", FirstScene(Run(dir, "Normal", "screen", "quit")));

			dir = LastMove();
			// The wait lets the round end, and the finished round's save is dropped.
			Assert.Contains("menu: InGame > RewardedVideo", Run(dir, "Normal", "place 0 0", "wait 300", "screen", "pause", "quit-app"));
			Assert.Null(SavedState(dir));
			Assert.Equal("MainMenu", FirstScene(Run(dir, "Normal", "screen", "quit")));
		}

		[Fact]
		public void ATurnedPairIsSavedAsClockwiseQuarterTurnsAndComesBackTheSameWay()
		{
			// No round ended yet: the restore runs under the tutorial's spawn rules.
			string dir = Saved(0, "{\"board\":{\"maxUnlockedBlock\":2,\"blockData\":[],\"activePiece\":{\"blocks\":[1,2],\"rotation\":0},"
				+ "\"previewPiece\":{\"blocks\":[1,2],\"rotation\":0}},\"score\":{\"merges\":0,\"rawScore\":0,\"coins\":0},\"analytics\":{}}");
			Run(dir, "Normal", "tap", "pause", "quit");
			// One tap is one clockwise quarter turn, saved as 90.
			Assert.Contains("\"activePiece\":{\"blocks\":[1,2],\"rotation\":90}", SavedState(dir));
			string output = Run(dir, "Normal", "screen", "place 2 2", "screen", "quit");
			Assert.Contains("tray: [1 2] rot 90", output);
			// One clockwise turn puts the first block on top.
			Assert.Contains(" 2  . . 1 . .\n 3  . . 2 . .", output);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void ThreePieceTraySlotsTurnsScoreCountersAndVideoFlagRoundTrip()
		{
			// In the three-piece mode the single board is null and the round lives in
			// multiPieceBoard. The null tray slot is an empty one, shown as "1:-".
			string state = "{\"board\":null,\"multiPieceBoard\":{\"maxUnlockedBlock\":3,\"blockData\":[{\"position\":{\"x\":0,\"y\":4},\"type\":3}],"
				+ "\"trayPieces\":[{\"blocks\":[1,2],\"rotation\":90},null,{\"blocks\":[2,3],\"rotation\":270}]},\"score\":{\"merges\":2,\"rawScore\":7,\"coins\":1},"
				+ "\"analytics\":{\"duration\":5.0,\"blocksPlaced\":4,\"moveCount\":3,\"rotationCount\":2,\"piecesPlaced\":3},\"isVideoRewardActive\":true}";
			string dir = Saved(1, state);
			string output = Run(dir, "ThreePiece", "screen", "pause", "quit");
			Assert.Contains("tray: 0:[1 2] rot 90  1:-  2:[2 3] rot 270", output);
			string saved = SavedState(dir);
			// The trailing comma or brace ends each number, so that 4 cannot match 40.
			foreach (string part in new[] { "\"trayPieces\":[{\"blocks\":[1,2],\"rotation\":90},null,{\"blocks\":[2,3],\"rotation\":270}]",
				"\"score\":{\"merges\":2,\"rawScore\":7,\"coins\":1}", "\"blocksPlaced\":4,", "\"moveCount\":3,", "\"rotationCount\":2,",
				"\"piecesPlaced\":3}", "\"isVideoRewardActive\":true" })
				Assert.Contains(part, saved);
			// Three clockwise turns: the first block below.
			Assert.Contains(" 1  . . 3 . .\n 2  . . 2 . .", Run(dir, "ThreePiece", "place 2 2 2", "screen", "quit"));
		}
	}
}
