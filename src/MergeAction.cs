/*
 * Merges a connected group of grid blocks into the most recently placed one and levels it up.
 * Execute plays one merge animation per neighbour group of that survivor, publishes BLOCKS_MERGE,
 * destroys the other blocks, tweens the survivor toward the next type's colour and, unless it is a
 * SEVEN, plays a dot animation. Once all of these finish, it swaps in a generated block of the
 * next type and publishes BLOCK_LEVELUP. A BLOCKS_MERGE from another action that touches any of
 * this action's cells marks it invalidated; Execute then only invokes callback and unsubscribes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GridSystem;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.SceneAttach.Containers;
using Assets.Scripts.Framework.UI;

public class MergeAction : IAction, MessageBus.Subscriber
{
	/// <summary>
	/// Shared by all instances; each constructor takes the next value, so chain IDs stay distinct
	/// until the uint counter wraps.
	/// </summary>
	private static uint chainIDCounter = 0;
	public uint chainID;
	public IList<GridBlock> connectedGridBlocks { get; private set; }

	IBlockGenerator _blockGenerator;
	MessageBus _messageBus;
	IBoard _board;
	/// <summary>
	/// Set when another merge has consumed one of these grid blocks; Execute then skips straight to
	/// callback.
	/// </summary>
	bool _isInvalidated;

	public MergeAction(IList<GridBlock> connectedGridBlocks, IBlockGenerator blockGenerator, IBoard board, MessageBus messageBus) 
	{
		chainID = chainIDCounter++;
		this.connectedGridBlocks = connectedGridBlocks;
		_blockGenerator = blockGenerator;
		_messageBus = messageBus;
		_board = board;
		// Stays subscribed until Execute ends, so a merge that runs first can invalidate this one.
		_messageBus.Subscribe (MessageBus.Topic.BLOCKS_MERGE, this);
	}

	public void OnEvent (MessageBus.Event anEvent)
	{
		// Skips the BLOCKS_MERGE event that this action itself publishes in MergeBlocks.
		if (anEvent.origin == this) 
		{
			return;
		}

		switch (anEvent.topic) 
		{
		case MessageBus.Topic.BLOCKS_MERGE:
			var  blocks  = (IBlock[]) anEvent.data ["blocks"];
			OnBlocksMerge (blocks);
			break;
		}
	}

	void OnBlocksMerge(IBlock[] blocks)
	{
		IEnumerable<GridBlock> blockGridBlocks = blocks.Select( b => b.GetGridElement().gridBlock);
		foreach (var ownedGridBlock in connectedGridBlocks) 
		{
			if (blockGridBlocks.Contains (ownedGridBlock)) 
			{
				_isInvalidated = true;
				break;
			}
		}
	}

	#region IAction implementation

	public Action callback { get; set; }
	public object returnValue { get; private set; }

	public int priority
	{
		get
		{
			return 0;
		}
	}

	public IEnumerator Execute()
	{
		if (!_isInvalidated) 
		{
			var animations = PlayAllAnimationsForConnectedGridBlocks (connectedGridBlocks);
			yield return null;

			var finalGridBlock = MergeBlocks (connectedGridBlocks);
			finalGridBlock.element.GetBlock ().HideDots ();

			bool isDotAnimationCompleted = false;
			// SEVEN blocks get no dot animation, so the wait flag is set at once.
			if (finalGridBlock.element.GetBlock ().type != BlockType.SEVEN) 
			{
				((Board)_board).StartCoroutine (QueueDotAnimation (finalGridBlock.element.GetBlock (), () => 
				{
					isDotAnimationCompleted = true;
				}));
			} 
			else 
			{
				isDotAnimationCompleted = true;
			}

			AnimateColor (animations, finalGridBlock.element.GetBlock ());

			// The cell stays the same after UpdateBlockLevel; only its element is replaced.
			returnValue = finalGridBlock;

			foreach (var animation in animations) 
			{
				if (! animation.didFinish) 
				{
					// Coroutines run on the Board because this class is not a MonoBehaviour; the
					// cast throws if _board is a different IBoard type.
					yield return ((Board)_board).StartCoroutine (WaitForMergeAnimation (animation));
				}
				GameObject.Destroy (animation.gameObject);
			}

			while (! isDotAnimationCompleted) 
			{
				yield return null;
			}
							
			UpdateBlockLevel (finalGridBlock.element.GetBlock ());
		}

		if (callback != null) 
		{
			callback ();
		}

		_messageBus.Unsubscribe (MessageBus.Topic.BLOCKS_MERGE, this);
	}
		
	/// <summary>
	/// Tweens over 0.4 seconds from the survivor's colour to the next type's prefab colour,
	/// painting the block and any unfinished animations at each step. The completion handler then
	/// sets the exact end colour.
	/// </summary>
	void AnimateColor(MergeAnimation[] animations, IBlock finalBlock)
	{
		Action<Color> LerpRendererColors = delegate(Color value) 
		{
			for (int i = 0; i < animations.Length; i++) 
			{
				var animation = animations [i];
				if (!animation.didFinish) 
				{
					animation.SetColor (value);
				}
			}

			finalBlock.color = value;
		};

		Color fromColor = finalBlock.color;
		// The next type is the enum value plus one; for example, value 3 reads the prefab for
		// value 4.
		Color toColor = _blockGenerator.GetPrefab (finalBlock.type + 1).color;
		LeanTween.value (finalBlock.transform.gameObject, LerpRendererColors, fromColor, toColor, 0.4f).setOnComplete (delegate 
		{
			for (int i = 0; i < animations.Length; i++) 
			{
				var animation = animations [i];
				if (!animation.didFinish) 
				{
					animation.SetColor (toColor);
				}
			}

			finalBlock.color = toColor;
		});
	}

	IEnumerator QueueDotAnimation(IBlock block, Action completionCallback)
	{
		// Starts the dot animation 0.25 seconds after the merge and hides it for its first frame.
		yield return new WaitForSeconds (0.25f);
		var dotAnimation = PlayDotAnimation (block);

		dotAnimation.SetVisible (false);
		yield return null;
		dotAnimation.SetVisible (true);


		yield return SceneAttachment.AttachCoroutine (WaitForAnimation (dotAnimation.GetComponent<Animator> ()));

		completionCallback ();
	}

	IBlock GetLastAddedBlock(IBlock[] connectedBlocks)
	{
		// Takes the connected block placed latest according to the board history; Last throws if
		// none of them is in it.
		return _board.history.Last (block => connectedBlocks.Contains (block));
	}

	GridBlock MergeBlocks(IList<GridBlock> connectedGridBlocks)
	{
		var connectedBlocks = connectedGridBlocks.Select (gb => gb.element.GetBlock ()).ToArray ();
		var mergeEvent = new MessageBus.Event (
			MessageBus.Topic.BLOCKS_MERGE,
			this,
			new Dictionary<string, object>{ { "blocks", connectedBlocks }, { "chainID", chainID } }
		);
		// Announced before removal so that pending merges sharing these cells become invalidated.
		_messageBus.Publish (mergeEvent);

		var lastAddedBlock = GetLastAddedBlock (connectedBlocks);

		foreach (var gridBlock in connectedGridBlocks) 
		{
			if (gridBlock.element.GetBlock () != lastAddedBlock) 
			{
				var block = gridBlock.element.GetBlock();
				gridBlock.RemoveElement ();
				block.Destroy ();
			}
		}

		return lastAddedBlock.GetGridElement().gridBlock;
	}

	IBlock UpdateBlockLevel(IBlock lastAddedBlock)
	{
		// Replace last added block with new leveled up block
		var nextBlockType = lastAddedBlock.type + 1; 
		var gridBlock = lastAddedBlock.GetGridElement ().gridBlock;
		gridBlock.RemoveElement ();
		var levelUpBlock = _blockGenerator.Generate (nextBlockType);
		gridBlock.AddElement (levelUpBlock.GetGridElement());
		// The origin is the old block, and the payload carries both the old and new blocks; the
		// old one is destroyed only after publishing.
		var levelUpEvent = new MessageBus.Event (MessageBus.Topic.BLOCK_LEVELUP, lastAddedBlock, new Dictionary<string, object>{ { "old_block", lastAddedBlock }, { "new_block", levelUpBlock } });
		_messageBus.Publish (levelUpEvent);

		lastAddedBlock.Destroy ();
		return levelUpBlock;
	}
		
	MergeAnimation[] PlayAllAnimationsForConnectedGridBlocks(IList<GridBlock> connectedGridBlocks)
	{
		var connectedBlocks = connectedGridBlocks.Select (gb => gb.element.GetBlock ()).ToArray ();
		var lastAddedBlock = GetLastAddedBlock (connectedBlocks);
		var lastAddedGridBlock = lastAddedBlock.GetGridElement ().gridBlock;

		var animKeys = ClassifyAnimations (connectedGridBlocks, lastAddedGridBlock);

		var manager = MergedServiceProvider.GetService<IBlockAnimationManager> ();

		var animationList = new List<MergeAnimation>();
		foreach(var key in animKeys)
		{
			// A SEVEN survivor uses the seven variant for every key; an unknown key returns null,
			// and the next line then throws.
			var animation = lastAddedBlock.type == BlockType.SEVEN ? manager.GetSevenAnimation (key) : manager.GetAnimation(key);
			animationList.Add (animation);
			animation.transform.SetParent (lastAddedBlock.transform);
			animation.transform.localPosition = Vector3.zero;
			animation.SetColor (lastAddedBlock.color);
			animation.Play ();
		}
			
		return animationList.ToArray ();
	}

	/// <summary>
	/// Splits the other connected blocks into groups, one per orthogonal neighbour of the survivor,
	/// tried in the order (1,0), (0,1), (-1,0), (0,-1). A group holds that neighbour plus at most
	/// one further remaining block adjacent to it, and claimed blocks leave the pool. Each group's
	/// key joins its x and y offsets from the survivor; for example, neighbour (1,0) with (2,0)
	/// gives "1020", and a lone neighbour at (0,-1) gives "0-1".
	/// </summary>
	string[] ClassifyAnimations(IList<GridBlock> connectedGridBlocks, GridBlock lastAddedGridBlock)
	{
		var xOffsets = new [] { 1, 0, -1, 0 };
		var yOffsets = new [] { 0, 1, 0, -1 };
		var grid = lastAddedGridBlock.grid;
		var lastAddedGridPosition = lastAddedGridBlock.gridPosition;
		var tempGridBlocks = new List<GridBlock> (connectedGridBlocks);
		// Removing the survivor keeps it out of every group.
		tempGridBlocks.Remove (lastAddedGridBlock);
		var groups = new List<GridBlock[]> ();

		for (int i = 0; i < 4; i++) 
		{
			var localGroup = new List<GridBlock> ();

			var relativeGridPosition = new IntVector2 (lastAddedGridPosition.x + xOffsets [i], lastAddedGridPosition.y + yOffsets [i]);
			if (!grid.IsOnGrid (relativeGridPosition.x, relativeGridPosition.y)) 
			{
				continue;
			}
			
			var currentGridBlock = grid.GetGridBlockAtGridPosition (relativeGridPosition);
			if (tempGridBlocks.Contains (currentGridBlock)) 
			{
				localGroup.Add (currentGridBlock);
				tempGridBlocks.Remove (currentGridBlock);

				var nextConnectedGridBlock = GetNextConnectedGridBlock (currentGridBlock, tempGridBlocks);
				if (nextConnectedGridBlock != null) 
				{
					localGroup.Add (nextConnectedGridBlock);
					tempGridBlocks.Remove (nextConnectedGridBlock);
				}
			}

			if (localGroup.Count > 0) 
			{
				groups.Add (localGroup.ToArray ());
			}
		}

		return groups.Select( (gbs) => {
			return gbs.Aggregate(string.Empty, (key, gb) => 
			{
				int x = (gb.gridPosition.x - lastAddedGridBlock.gridPosition.x);
				int y = (gb.gridPosition.y - lastAddedGridBlock.gridPosition.y);
				return key + x + y;
			});
		}).ToArray ();
	}

	/// <summary>
	/// Returns the first remaining block among the four orthogonal neighbours, tried in the order
	/// (1,0), (0,1), (-1,0), (0,-1), or null if there is none.
	/// </summary>
	GridBlock GetNextConnectedGridBlock(GridBlock gridBlock, List<GridBlock> remainingBlocks)
	{
		var xOffsets = new [] { 1, 0, -1, 0 };
		var yOffsets = new [] { 0, 1, 0, -1 };
		var grid = gridBlock.grid;
		var gridPosition = gridBlock.gridPosition;

		for (int i = 0; i < 4; i++) 
		{
			var relativeGridPosition = new IntVector2 (gridPosition.x + xOffsets [i], gridPosition.y + yOffsets [i]);
			if (!grid.IsOnGrid (relativeGridPosition.x, relativeGridPosition.y)) 
			{
				continue;
			}

			var currentGridBlock = grid.GetGridBlockAtGridPosition (relativeGridPosition);
			if (remainingBlocks.Contains (currentGridBlock)) 
			{
				return currentGridBlock;
			}
		}

		return null;
	}

	MergeAnimation PlayDotAnimation(IBlock block)
	{
		var previousType = block.type;
		var manager = MergedServiceProvider.GetService<IBlockAnimationManager> ();
		// The key joins the current and next type values; for example, value 2 gives "Dot23".
		var animation = manager.GetAnimation ("Dot" + ((int)previousType).ToString () + ((int)previousType + 1).ToString ());
		animation.SetColor (Color.black);
		animation.transform.SetParent (block.transform);
		animation.transform.localPosition = Vector3.zero;
		animation.Play ();

		// The M_SPAWN sound plays only when a SIX is leveling up.
		if (previousType == BlockType.SIX) 
		{
			ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.M_SPAWN);
		}

		return animation;
	}

	IEnumerator WaitForMergeAnimation(MergeAnimation animation)
	{
		while (animation != null && !animation.didFinish) 
		{
			yield return null;
		}
	}

	IEnumerator WaitForAnimation(Animator animator)
	{
		while (animator != null && ! IsAnimatorInIdle(animator)) 
		{
			yield return null;
		}
	}

	bool IsAnimatorInIdle(Animator animator)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
	}
	#endregion
}
