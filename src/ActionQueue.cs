using System.Collections.Generic;

/// <summary>
/// The board's queue of block actions, ordered by IAction.priority: a higher priority runs first,
/// equal priorities run first in, first out. An ExplosionAction (-100) therefore waits until every
/// pending MergeAction (0), chained merges queued meanwhile included, has run, so it cannot clear
/// cells that a queued merge still owns.
/// </summary>
public class ActionQueue
{
	private readonly List<IAction> _actions = new List<IAction>();

	public int Count
	{
		get { return _actions.Count; }
	}

	public void Enqueue(IAction action)
	{
		// Inserted behind every queued action of the same or a higher priority.
		int index = _actions.FindLastIndex(queued => queued.priority >= action.priority) + 1;
		_actions.Insert(index, action);
	}

	public void EnqueueRange(IEnumerable<IAction> actions)
	{
		foreach (IAction action in actions)
		{
			Enqueue(action);
		}
	}

	public IAction Dequeue()
	{
		IAction action = _actions[0];
		_actions.RemoveAt(0);
		return action;
	}
}
