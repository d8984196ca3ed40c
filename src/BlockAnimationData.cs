/*
 * Asset that lists keyed animation prefabs, each with a SEVEN-type variant and a spawn rotation.
 */
using System;
using UnityEngine;

public class BlockAnimationData : ScriptableObject
{
	[Serializable]
	public struct AnimationInfo
	{
		public string key;
		public GameObject prefab;
		public GameObject sevenPrefab;
		public Vector3 rotation;
	}

	public AnimationInfo[] animations;
}
