/*
 * Clears the 3x3 area around this block. Execute publishes EIGHT_EXPLODE listing the filled
 * neighbour blocks, plays the explosion sound, removes and destroys each neighbour and then the
 * block itself, and plays an "Explode" animation at its spot. The coroutine ends only once that
 * animation's Animator is back in its Idle state, then destroys the animation object and invokes
 * callback. Its priority is -100.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GridSystem;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.SceneAttach.Containers;
using Assets.Scripts.Framework.UI;

public class ExplosionAction : MonoBehaviour, IAction 
{
	GridBlock _gridBlock
	{
		get
		{
			return GetComponent<GridElement>().gridBlock;
		}
	}

	Grid _grid
	{
		get
		{
			return _gridBlock.grid;
		}
	}

	public Action callback { get; set; }
	public object returnValue { get; private set; }

	public int priority
	{
		get
		{
			return -100;
		}
	}

	public IEnumerator Execute()
	{
		// This query is lazy, so the HasElement filter reruns on every enumeration; the event
		// array is built first, while all neighbours still hold their blocks.
		var effectedGridBlocks = GetEffectedGridBlocks(_gridBlock).Where(gb => gb.HasElement());
		var effectedBlocks = effectedGridBlocks.Select(gb => gb.element.GetBlock());
		var explodeEvent = new MessageBus.Event (MessageBus.Topic.EIGHT_EXPLODE, _gridBlock.element.GetBlock (), new Dictionary<string, object>{ {"explodedBlocks", effectedBlocks.ToArray() } });
		MergedServiceProvider.GetService<MessageBus> ().Publish (explodeEvent);
		ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.EXPLOSION);

		// Remove all effected blocks
		foreach (var gridBlock in effectedGridBlocks) 
		{
			var block = gridBlock.element.GetBlock();
			gridBlock.RemoveElement();
			block.Destroy ();
		}

		var animationManager = MergedServiceProvider.GetService<IBlockAnimationManager>();
		var explosionAnimation = animationManager.GetAnimation("Explode");
		// The position is read before the centre block is destroyed below.
		explosionAnimation.transform.position = _gridBlock.element.GetBlock().transform.position;
		explosionAnimation.Play();
		// The animation stays hidden until the next frame and is shown again after the yield
		// below.
		explosionAnimation.SetVisible(false);

		// Remove the eight block
		_gridBlock.element.GetBlock().Destroy();
		_gridBlock.RemoveElement();

		yield return null;
		explosionAnimation.SetVisible(true);
		yield return SceneAttachment.AttachCoroutine(WaitForAnimation(explosionAnimation.GetComponent<Animator>()));

		GameObject.Destroy(explosionAnimation.gameObject);

		if (callback != null) 
		{
			callback ();
		}
	}

	IList<GridBlock> GetEffectedGridBlocks(GridBlock startingGridBlock)
	{
		return GetNeighborsOfGridBlock (startingGridBlock.gridPosition.x, startingGridBlock.gridPosition.y);
	}

	/// <summary>
	/// Scans the 3x3 square around (x, y), skipping the centre and any off-grid cell, so a corner
	/// cell yields 3 neighbours and an interior cell 8.
	/// </summary>
	IList<GridBlock> GetNeighborsOfGridBlock(int x, int y)
	{
		IList<GridBlock> result = new List<GridBlock> ();
		for (int relativeX = -1; relativeX <= 1; relativeX++) 
		{
			for (int relativeY = -1; relativeY <= 1; relativeY++) 
			{
				if (relativeX == 0 && relativeY == 0) 
				{
					continue;
				}

				if (_grid.IsOnGrid (x + relativeX, y + relativeY)) 
				{
					// Rows are indexed by y first, then by x.
					var gridBlock = _grid.GetGridBlocks () [y + relativeY] [x + relativeX];
					result.Add (gridBlock);
				}
			}
		}
			
		return result;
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
}
