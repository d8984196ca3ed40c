// A launch of the app as a new process would make it: the player, the engine stand-in and the game are loaded afresh in
// their own AssemblyLoadContext, so no static state of an earlier launch in this process is seen. For tests that start the
// app several times (e.g. quit-app, then start again on the same GAME_DATA_DIR).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Player
{
	public sealed class PlayerProcess
	{
		readonly object _player;
		readonly Type _type;

		/// <param name="offlineMode">A Configuration.Mode name (Normal, Vanilla, NextPiece, ThreePiece) to play offline in.</param>
		public PlayerProcess(string offlineMode = null)
		{
			var dir = Path.GetDirectoryName(typeof(GamePlayer).Assembly.Location);
			var context = new Launch(dir);
			_type = context.LoadFromAssemblyPath(typeof(GamePlayer).Assembly.Location).GetType(typeof(GamePlayer).FullName);
			_player = Activator.CreateInstance(_type);
			if (offlineMode != null)
			{
				var field = _type.GetField(nameof(GamePlayer.OfflineMode));
				field.SetValue(_player, Enum.Parse(Nullable.GetUnderlyingType(field.FieldType), offlineMode, true));
			}
		}

		public string Start(string firstScene = "Initial") { return (string)Call(nameof(GamePlayer.Start), firstScene); }
		public string Run(string command) { return (string)Call(nameof(GamePlayer.Run), command); }
		public bool HasQuit { get { return (bool)_type.GetProperty(nameof(GamePlayer.HasQuit)).GetValue(_player); } }

		object Call(string method, string arg)
		{
			try { return _type.GetMethod(method).Invoke(_player, new object[] { arg }); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		sealed class Launch : AssemblyLoadContext
		{
			readonly string _dir;
			public Launch(string dir) : base("launch") { _dir = dir; }

			protected override Assembly Load(AssemblyName name)
			{
				var path = Path.Combine(_dir, name.Name + ".dll");
				return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}
	}
}
