/*
 * Returns a new block for a given type, or the prefab block for that type.
 */
using UnityEngine;

public interface IBlockGenerator
{
    IBlock Generate(BlockType type);
    IBlock GetPrefab(BlockType type);
}
