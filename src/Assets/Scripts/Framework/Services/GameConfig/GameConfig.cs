/*
 * Declares a key-based config provider with integer and string reads, integer writes, and
 * readiness callbacks.
 */
using System;

namespace Assets.Scripts.Framework.Services.GameConfig
{
	public interface GameConfig : Provider
	{
		int GetInt(string key);
		string GetString(string key);
		void SetConfig(string key, int value);
		
		bool IsReady();
		void AddReadyListener(Action callback);
		void RemoveReadyListener(Action callback);
	}
}
