using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.ABTesting;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using GooglePlayGames.BasicApi;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Util;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class RemoteTests
	{
		static string Prefs(params string[] lines)
		{
			string dir = PlayerRun.NewDataDir();
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), string.Join("\n", lines) + "\n");
			return dir;
		}

		[Fact]
		public void FetchedConfigIsAppliedAndKeptAndANewerVersionAsksForAnUpdate()
		{
			string dir = PlayerRun.NewDataDir(), file = Path.Combine(dir, "config.json");
			File.WriteAllText(file, "{\"params\":{\"Config_Version\":7,\"Coin_Multiplier\":3,\"Force_Update_Version\":{\"Android\":\"1.10.0\"}}}");
			var env = new Dictionary<string, string> { { "PARSE_CONFIG_FILE", file }, { "GAME_APP_VERSION", "1.9.5" } };
			string output = PlayerRun.Run(dir, new[] { "press PlayButton", "screen", "press ActionButton", "quit" }, env);
			Assert.Contains("menu: InGame > GenericPopup", output);
			Assert.Contains("OpenURL: market://details?id=", output);
			Assert.Contains("[Parse] Coin Multiplier: 3", output);
			Assert.Contains("start {type: newgame, goldBalance: 0, parseConfigVersion: 7", output);

			// Offline next time: the cached config is applied at start. The same version as asked for shows nothing.
			env = new Dictionary<string, string> { { "GAME_APP_VERSION", "1.10.0" } };
			output = PlayerRun.Run(dir, new[] { "screen", "press PlayButton", "screen", "quit" }, env);
			Assert.Contains("[Parse] Version: 7", output);
			Assert.DoesNotContain("GenericPopup", output);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void VersionsCompareNumericallyPartByPart()
		{
			Assert.True(new Version("1.9.5") < new Version("1.10.0"));
			Assert.True(new Version("2.0") > new Version("1.99.99"));
			Assert.False(new Version("2.1") < new Version("2.1.0") || new Version("2.1") > new Version("2.1.0"));
		}

		/// <summary>Serves one A/B test registration on a loopback port while the action runs.</summary>
		static T WithTestServer<T>(string response, Func<string, T> action)
		{
			int port = 20000 + new System.Random().Next(20000);
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/ab/");
				listener.Start();
				var serving = new Thread(() =>
				{
					try
					{
						while (true)
						{
							var context = listener.GetContext();
							byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/ab/register" ? response : "{}");
							context.Response.OutputStream.Write(body, 0, body.Length);
							context.Response.Close();
						}
					}
					catch (Exception) { }   // the listener stopped
				}) { IsBackground = true };
				serving.Start();
				try { return action("http://127.0.0.1:" + port); }
				finally { listener.Stop(); }
			}
		}

		[Fact]
		public void AServedVariantIsAppliedBeforeTheMenuKeptAndAddedToAnalytics()
		{
			string dir = PlayerRun.NewDataDir();
			string test = "{\"test_key\":\"t1\",\"end_date\":\"" + DateTime.UtcNow.AddDays(3).ToString("o")
				+ "\",\"variants\":{\"key\":\"v2\",\"data\":{\"game_mode\":\"ThreePiece\",\"gameplay_coin_reward\":5}}}";
			string output = WithTestServer(test, url =>
				PlayerRun.Run(dir, new[] { "press PlayButton", "screen", "quit" }, new Dictionary<string, string> { { "AB_TEST_URL", url } }));
			Assert.Contains("tray: 0:", output);                            // the variant's three-piece mode
			Assert.Contains("[GA] REG_TEST {test_key: t1, variant_key: v2, status: S", output);
			Assert.Contains("[GA] start {type: newgame", output);
			Assert.Contains("test_key: t1, variant_key: v2}", output);

			// No server now: the test joined is kept until its end date.
			output = PlayerRun.Run(dir, new[] { "press PlayButton", "screen", "quit" }, new Dictionary<string, string> { { "AB_TEST_URL", "http://127.0.0.1:1" } });
			Assert.Contains("tray: 0:", output);
			Assert.DoesNotContain("Making a test request", output);
		}

		[Fact]
		public void WithNoServerOrAStoredVariantNoLongerValidTheDefaultConfigurationStarts()
		{
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), new[] { "press PlayButton", "screen", "quit" },
				new Dictionary<string, string> { { "AB_TEST_URL", "http://127.0.0.1:1" } });
			Assert.Contains("[ABTest] 20102", output);                       // the request failed
			Assert.Contains("tray: [1 1] rot 0", output);                     // the default mode's first piece

			string stored = "{\"testKey\":\"t0\",\"variantKey\":\"a\",\"endDate\":\"2100-01-01T00:00:00Z\",\"variant\":{\"game_mode\":\"ThreePiece\",\"removed_key\":1}}";
			output = PlayerRun.Run(Prefs("i\tab_new_user_key\t0", "s\tab_active_test_key\t" + stored), "press PlayButton", "screen", "quit");
			Assert.Contains("tray: [1 1] rot 0", output);
			Assert.DoesNotContain("[Exception]", output);
		}

		[Fact]
		public void VariantsAreValidatedAndTestsEndAtTheirEndDate()
		{
			Assert.True(Configuration.IsVariantValid(JObject.Parse("{\"game_mode\":\"Vanilla\",\"gameplay_coin_reward\":3}")));
			Assert.False(Configuration.IsVariantValid(JObject.Parse("{\"game_mode\":\"Vanilla\",\"unknown\":3}")));
			Assert.False(Configuration.IsVariantValid(JObject.Parse("{\"unknown\":3}")));
			Assert.False(Configuration.IsVariantValid(JObject.Parse("{\"gameplay_coin_reward\":\"many\"}")));
			Assert.True(new GABTest("t", "v", DateTime.UtcNow.AddMinutes(1), null).isActive);
			Assert.False(new GABTest("t", "v", DateTime.UtcNow.AddMinutes(-1), null).isActive);
		}

		[Fact]
		public void ANewHighScoreIsKeptReportedToPlayGamesAndShown()
		{
			string dir = PlayerRun.NewDataDir();
			string output = PlayerRun.Run(dir, "press PlayButton", "place 1 2", "place 3 2", "pause", "resume", "screen", "quit");
			Assert.Contains("highScoreText: 3", output);
			Assert.Contains("[GA] highscore {score: 3", output);
			Assert.Contains("[PlayGames] Score 3 reported to", output);

			// Next launch: kept, and reported again when Play Games signs in.
			output = PlayerRun.Run(dir, "press PlayButton", "screen", "quit");
			Assert.Contains("highScoreText: 3", output);
			Assert.Contains("[PlayGames] Score 3 reported to", output);
		}

		[Fact]
		public void TheHighScoreOnlyRisesAndGoesToPlayGamesAndToFacebookOnceLoggedIn()
		{
			// A new launch: Play Games' sign-in (kept by the plug-in for the process) starts afresh.
			var playGames = typeof(GooglePlayGames.PlayGamesPlatform).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
			object signedIn = playGames.GetValue(null);
			playGames.SetValue(null, null);
			var ledger = InProcessGame.SaveLedger();
			string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			var player = InProcessGame.Start(Prefs("s\thighscore\t3000000000"));
			try
			{
				long playGamesScore = -1, facebookScore = -1;
				Action loadPlayGamesScore = () => GooglePlayGames.PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID",
					LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data => playGamesScore = data.PlayerScore.value);
				loadPlayGamesScore();
				player.Frames(2);
				Assert.Equal(3000000000L, playGamesScore);               // posted whole when Play Games signed in

				bool loggedIn = false;
				ServiceLocator.GetFacebook().Login(() => loggedIn = true, still => { });
				player.Frames(30);
				Assert.True(loggedIn);
				var highScore = ServiceLocator.GetHighScore();
				highScore.NewScore(20);
				highScore.NewScore(3000000005L);
				player.Frames(10);
				highScore.NewScore(3000000001L);
				player.Frames(10);
				Assert.Equal(3000000005L, highScore.GetHighScore());
				ServiceLocator.GetFacebook().GetMyScore(score => facebookScore = score, () => { });
				loadPlayGamesScore();
				player.Frames(2);
				Assert.Equal(3000000005L, facebookScore);
				Assert.Equal(3000000005L, playGamesScore);
			}
			finally
			{
				Facebook.Unity.FB.LogOut();
				InProcessGame.End();
				InProcessGame.RestoreLedger(ledger);
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
				playGames.SetValue(null, signedIn);
			}
		}

		[Fact]
		public void RetentionDaysUserIdAndCrashReportingAcrossLaunches()
		{
			string install = Json.Serialize(DateTime.UtcNow.AddDays(-1.5)), paused = Json.Serialize(DateTime.UtcNow.AddHours(-1));
			string dir = Prefs("s\tinstall_date_key\t" + install, "s\tpause_date_key\t" + paused);
			string first = PlayerRun.Run(dir, "quit-app"), second = PlayerRun.Run(dir, "quit");
			Assert.Contains("[Adjust] event Day_1_Retention", first);
			Assert.DoesNotContain("Day_7", first);
			Assert.DoesNotContain("Retention", second);
			string user = Regex.Match(first, "USER ID (\\w+)").Groups[1].Value;
			Assert.NotEmpty(user);
			Assert.Contains("USER ID " + user, second);
			Assert.Contains("[CrashReporting] Init YOUR_UNITY_PROJECT_ID 1.0.0, user " + user, second);
		}

		class Recorder : Analytics
		{
			public readonly List<string> events = new List<string>();
			public void Awake() { }
			public void Start() { }
			public void Destroy() { }
			public void TrackRevenue(int amount) { }
			public void TrackEvent(string eventName, Dictionary<string, string> eventData = null) { events.Add(eventName); }
		}

		[Fact]
		public void RetentionEventsFireOnceEachAfterTheirDayOnANewSession()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayerRun.NewDataDir());
			StandIn.Reset();
			DB db = new PlayerPrefsDB();
			db.Awake();
			var analytics = new Recorder();
			var tracker = new RetentionTracker(db, analytics);
			Action<double, double> resume = (daysSinceInstall, secondsAway) =>
			{
				db.SetString("install_date_key", Json.Serialize(DateTime.UtcNow.AddDays(-daysSinceInstall)));
				db.SetString("pause_date_key", Json.Serialize(DateTime.UtcNow.AddSeconds(-secondsAway)));
				tracker.OnResume();
			};
			resume(0.9, 400);
			resume(1.1, 200);                 // not a new session
			Assert.Empty(analytics.events);
			resume(1.1, 301);
			resume(6.9, 301);
			Assert.Equal(new[] { "Day_1_Retention" }, analytics.events);
			resume(31, 301);
			Assert.Equal(new[] { "Day_1_Retention", "Day_7_Retention", "Day_30_Retention" }, analytics.events);
			StandIn.Reset();
		}
	}
}
