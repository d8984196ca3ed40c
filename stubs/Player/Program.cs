// Entry point of `dotnet run --project stubs/Player`: starts the game and reads commands from standard input until quit or
// end of input. GAME_MODE (Normal, Vanilla, NextPiece, ThreePiece) plays offline in that mode.
using System;

namespace Player
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var player = new GamePlayer();
			var mode = Environment.GetEnvironmentVariable("GAME_MODE");
			if (!string.IsNullOrEmpty(mode)) player.OfflineMode = Enum.Parse<Configuration.Mode>(mode, true);
			Console.Write(player.Start());
			string line;
			while (!player.HasQuit && (line = Console.ReadLine()) != null) Console.Write(player.Run(line));
		}
	}
}
