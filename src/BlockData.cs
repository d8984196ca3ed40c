/*
 * Asset of block prefabs; allTypes reads each prefab's IBlock type in prefab order.
 */
using UnityEngine;
using System.Linq;

public class BlockData : ScriptableObject 
{
	public GameObject[] prefabs;

	public BlockType[] allTypes {
		get 
		{
			return prefabs.Select (go => go.GetComponent<IBlock> ().type).ToArray ();
		}
	}
}
