/*
 * Tests the store: the product list and a failed fetch, cancelled and paid purchases, the starter
 * pack offer and countdown, the coin doubler, restoring owned products at start, and the request
 * queue inside Store. Out-of-process runs are read with Screens and Field; in-process tests mark
 * the next purchase as paid through the billing class's test hook and then check balances, store
 * flags and logged tracking. QueueStore and Request reach Store's protected queue methods directly
 * to trace the order in which requests run and are destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.StoreSystem;
using UnityEngine;
using Prime31;
using Xunit;

namespace Tests
{
	public class StoreTests
	{
		/// <summary>
		/// Returns the first run of non-space characters after "name: " at a word boundary, or an
		/// empty string when the field is missing.
		/// </summary>
		static string Field(string screen, string name) { return Regex.Match(screen, "\\b" + name + ": (\\S+)").Groups[1].Value; }
		/// <summary>
		/// Skip(1) drops the output before the first screen, and the cut at "\n[" ends each screen
		/// at the first following line that starts with a bracket.
		/// </summary>
		static string[] Screens(string output) { return output.Split("scene: ").Skip(1).Select(s => s.Split("\n[")[0]).ToArray(); }
		/// <summary>
		/// Starts a round and leaves it through the pause menu.
		/// </summary>
		static readonly string[] PlayAndGoHome = { "press PlayButton", "press PauseButton", "press HomeButton" };

		[Fact]
		public void TheStoreListsItsProductsWithPricesAndAFailedFetchShowsTheError()
		{
			var screen = Screens(PlayerRun.Run(PlayerRun.NewDataDir(), "press StoreButton", "screen", "quit"))[0];
			Assert.Contains("menu: MainMenu > Store", screen);
			Assert.Equal("500", Field(screen, "mediumPackRewardText"));
			foreach (var price in new[] { "mediumPackPriceText", "largePackPriceText", "xlargePackPriceText", "coinDoublerPriceText", "removeAdsPriceText" })
				Assert.Matches("^\\$\\d+\\.\\d\\d$", Field(screen, price));

			// The environment flag makes the product fetch fail, which shows an error popup
			// instead of the store.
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
			// Each of the three unpaid presses logs one cancel event, and the coin balance stays
			// 0.
			Assert.Equal(3, Regex.Matches(output, "store_funnel \\{type: cancel").Count);
			Assert.DoesNotContain("reason: purchase", output);
			Assert.Equal("0", Field(screens[1], "coinText"));
		}

		[Fact]
		public void TheStarterPackUnlocksOnTheThirdStartShowsOnceInGameAndBuysThroughTheStore()
		{
			// screens[0] follows one abandoned round, screens[1] the third round's start,
			// screens[2] the main menu after it, screens[3] the offer after an unpaid buy,
			// screens[4] the next round.
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), PlayAndGoHome.Concat(new[] { "screen" }).Concat(PlayAndGoHome)
				.Concat(new[] { "press PlayButton", "screen", "press CloseButton", "press PauseButton", "press HomeButton", "screen",
					"press StarterPackButton", "press BuyStarterPackButton", "screen", "press CloseButton", "press PlayButton", "screen", "quit" }).ToArray());
			var screens = Screens(output);
			Assert.DoesNotContain("StarterPackButton", screens[0]);
			Assert.Contains("menu: InGame > StarterPack", screens[1]);
			Assert.Contains("StarterPackButton", screens[2]);
			// Shown just after the first offer, the full two days remain.
			Assert.Equal("2d", Field(screens[2], "TimeText"));
			// Unpaid: the cancel leaves the offer open and grants nothing.
			Assert.Contains("menu: MainMenu > StarterPack", screens[3]);
			Assert.Equal("$5.99", Field(screens[3], "DisountedText"));
			Assert.Contains("Making the purchase: 5", output);
			// The trailing newline shows the offer popup is not opened again in game.
			Assert.Contains("menu: InGame\n", screens[4]);
			Assert.DoesNotContain("reason: purchase", output);
		}

		[Fact]
		public void TheStarterPackCountsDownFromTheFirstOfferAndExpiresAfterTwoDays()
		{
			// Writes the prefs file as tab-separated type, key and value lines, with
			// first_time_date as DateTime.ToBinary of now minus the given days; 1.5 days ago
			// leaves 2 − 1.5 = 0.5 day, shown as "0d 12h", and 2.01 is past the two days, so the
			// button is gone.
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
			string dir = EconomyTests.LastMoveOfARound(35, "i\thas_coin_doubler\t1\n");
			// The 70 asserted below is twice the 35 passed in.
			string output = PlayerRun.Run(dir, "place 0 0", "wait 60", "screen", "quit");
			Assert.Contains("reason: score_reward, amount: 70", output);
			Assert.Equal("70", Field(Screens(output)[0].Split("also visible:")[1], "coinText"));
		}

		[Fact]
		public void APaidPurchaseGrantsItsGoodsOnceAndTheRefusedVerificationTracksNoRevenue()
		{
			// The prefs line sets three ended games, the count the starter pack offer needs.
			using (var game = new InProcessGame("i\tgame_end_count\t3"))
			{
				var store = ServiceLocator.GetStore();
				var storeManager = MergedServiceProvider.GetService<StoreManager>();
				// A paid purchase and an unpaid one queued behind it: each request runs alone and gets its own answer.
				var answers = new List<string>();
				GoogleIAB.TestSetNextPurchasePaid(true);
				store.PurchaseProductWithType(ProductType.PACK_LARGE, p => { answers.Add("paid " + p.id); return true; }, e => answers.Add(e.ToString()));
				store.PurchaseProductWithType(ProductType.PACK_XLARGE, p => { answers.Add("paid " + p.id); return true; }, e => answers.Add(e.ToString()));
				game.Run("wait 10");
				Assert.Equal(new[] { "paid coins_large", "PURCHASE_CANCELLED" }, answers);

				GoogleIAB.TestSetNextPurchasePaid(true);
				string screen = game.Run("press StoreButton", "press MediumPackButton", "screen");
				Assert.Contains("menu: MainMenu > Reward", screen);
				Assert.Equal("500", Field(screen, "priceText"));
				Assert.Equal(500, ServiceLocator.GetFinance().GetBalance());

				// The starter pack: 3400 coins and the coin doubler.
				GoogleIAB.TestSetNextPurchasePaid(true);
				screen = game.Run("press CloseButton", "press StarterPackButton", "press BuyStarterPackButton", "screen");
				Assert.Contains("'Starter Pack'", screen);
				// 500 from the medium pack plus the starter pack's 3400 gives 3900.
				Assert.Equal(3900, ServiceLocator.GetFinance().GetBalance());
				GoogleIAB.TestSetNextPurchasePaid(true);
				game.Run("press OkButton", "press StoreButton", "press RemoveAdsButton", "press OkButton");
				Assert.True(storeManager.hasStarterPack);
				Assert.True(storeManager.hasCoinDoubler);
				Assert.True(storeManager.hasRemoveAds);
				Assert.False(ServiceLocator.GetAdvertising().CanShowInterstitial(MoPubAdUnits.INTERSTITIAL));

				// Verified only with the store's key, which is not here: every purchase is tracked, no revenue is.
				string log = game.Log.ToString();
				// Four purchases were paid in this test (large pack, medium pack, starter pack, ad
				// removal), each giving one failed verification and one tracking event.
				Assert.Equal(4, Regex.Matches(log, "Verification failed").Count);
				Assert.Equal(4, Regex.Matches(log, "\\[AppLovin\\] Event iap").Count);
				Assert.DoesNotContain("revenue", log);

				game.Run("press PlayButton");
				Assert.Equal(new Color(120f / 255f, 90f / 255f, 33f / 255f), UnityEngine.Object.FindObjectOfType<InGameMenu>().coinText.color);

				// Restarted: the coin pack was consumed and is not granted again; the starter pack and ad removal stay.
				game.Restart();
				Assert.Equal(3900, ServiceLocator.GetFinance().GetBalance());
				Assert.True(MergedServiceProvider.GetService<StoreManager>().hasStarterPack);
				Assert.True(MergedServiceProvider.GetService<StoreManager>().hasRemoveAds);
			}
		}

		[Fact]
		public void OwnedProductsAreRestoredOnStartAndTheSettingsRestoreClosesTheLoadingCircle()
		{
			using (var game = new InProcessGame())
			{
				Assert.Equal(0, ServiceLocator.GetFinance().GetBalance());
				// Bought on another device (or not consumed before the app closed), and a product this version no longer sells.
				GoogleIAB.TestAddOwnedPurchase("remove_ads");
				GoogleIAB.TestAddOwnedPurchase("coins_large");
				GoogleIAB.TestAddOwnedPurchase("retired_product");
				game.Restart();
				Assert.True(MergedServiceProvider.GetService<StoreManager>().hasRemoveAds);
				// coins_large is consumed and granted once, remove_ads is restored as owned, and
				// retired_product adds nothing.
				Assert.Equal(3000, ServiceLocator.GetFinance().GetBalance());
				game.Restart();
				Assert.Equal(3000, ServiceLocator.GetFinance().GetBalance());
				Assert.True(MergedServiceProvider.GetService<StoreManager>().hasRemoveAds);
				// Only the consumed coin purchase is tracked as a purchase; an owned item restored on each start is not.
				Assert.Single(Regex.Matches(game.Log.ToString(), "Verification failed"));

				game.Run("press SettingsButton");
				// Called directly; afterwards the loading circle is hidden and a popup shows over
				// Settings.
				UnityEngine.Object.FindObjectOfType<SettingsMenu>().OnRestorePurchases();
				string screen = game.Run("screen");
				Assert.False(LoadingCircle.isVisible);
				Assert.Contains("menu: MainMenu > Settings > GenericPopup", screen);
			}
		}

		/// <summary>
		/// A Store whose network-facing members do nothing, exposing the protected MakeRequest,
		/// OnRequestComplete and ClearQueue.
		/// </summary>
		class QueueStore : Store
		{
			public QueueStore() : base(null) { }
			public override event OnPurchaseProductHandler OnPurchaseProduct { add { } remove { } }
			public override void FetchProducts(Action<bool> callback = null) { }
			public override void RestorePurchases(Action<bool, Product[]> callback) { }
			public override void PurchaseProductWithType(int productType, Func<Product, bool> confirm, Action<StoreError> failure) { }
			public void Make(IStoreRequest request) { MakeRequest(request); }
			public void Complete() { OnRequestComplete(); }
			public void Clear() { ClearQueue(); }
		}

		/// <summary>
		/// Logs its name when executed and "/" plus its name when destroyed, so the list shows both
		/// orders.
		/// </summary>
		class Request : IStoreRequest
		{
			readonly List<string> _log; readonly string _name;
			public Request(List<string> log, string name) { _log = log; _name = name; }
			public void Execute() { _log.Add(_name); }
			public void Destroy() { _log.Add("/" + _name); }
		}

		[Fact]
		public void StoreRequestsRunOneAtATimeAndAFailureDropsTheQueued()
		{
			var log = new List<string>();
			var store = new QueueStore();
			store.Make(new Request(log, "a"));
			store.Make(new Request(log, "b"));
			store.Make(new Request(log, "c"));
			// a runs at once while b and c wait; completing a destroys it and starts b.
			Assert.Equal(new[] { "a" }, log);
			store.Complete();
			Assert.Equal(new[] { "a", "/a", "b" }, log);
			// A failed fetch clears the queue and completes its request: c never runs.
			store.Clear();
			store.Complete();
			store.Make(new Request(log, "d"));
			// Clear drops c, completing b destroys it, and d runs at once because nothing else is
			// queued.
			Assert.Equal(new[] { "a", "/a", "b", "/b", "d" }, log);
		}
	}
}
