using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Script.Framework.Services.Finance.Transaction;
using Assets.Scripts.Framework.Services;
using Player;
using Prime31;

namespace Tests
{
	/// <summary>
	/// The game run in this test process, for what only a test's own call can do (a paid purchase). The game's
	/// registries and first-launch flags are cleared before and after, the coin ledger (its path is fixed once per process) is emptied and then
	/// put back, the billing stand-in's owned purchases are dropped and Play Games signed out, so all is left as found. Restart starts the game
	/// again on the same folder; the owned purchases stay, as Google keeps them. Log holds what the game logged.
	/// </summary>
	sealed class InProcessGame : IDisposable
	{
		public static readonly string[] LedgerFiles = new[] { "FILE", "SIGN" }.Select(f => (string)typeof(Persistence).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToArray();
		public static byte[][] SaveLedger() { return LedgerFiles.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray(); }
		public static void RestoreLedger(byte[][] saved)
		{
			for (int i = 0; i < 2; i++) if (saved[i] != null) File.WriteAllBytes(LedgerFiles[i], saved[i]); else File.Delete(LedgerFiles[i]);
		}

		readonly byte[][] _ledger = SaveLedger();
		readonly string _dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		readonly TextWriter _error = Console.Error;
		public readonly StringWriter Log = new StringWriter();
		public GamePlayer Player;

		public InProcessGame(string prefs = "")
		{
			Console.SetError(Log);
			TRXFacade.RemoveAllTransactions();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayerRun.NewDataDir());
			File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "PlayerPrefs.txt"), prefs + "\n");
			Restart();
		}

		public void Restart()
		{
			Clear();
			Player = new GamePlayer();
			Player.Start();
		}

		public string Run(params string[] commands) { return string.Concat(commands.Select(Player.Run)); }

		/// <summary>The game alone on the given folder (ledger and billing untouched); End clears the registries.</summary>
		public static GamePlayer Start(string dataDir)
		{
			Clear();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			var player = new GamePlayer();
			player.Start();
			return player;
		}

		public static void End() { Clear(); }

		static object Static(Type type, string field, object value = null)
		{
			var info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
			if (value != null) info.SetValue(null, value);
			return info.GetValue(null);
		}

		static void Clear()
		{
			MergedServiceProvider.Destroy();
			((System.Collections.IDictionary)Static(typeof(MergedServiceProvider), "_serviceDict")).Clear();
			((System.Collections.IList)Static(typeof(MergedServiceProvider), "_uninitializedServices")).Clear();
			((System.Collections.IDictionary)Static(typeof(ServiceLocator), "serviceDict")).Clear();
			typeof(ServiceLocator).GetProperty("isBooted").SetValue(null, false);
			// The objects a first launch makes (they last across scenes) are made again.
			foreach (var type in new[] { typeof(ParseManager), typeof(SaveManager), typeof(RetentionBehaviour), typeof(PauseFixer) })
				type.GetProperty("isInitialized").SetValue(null, false);
			Static(typeof(SaveManager), "_didCheckSaveGame", false);
			GooglePlayServicesProvider._isAuthenticated = false;
			((System.Collections.IList)Static(typeof(Assets.Scripts.Framework.SceneAttach.SceneAttachment), "_pauseListeners")).Clear();
		}

		public void Dispose()
		{
			Clear();
			((System.Collections.IDictionary)Static(typeof(GoogleIAB), "Owned")).Clear();
			GoogleIAB.TestSetNextPurchasePaid(false);
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			RestoreLedger(_ledger);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
			Console.SetError(_error);
		}
	}
}
