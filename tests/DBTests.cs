/*
 * Checks that the PlayerPrefs-backed DB keeps saved or flushed values across a simulated restart
 * and drops values only set in memory.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DBTests
	{
		static DB StartGameWith(string dataDir)
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			StandIn.Reset();
			DB db = new PlayerPrefsDB();
			db.Awake();
			return db;
		}

		[Fact]
		public void SavedAndPausedWritesAreThereAfterARestart()
		{
			string dir = PlayerRun.NewDataDir();
			DB db = StartGameWith(dir);
			// 2^40 lies past the int range, so this checks full long storage.
			db.SetLong("saved", 1L << 40, save: true);
			db.SetString("lost", "x");
			Assert.Equal("x", db.GetString("lost"));

			db = StartGameWith(dir);
			Assert.Equal(1L << 40, db.GetLong("saved"));
			Assert.False(db.HasKey("lost"));
			Assert.Equal(7, db.GetInt("lost", defaultValue: 7));

			// The saved game is written without a flush when the app goes to the background.
			db.SetBool("paused", true);
			// Values written both before and after the pause event survive the next restart.
			StandIn.ApplicationPause(true);
			db.SetString("while paused", "y");
			db = StartGameWith(dir);
			Assert.True(db.GetBool("paused"));
			Assert.Equal("y", db.GetString("while paused"));
			db.Remove("paused");
			db.Flush();
			Assert.False(StartGameWith(dir).HasKey("paused"));
		}
	}
}
