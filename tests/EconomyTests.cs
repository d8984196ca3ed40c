/*
 * Checks coins, levels, the replace-piece booster, the game-over info popups and the encrypted
 * coin ledger. Most tests start from a saved last move built by LastMoveOfARound, run the game
 * with text commands and read fields from the printed screen dumps. The rest drive an
 * InProcessGame and call the finance, ledger and level services directly. Coins are read back in a
 * second run on the same folder to show they were stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Script.Framework.Services.Finance.Transaction;
using Assets.Scripts.Framework.Services;
using com.brataren.tentenworld.finance.transactions;
using Xunit;

namespace Tests
{
	public class EconomyTests
	{
		/// <summary>
		/// Returns the first non-space token after "name: " at a word boundary, or an empty string
		/// when the field is absent.
		/// </summary>
		static string Field(string screen, string name) { return Regex.Match(screen, "\\b" + name + ": (\\S+)").Groups[1].Value; }
		/// <summary>
		/// Splits output at each "scene: " dump, drops the text before the first, and cuts each
		/// dump at the next newline followed by "[", so log lines after a dump are left out.
		/// </summary>
		static string[] Screens(string output) { return output.Split("scene: ").Skip(1).Select(s => s.Split("\n[")[0]).ToArray(); }

		/// <summary>A data folder with a saved round (tutorial done, one round ended before) whose board is full but for
		/// cell 0 0, without a group to merge: placing the tray's ONE there ends the round with the given coins.</summary>
		internal static string LastMoveOfARound(int coins, string prefs = "")
		{
			// Cells 1 to 24 fill the 5×5 board except (0,0); types alternate 2 and 3 by the parity
			// of x+y, so no neighbours match and the tray's 1 merges with nothing.
			var blocks = Enumerable.Range(1, 24).Select(i => "{\"position\":{\"x\":" + i % 5 + ",\"y\":" + i / 5 + "},\"type\":" + (2 + (i % 5 + i / 5) % 2) + "}");
			string state = "{\"board\":{\"maxUnlockedBlock\":2,\"blockData\":[" + string.Join(",", blocks) + "],\"activePiece\":{\"blocks\":[1],"
				+ "\"rotation\":0},\"previewPiece\":{\"blocks\":[1],\"rotation\":0}},\"score\":{\"merges\":0,\"rawScore\":0,\"coins\":" + coins + "},\"analytics\":{}}";
			string dir = PlayerRun.NewDataDir();
			// prefs is inserted verbatim, so each extra entry must end with its own newline.
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), "i\tinitial_tutorial_finished\t1\ni\tgame_end_count\t1\n" + prefs + "s\tgameState\t" + state + "\n");
			return dir;
		}

		// The round ends; the coins-earned popup (shown when a video is ready) is closed to reach the game-over menu.
		static readonly string[] EndTheRound = { "place 0 0", "wait 60", "press CloseButton", "wait 60" };

		static string Run(string dir, params object[] commands)
		{
			// Flattens arguments that are a string or a string[] into one command list; any other
			// type makes the cast throw.
			return PlayerRun.Run(dir, commands.SelectMany(c => c as string[] ?? new[] { (string)c }).ToArray());
		}

		[Fact]
		public void CoinsOfARoundAreKeptInTheEncryptedLedgerAcrossARestart()
		{
			string dir = LastMoveOfARound(35);
			var screens = Screens(Run(dir, "screen", EndTheRound, "screen", "quit-app"));
			// First start: GameConfig's StartingCoin is 0, so the first-start grant adds nothing.
			Assert.Equal("0", Field(screens[0], "coinText"));
			Assert.Contains("menu: InGame > GameOver", screens[1]);
			Assert.Equal("35", Field(screens[1], "coinsGainedText"));
			// The reason name does not appear as text in the ledger file, so the file is not
			// stored readable.
			Assert.DoesNotContain("SCORE_REWARD", File.ReadAllText(Path.Combine(dir, "trxpers")));

			// A second run on the same folder shows the 35 coins came back from disk.
			string output = Run(dir, "press PlayButton", "screen", "quit");
			Assert.Equal("35", Field(Screens(output)[0], "coinText"));
		}

		[Fact]
		public void ReachingALevelShowsThePopupAndRewardsCoins()
		{
			// 100 experience: one piece short of level 2 (100·1 + 1.2·1² = 101).
			string dir = LastMoveOfARound(35, "i\texperience_key\t100\n");
			string output = Run(dir, EndTheRound, "wait 150", "screen", "press CloseButton", "screen", "quit-app");
			var screens = Screens(output);
			Assert.Contains("menu: InGame > GameOver > Reward", screens[0]);
			Assert.Equal("250", Field(screens[0], "priceText"));
			Assert.Contains("Level 2", screens[0]);
			Assert.Equal("2", Field(screens[1], "levelText"));
			Assert.Contains("reason: level_up, amount: 250", output);

			output = Run(dir, "press PlayButton", "screen", "quit");
			// The 35 round coins plus the 250 level reward.
			Assert.Equal("285", Field(Screens(output)[0], "coinText"));
			Assert.Contains("i\tlevel_key\t2", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));
		}

		[Fact]
		public void TheBoosterReplacesThePieceForItsRisingPriceAndOffersTheStoreWhenCoinsAreShort()
		{
			string dir = LastMoveOfARound(1000);
			// Four booster presses in all, the first followed by CloseButton, with a screen dump
			// before the first press and after each later one.
			string output = Run(dir, EndTheRound, "press RestartButton", "screen", "press ReplacePieceBoosterButton", "press CloseButton",
				"press ReplacePieceBoosterButton", "screen", "press ReplacePieceBoosterButton", "screen", "press ReplacePieceBoosterButton", "screen", "quit");
			var screens = Screens(output);
			Assert.Equal("250", Field(screens[0], "replacePieceBoosterPriceText"));
			Assert.Equal("1000", Field(screens[0], "coinText"));
			Assert.Equal("500", Field(screens[1], "replacePieceBoosterPriceText"));
			Assert.Equal("750", Field(screens[1], "coinText"));
			// The price doubles with each purchase (250, 500, 1000) while coins go 1000, 750, 250.
			Assert.Equal("1000", Field(screens[2], "replacePieceBoosterPriceText"));
			Assert.Equal("250", Field(screens[2], "coinText"));
			// 250 coins for a price of 1000: the store is offered and nothing is spent.
			Assert.Contains("menu: InGame > InGameStore", screens[3]);
			Assert.Equal("$0.99", Field(screens[3], "mediumPackPriceText"));
			Assert.Equal("250", Field(screens[3], "coinText"));
			// Only two purchases are logged; the press that opened the store spent nothing.
			Assert.Equal(2, Regex.Matches(output, "reason: replace_piece_booster").Count);
		}

		[Fact]
		public void TheGameOverQuestionMarksOpenTheirInfoPopups()
		{
			string output = Run(LastMoveOfARound(35), EndTheRound, "press CoinInfoButton", "screen", "press CloseButton",
				"press MergedInfoButton", "screen", "press CloseButton", "press LevelButton", "screen", "quit");
			var screens = Screens(output);
			Assert.Contains("GameOver > CoinInformationPopup", screens[0]);
			Assert.Equal("35", Field(screens[0], "coinText"));
			Assert.Contains("GameOver > MergedInformationPopup", screens[1]);
			// The saved round records no merges, so mergedText is 0.
			Assert.Equal("0", Field(screens[1], "mergedText"));
			Assert.Contains("GameOver > LevelInformationPopup", screens[2]);
		}

		[Fact]
		public void EachQuestionMarkShowsUntilItsPopupIsOpenedOnce()
		{
			string prefs = File.ReadAllText(Path.Combine(LastMoveOfARound(35), "PlayerPrefs.txt"));
			using (var game = new InProcessGame(prefs))
			{
				// Reads whether the coins, merged and level question marks are active on the
				// current game-over menu.
				Func<bool[]> shown = () =>
				{
					var menu = UnityEngine.Object.FindObjectOfType<GameOverMenu>();
					return new[] { menu.coinsQuestionMarkGO.activeSelf, menu.mergedQuestionMarkGO.activeSelf, menu.levelWidget.questionMarkGO.activeSelf };
				};
				game.Run(EndTheRound);
				Assert.Equal(new[] { true, true, true }, shown());
				game.Run("press CoinInfoButton", "press CloseButton", "press LevelButton", "press CloseButton");
				Assert.Equal(new[] { false, true, false }, shown());

				// The next round's game over.
				ServiceLocator.GetDB().SetString("gameState", prefs.Split('\n').First(l => l.StartsWith("s\tgameState")).Split('\t')[2], true);
				// The saved gameState was written back with save, so the restart replays the same
				// last move; popups opened once stay remembered, so only the merged mark shows.
				game.Restart();
				game.Run(EndTheRound);
				Assert.Equal(new[] { false, true, false }, shown());
			}
		}

		[Fact]
		public void FinanceSpendsOnlyWhatTheLedgerHoldsAndATamperedLedgerIsWiped()
		{
			using (new InProcessGame())
			{
				var finance = ServiceLocator.GetFinance();
				string answers = "";
				// 35 coins cannot cover 50, so the first purchase is refused; after 250 more it
				// goes through: 35 + 250 − 50 = 235.
				finance.Reward(Reason.SCORE_REWARD, 35);
				finance.Purchase(Item.REPLACE_PIECE_BOOSTER, 50, () => answers += "spent ", () => answers += "refused ");
				finance.Reward(Reason.LEVEL_UP, 250);
				finance.Purchase(Item.REPLACE_PIECE_BOOSTER, 50, () => answers += "spent ", () => answers += "refused ");
				Assert.Equal("refused spent ", answers);
				Assert.Equal(235, finance.GetBalance());
				TRXFacade.BalanceUpdate(Reason.INITIAL, 100);
				TRXFacade.BalanceUpdate(Reason.INITIAL, 100);   // INITIAL is granted once
				TRXFacade.BalanceUpdate(Reason.PURCHASE, 0);    // a zero change is no transaction
				// 235 plus the first INITIAL grant of 100; the second grant and the zero change
				// add nothing.
				Assert.Equal(335, TRXFacade.GetBalance());
				// Four transactions: the 35 reward, the 250 reward, the 50 spent and the single
				// INITIAL grant.
				Assert.Equal(4, TRXFacade.GetTransactions().Count);

				// The ledger of a bigger balance under the old signature: the signature fails and all coins go.
				var files = InProcessGame.LedgerFiles;
				// files[1] is the signature kept here; files[0] is the ledger itself, overwritten
				// below.
				byte[] signature = File.ReadAllBytes(files[1]);
				TRXFacade.BalanceUpdate(Reason.PURCHASE, 5000);
				File.WriteAllBytes(files[1], signature);
				// The ledger no longer matches its signature, so the balance reads as 0.
				Assert.Equal(0, TRXFacade.GetBalance());

				TRXFacade.BalanceUpdate(Reason.PURCHASE, 500);
				// An unreadable ledger also reads as a zero balance.
				File.WriteAllText(files[0], "not a ledger");
				Assert.Equal(0, TRXFacade.GetBalance());
			}
		}

		[Fact]
		public void LevelThresholdsFollowLevelBaseExperienceAndMultiplier()
		{
			using (new InProcessGame())
			{
				var levels = MergedServiceProvider.GetService<LevelManager>();
				// Level n needs 100·(n-1) + 1.2·((n-1)·n/2)²: 101, 211, 343.
				levels.RewardExperience(100);
				Assert.Equal(1, levels.level);
				// 100 of the 101 needed for level 2, compared to three decimal places.
				Assert.Equal(100f / 101f, levels.progress, 3);
				levels.RewardExperience(1);
				Assert.Equal(2, levels.level);
				// 210 in all, one short of the 211 that level 3 needs.
				levels.RewardExperience(109);
				Assert.Equal(2, levels.level);
				levels.RewardExperience(133);   // 343: past level 3 straight to 4
				Assert.Equal(4, levels.level);
				// The unclaimed level-up still counts from level 1: three levels' coins are due.
				Assert.Equal(1, levels.pendingLevelUp.previousLevel);
			}
		}
	}
}
