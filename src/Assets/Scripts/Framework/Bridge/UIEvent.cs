/*
 * Lists UI events; their values are implicit, so reordering members changes their integers.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Bridge
{
	public enum UIEvent
	{
        PlayClicked,
		UIEnableChanged,
		EndGame,
        TrashEnter,
        TrashExit,
        TrashDrop,
        LoadFromSave,
        GameCleanStart,
        BackClicked
	}
}
