using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the game as a user does (the Player program), types the commands and returns what it
	/// printed. Each run is a new process, so the game's static state starts fresh as on a phone;
	/// the data folder passed in is what persists between runs.
	/// </summary>
	public static class PlayerRun
	{
		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Run(string dataDir, IEnumerable<string> commands, Dictionary<string, string> env = null)
		{
			var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			info.Environment["GAME_DATA_DIR"] = dataDir;
			if (env != null) foreach (var pair in env) info.Environment[pair.Key] = pair.Value;
			using (var process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				foreach (string command in commands) process.StandardInput.WriteLine(command);
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				if (!process.WaitForExit(120000)) { process.Kill(); throw new TimeoutException(output); }
				return output + error.Result;
			}
		}

		public static string Run(string dataDir, params string[] commands) { return Run(dataDir, commands, null); }
	}
}
