/*
 * Builds blocks by type from a prefab table keyed on the block type each prefab reports, making a
 * copy of the prefab and passing it the message bus before returning it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BlockGenerator : IBlockGenerator
{
    private Dictionary<BlockType, GameObject> _blockPrefabs;
    private MessageBus _messageBus;

    public BlockGenerator (BlockData blockData, MessageBus messageBus) {
			_messageBus = messageBus;
			// ToDictionary throws if two prefabs report the same block type, so each type may
			// appear only once in blockData.prefabs.
			_blockPrefabs = blockData.prefabs.ToDictionary (prefab => prefab.GetComponent<IBlock> ().type, prefab => prefab);
		}

		public IBlock Generate (BlockType type) {
			GameObject block = Object.Instantiate (_blockPrefabs[type]);
			Block b = block.GetComponent<Block> ();
			b.Init (_messageBus);
			return b;
		}

    public IBlock GetPrefab (BlockType type)
    {
			return _blockPrefabs[type].GetComponent<Block> ();
    }

}
