/*
 * Fetches the grid element component on a block's transform.
 */
using UnityEngine;

public static class BlockExtensions {
	public static GridSystem.GridElement GetGridElement (this IBlock block) {
		return block.transform.GetComponent<GridSystem.GridElement> ();
	}
}
