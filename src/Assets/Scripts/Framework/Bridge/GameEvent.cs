/*
 * Lists game-side events, each pinned to an explicit integer value from 0 to 3.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Bridge
{
	public enum GameEvent
	{
		GameLost = 0,
		GameStarted = 1,
		ScoreUpdate = 2,
        DisableUI = 3
    }
}
