/*
 * Looks up the block component on the same object as a grid element.
 */
using UnityEngine;

public static class GridElementExtensions {
	public static IBlock GetBlock (this GridSystem.GridElement element) {
		return element.GetComponent<IBlock> ();
	}
}
