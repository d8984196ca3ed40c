using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
	}
}
