using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Scripts.Framework.Services;
using Player;
using Prime31;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game run in this test process (for what only a test's own call can do, such as a paid purchase). Start
	/// clears the game's registries first and End clears them again, so they are left as found; a restart is another
	/// Start on the same folder (the billing stand-in's owned purchases, like Google's, stay).
	/// </summary>
	static class InProcessGame
	{
		public static GamePlayer Start(string dataDir)
		{
			End();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			var player = new GamePlayer();
			player.Start();
			return player;
		}

		public static void End()
		{
			MergedServiceProvider.Destroy();
			((System.Collections.IDictionary)typeof(ServiceLocator).GetField("serviceDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			typeof(ServiceLocator).GetProperty("isBooted").SetValue(null, false);
		}
	}

	public class StoreTests
	{
		static string Field(string screen, string name) { return Regex.Match(screen, "\\b" + name + ": (\\S+)").Groups[1].Value; }
		static string[] Screens(string output) { return output.Split("scene: ").Skip(1).Select(s => s.Split("\n[")[0]).ToArray(); }
		static readonly string[] PlayAndGoHome = { "press PlayButton", "press PauseButton", "press HomeButton" };

		[Fact]
		public void TheStoreListsItsProductsWithPricesAndAFailedFetchShowsTheError()
		{
			var screen = Screens(PlayerRun.Run(PlayerRun.NewDataDir(), "press StoreButton", "screen", "quit"))[0];
			Assert.Contains("menu: MainMenu > Store", screen);
			Assert.Equal("500", Field(screen, "mediumPackRewardText"));
			foreach (var price in new[] { "mediumPackPriceText", "largePackPriceText", "xlargePackPriceText", "coinDoublerPriceText", "removeAdsPriceText" })
				Assert.Matches("^\\$\\d+\\.\\d\\d$", Field(screen, price));

			screen = Screens(PlayerRun.Run(PlayerRun.NewDataDir(), new[] { "press StoreButton", "screen", "quit" },
				new Dictionary<string, string> { { "BILLING_UNAVAILABLE", "1" } }))[0];
			Assert.Contains("menu: MainMenu > GenericPopup", screen);
			Assert.Contains("Could not load the store items", screen);
		}

		[Fact]
		public void AnUnpaidPurchaseIsCancelledAndGrantsNothing()
		{
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), "press StoreButton", "press MediumPackButton", "press CoinDoublerButton",
				"press RemoveAdsButton", "screen", "press CloseButton", "press PlayButton", "screen", "quit");
			var screens = Screens(output);
			Assert.Contains("menu: MainMenu > Store\n", screens[0]);
			Assert.DoesNotContain("loading circle", output);
			Assert.Equal(3, Regex.Matches(output, "store_funnel \\{type: cancel").Count);
			Assert.DoesNotContain("reason: purchase", output);
			Assert.Equal("0", Field(screens[1], "coinText"));
		}

		[Fact]
		public void TheStarterPackUnlocksOnTheThirdStartShowsOnceInGameAndBuysThroughTheStore()
		{
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), PlayAndGoHome.Concat(new[] { "screen" }).Concat(PlayAndGoHome)
				.Concat(new[] { "press PlayButton", "screen", "press CloseButton", "press PauseButton", "press HomeButton", "screen",
					"press StarterPackButton", "press BuyStarterPackButton", "screen", "press CloseButton", "press PlayButton", "screen", "quit" }).ToArray());
			var screens = Screens(output);
			Assert.DoesNotContain("StarterPackButton", screens[0]);
			Assert.Contains("menu: InGame > StarterPack", screens[1]);
			Assert.Contains("StarterPackButton", screens[2]);
			Assert.Equal("2d", Field(screens[2], "TimeText"));
			// Unpaid: the cancel leaves the offer open and grants nothing.
			Assert.Contains("menu: MainMenu > StarterPack", screens[3]);
			Assert.Equal("$5.99", Field(screens[3], "DisountedText"));
			Assert.Contains("Making the purchase: 5", output);
			Assert.Contains("menu: InGame\n", screens[4]);
			Assert.DoesNotContain("reason: purchase", output);
		}

		[Fact]
		public void TheStarterPackCountsDownFromTheFirstOfferAndExpiresAfterTwoDays()
		{
			Func<double, string> mainMenuOfferedDaysAgo = days =>
			{
				string dir = PlayerRun.NewDataDir();
				File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), "i\tgame_end_count\t3\ni\ttime_setted\t1\ns\tfirst_time_date\t"
					+ DateTime.Now.AddDays(-days).ToBinary() + "\n");
				return Screens(PlayerRun.Run(dir, "screen", "quit"))[0];
			};
			var screen = mainMenuOfferedDaysAgo(1.5);
			Assert.Contains("StarterPackButton", screen);
			Assert.Equal("0d 12h", Regex.Match(screen, "TimeText: (.*)").Groups[1].Value.Trim());
			Assert.DoesNotContain("StarterPackButton", mainMenuOfferedDaysAgo(2.01));
		}

		[Fact]
		public void TheCoinDoublerDoublesTheCoinsOfARound()
		{
			string dir = PlayerRun.NewDataDir();
			var blocks = Enumerable.Range(1, 24).Select(i => "{\"position\":{\"x\":" + i % 5 + ",\"y\":" + i / 5 + "},\"type\":" + (2 + (i % 5 + i / 5) % 2) + "}");
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), "i\tinitial_tutorial_finished\t1\ni\tgame_end_count\t1\ni\thas_coin_doubler\t1\ns\tgameState\t"
				+ "{\"board\":{\"maxUnlockedBlock\":2,\"blockData\":[" + string.Join(",", blocks) + "],\"activePiece\":{\"blocks\":[1],\"rotation\":0},"
				+ "\"previewPiece\":{\"blocks\":[1],\"rotation\":0}},\"score\":{\"merges\":0,\"rawScore\":0,\"coins\":35},\"analytics\":{}}\n");
			string output = PlayerRun.Run(dir, "place 0 0", "wait 60", "screen", "quit");
			Assert.Contains("reason: score_reward, amount: 70", output);
			Assert.Equal("70", Field(Screens(output)[0].Split("also visible:")[1], "coinText"));
		}
	}
}
