/*
 * End-to-end checks of the game's ads and video rewards. Each test seeds a data folder or an
 * in-process game with a saved last move of a round, drives it with text commands, and asserts on
 * the log and the screen dumps it prints. The AD_NO_FILL environment variable names the ad kinds
 * that get no fill. Tests that change it reset it to null in a finally block, so later tests see
 * full fill. Order of events is checked by comparing the indexes of log lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	public class AdsTests
	{
		// A saved round after the tutorial: the board is full but for cell 4 4, the tray holds a single block that fits
		// there without a merge, so "place 4 4" ends the round with the saved 15 coins.
		static readonly string SavedRound = "s\tgameState\t{\"board\":{\"maxUnlockedBlock\":4,\"blockData\":[" +
			string.Join(",", Enumerable.Range(0, 24).Select(i => "{\"position\":{\"x\":" + i % 5 + ",\"y\":" + i / 5 + "},\"type\":" + (3 + (i % 5 + i / 5) % 2) + "}")) +
			"],\"activePiece\":{\"blocks\":[1],\"rotation\":0},\"previewPiece\":{\"blocks\":[2],\"rotation\":0}},\"score\":{\"merges\":3,\"rawScore\":50,\"coins\":15},\"analytics\":{}}";
		// A user in an A/B test whose variant turns the rewarded-video mediation on.
		const string Mediation = "s\tab_active_test_key\t{\"testKey\":\"t\",\"variantKey\":\"v\",\"endDate\":\"2099-01-01T00:00:00Z\",\"variant\":{\"enable_rewarded_video_mediation\":true}}";
		/// <summary>
		/// Places the tray's single block in the only empty cell, then waits so the end-of-round
		/// flow can run.
		/// </summary>
		const string EndRound = "place 4 4\nwait 60";
		/// <summary>
		/// Passed as the run's environment so no rewarded video loads; with no video to offer, the
		/// round end goes straight to the interstitial and game over.
		/// </summary>
		static readonly Dictionary<string, string> NoRewardedFill = new Dictionary<string, string> { { "AD_NO_FILL", "rewarded" } };

		/// <summary>
		/// Builds a fresh data folder whose PlayerPrefs.txt has one tab-separated type, key and
		/// value per line: tutorial finished, one earlier round ended, the saved round, then the
		/// caller's extra lines.
		/// </summary>
		static string Seed(params string[] lines)
		{
			string dir = PlayerRun.NewDataDir();
			File.WriteAllLines(Path.Combine(dir, "PlayerPrefs.txt"), new[] { "i\tinitial_tutorial_finished\t1", "i\tgame_end_count\t1", SavedRound }.Concat(lines));
			return dir;
		}

		/// <summary>
		/// Splits the command script on newlines so one string can hold a whole session.
		/// </summary>
		static string Run(string dir, string commands, Dictionary<string, string> env = null)
		{
			return PlayerRun.Run(dir, commands.Split('\n'), env);
		}

		/// <summary>
		/// Counts non-overlapping occurrences of part: splitting "a-b-a" on "a" gives three pieces,
		/// so the count is 2.
		/// </summary>
		static int Count(string text, string part) { return text.Split(part).Length - 1; }

		[Fact]
		public void BannerDuringTheRoundAndInterstitialsAtRoundEndAndMidRoundRestart()
		{
			string output = Run(Seed(), EndRound + "\nscreen\npress RestartButton\nwait 30\npress PauseButton\npress RestartButton\nwait 60", NoRewardedFill);
			// The banner must be shown, then hidden, both before the round end logs its score
			// reward.
			int shown = output.IndexOf("[MoPub] Showing banner"), hidden = output.IndexOf("[MoPub] Hiding banner"), end = output.IndexOf("reason: score_reward");
			Assert.True(shown >= 0 && shown < hidden && hidden < end, output);
			// No video to offer: the interstitial, then game over with the round's coins.
			Assert.Contains("menu: InGame > GameOver", output);
			Assert.Contains("coinsGainedText: 15", output);
			Assert.DoesNotContain("InGame > RewardedVideo", output);
			// Exactly two interstitials across the run: one at the round end and one for the
			// mid-round restart.
			Assert.Equal(2, Count(output, "[MoPub] Showing interstitial:YOUR_INTERSTITIAL_AD_UNIT_ID"));
			// While an interstitial covers the game it counts as paused.
			Assert.Contains("[GA] Session paused", output);
			Assert.DoesNotContain("Exception", output);

			// During the first round's tutorial no banner shows.
			output = PlayerRun.Run(PlayerRun.NewDataDir(), "press PlayButton", "wait 30", "screen");
			// A brand-new data folder means the tutorial round, where the banner stays off.
			Assert.Contains("scene: Game", output);
			Assert.DoesNotContain("Showing banner", output);
		}

		[Fact]
		public void ABannerThatFailsToLoadLeavesTheNextRoundItsBanner()
		{
			// Banner and rewarded both start with no fill, so the first banner load fails.
			Environment.SetEnvironmentVariable("AD_NO_FILL", "banner,rewarded");
			try
			{
				using (var game = new InProcessGame(string.Join("\n", "i\tinitial_tutorial_finished\t1", "i\tgame_end_count\t1", SavedRound)))
				{
					game.Run("wait 10");
					// From here only the rewarded video lacks fill, so the next round's banner can
					// load.
					Environment.SetEnvironmentVariable("AD_NO_FILL", "rewarded");
					game.Run("press PauseButton", "press RestartButton", "wait 60");
					string log = game.Log.ToString();
					int failed = log.IndexOf("Banner failed to load");
					// A banner must be shown after the failure line, not merely somewhere in the
					// log.
					Assert.True(failed >= 0 && log.IndexOf("[MoPub] Showing banner", failed) > failed, log);
				}
			}
			finally { Environment.SetEnvironmentVariable("AD_NO_FILL", null); }
		}

		[Fact]
		public void NoAdsWhenAdsAreRemoved()
		{
			// With ads_enabled 0 and has_remove_ads 1 seeded, no ad of any kind may show, yet the
			// round's 15 coins are still paid.
			string output = Run(Seed("i\tads_enabled\t0", "i\thas_remove_ads\t1"), EndRound + "\nscreen\npress RestartButton\nwait 30\npress PauseButton\npress RestartButton\nwait 60", NoRewardedFill);
			Assert.Contains("coinsGainedText: 15", output);
			Assert.DoesNotContain("[MoPub] Showing", output);
		}

		[Fact]
		public void GameEndVideoDoublesTheRoundsCoins()
		{
			// Without NoRewardedFill the rewarded video loads, so the round end offers it;
			// accepting after watching pays the bonus.
			string output = Run(Seed(), EndRound + "\nscreen\npress WatchButton\nwait 30\npress AcceptButton\nwait 60\nscreen");
			Assert.Contains("Watch a video to double your 15 coins?", output);
			Assert.Contains("[AppLovin] Showing rewarded interstitial", output);
			// Without remote config the multiplier is 2: the bonus adds the round's 15 coins.
			Assert.Contains("reason: video_reward, amount: 15,", output);
			Assert.Contains("coinsGainedText: 30", output);
		}

		[Fact]
		public void AVideoWatchedToTheEndIsNoFailureWhenTheNextVideoFailsToLoad()
		{
			using (var game = new InProcessGame(string.Join("\n", "i\tinitial_tutorial_finished\t1", "i\tgame_end_count\t1", SavedRound)))
			{
				game.Run("place 4 4", "wait 60");
				// The video is loaded, then the network has none: the reload asked for on close fails.
				Environment.SetEnvironmentVariable("AD_NO_FILL", "rewarded");
				// No fill is set only around the press, so the already loaded video plays while
				// the reload asked for after it fails.
				try { game.Run("press WatchButton"); }
				finally { Environment.SetEnvironmentVariable("AD_NO_FILL", null); }
				string log = game.Log.ToString();
				Assert.Contains("reason: video_reward, amount: 15,", log);
				Assert.Contains("AppLovin Callback: LOADFAILED", log);
				// The failed reload must not be reported as a failure of the video that played.
				Assert.DoesNotContain("[RVM] Video ad failed", log);
			}
		}

		[Fact]
		public void WithTheDoublerTheVideoDoublesTheDoubledCoins()
		{
			// The doubler turns the score reward from 15 into 30; the video then adds those 30
			// again, 60 in total.
			string output = Run(Seed("i\thas_coin_doubler\t1"), EndRound + "\npress AcceptButton\nwait 60\npress WatchButton\nwait 60\npress AcceptButton\nwait 30\nscreen");
			Assert.Contains("reason: score_reward, amount: 30,", output);
			Assert.Contains("reason: video_reward, amount: 30,", output);
			Assert.Contains("coinsGainedText: 60", output);
		}

		[Fact]
		public void MainMenuVideoStartsATimedRewardThatTheNextRoundEndPays()
		{
			// Goes to the main menu, watches a video from its reward button, reopens it to read
			// the timer, then pauses and resumes the app before playing a round.
			string output = Run(Seed(Mediation), "press PauseButton\npress HomeButton\nwait 30\npress VideoRewardButton\npress WatchButton\nwait 30\n" +
				"press VideoRewardButton\nscreen\npress CloseButton\npause\nresume\npress PlayButton\n" + EndRound + "\npress AcceptButton\nwait 60\npress AcceptButton\nwait 30\nscreen");
			Assert.Contains("[MoPub] Showing rewarded:YOUR_REWARDED_VIDEO_AD_UNIT_ID", output);
			// The timer shows under two hours, so the reward is already counting down.
			Assert.Contains("TimeText: 01:59", output);
			Assert.Contains("info: Time remaining / 01:59", output);
			// Takes the first log line that schedules notification #1999; the time is read between
			// " at " and the next ": ".
			string reminder = output.Split('\n').First(l => l.Contains("Scheduled #1999"));
			var at = DateTime.Parse(reminder.Split(" at ")[1].Split(": ")[0], System.Globalization.CultureInfo.InvariantCulture);
			// Passes when the scheduled time lies 85 to 91 minutes from now: now plus 90 minutes,
			// minus that time, must be from -1 to 5 minutes.
			Assert.InRange((DateTime.Now.AddMinutes(90) - at).TotalMinutes, -1, 5);
			// Mediation: the interstitial first, then the active reward doubles the round's coins.
			Assert.True(output.LastIndexOf("Showing interstitial") < output.IndexOf("reason: video_reward, amount: 15,"), output);
			Assert.Contains("coinsGainedText: 30", output);
		}

		[Fact]
		public void AnExpiredTimedRewardEndsAndPaysNothing()
		{
			// The reward started two hours and one second ago and lasts two hours, so it ran out
			// one second before the run.
			string dir = Seed(Mediation, "s\treward_key\t{\"activationTime\":\"" + DateTime.UtcNow.AddHours(-2).AddSeconds(-1).ToString("o") + "\",\"duration\":\"02:00:00\",\"multiplier\":2}");
			string output = Run(dir, EndRound + "\nscreen\nquit-app");
			Assert.Contains("coinsGainedText: 15", output);
			Assert.DoesNotContain("reason: video_reward", output);
			Assert.Contains("video_reward_active: false", output);
			// After quit-app the expired reward's key is gone from the saved prefs.
			Assert.DoesNotContain("reward_key", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));
		}
	}
}
