/*
 * Serves configuration values from an in-memory table seeded with integer defaults, with a
 * parallel table recording each key's type. Reads throw for keys that are not in the table, and
 * SetConfig changes only memory. A ready flag, which starts true, and a listener list let callers
 * wait for configuration. A listener added while ready runs at once.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Backend;
using Assets.Scripts.Framework.Util;

namespace Assets.Scripts.Framework.Services.GameConfig
{
	public class GameConfigProvider : GameConfig, Provider
	{
		private readonly DictionaryFile _persist;
		/// <summary>
		/// Each value must match the type given in _defaultsTypes, because GetDefaults casts each
		/// value by that type.
		/// </summary>
		private readonly Dictionary<string, object> _defaults = new Dictionary<string, object>
		{
            {"StartingCoin", 0},
            {"ReplacePieceBoosterPrice", 50},
			{"Social", 0},
            {"VideoCPM", 15},
            {"IntersCPM", 3}
		};
		private readonly Dictionary<string, Type> _defaultsTypes = new Dictionary<string, Type>
		{
			{"StartingCoin", typeof(int)},
			{"ReplacePieceBoosterPrice", typeof(int)},
			{"Social", typeof(int)},
            {"VideoCPM", typeof(int)},
            {"IntersCPM", typeof(int)}
        };

		// Client listeners
		private readonly List<Action> _readyListeners = new List<Action>();

		private bool _isReady = true;

		public GameConfigProvider()
		{
			_persist = new DictionaryFile("gameConfig", String.Empty, String.Empty);
			_persist.Write();
		}

		public void Awake()
		{
		}

		public void Start()
		{
		}

		/// <summary>
		/// Results are gathered in res and copied in afterwards, because assigning into _defaults
		/// while enumerating it would throw InvalidOperationException. Keys typed as neither int
		/// nor string keep their defaults.
		/// </summary>
		private void GetDefaults()
		{
			Dictionary<string, object> res = new Dictionary<string, object>();

			foreach (KeyValuePair<string, object> d in _defaults)
			{
				if (_defaultsTypes[d.Key] == typeof(int))
				{
					res[d.Key] = _persist.GetInt(d.Key, (int) d.Value);
				}
				else if (_defaultsTypes[d.Key] == typeof(String))
				{
					res[d.Key] = _persist.GetString(d.Key, d.Value.ToString());
				}
			}
			foreach (KeyValuePair<string, object> r in res)
			{
				_defaults[r.Key] = r.Value;
			}
		}

		private void OnReady()
		{
			_isReady = true;
			Dictionary<string, object> newConfig = new Dictionary<string, object>();

			foreach (KeyValuePair<string, object> p in newConfig)
			{
				_defaults[p.Key] = p.Value;
			}

			_persist.Write();

			NotifyListeners();
		}

		public void Destroy()
		{
		}

		public object GetConfig(string key)
		{
			if (_defaults.ContainsKey(key))
			{
				return _defaults[key];
			}
			// A plain Exception is thrown for any key missing from _defaults.
			throw new Exception("Config Key " + key + " not set");
		}

		public void SetConfig(string key, int value)
		{
			// Adds the key if it is missing. The value is not written to _persist.
			_defaults[key] = value;	
		}

		public int GetInt(string key)
		{
			// The value round-trips through text. An int 50 returns 50, while a value whose text
			// is not an integer throws FormatException.
			return int.Parse(GetConfig(key).ToString());
		}

		public string GetString(string key)
		{
			return GetConfig(key).ToString();
		}
		
		public bool IsReady()
		{
			return _isReady;
		}

		/// <summary>
		/// A callback that is already registered is not added twice, but it is still invoked on
		/// each call while ready.
		/// </summary>
		public void AddReadyListener(Action callback)
		{
			if (!_readyListeners.Contains(callback))
			{
				_readyListeners.Add(callback);
			}
			if (_isReady) callback();
		}

		public void RemoveReadyListener(Action callback)
		{

			if (_readyListeners.Contains(callback))
			{
				_readyListeners.Remove(callback);
			}
		}

		private void NotifyListeners()
		{
			// Iterates over a copy so that listeners may add or remove themselves during
			// notification.
			Action[] temp = _readyListeners.ToArray();
			foreach (Action listener in temp)
			{
				listener();

			}
		}
	}
}
