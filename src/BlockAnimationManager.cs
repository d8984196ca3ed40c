/*
 * Loads the BlockAnimationData resource once at construction and indexes it by key. Each lookup
 * instantiates the normal or SEVEN prefab, applies the entry's euler rotation and returns its
 * MergeAnimation, or returns null for an unknown key.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Framework.Services;

public class BlockAnimationManager : Provider, IBlockAnimationManager
{
	BlockAnimationData _data;
	Dictionary<string, BlockAnimationData.AnimationInfo> _dataDictionary;

	#region Constructors  
	public BlockAnimationManager()
	{
		_data = Resources.Load<BlockAnimationData> ("BlockAnimationData");
		// ToDictionary throws on duplicate keys, so every key in the asset must be unique; a
		// missing resource also fails here.
		_dataDictionary = _data.animations.ToDictionary (
			(info) => info.key, 
			(info) => info
		);
	}
	#endregion

	#region IBlockAnimationManager implementation
	public MergeAnimation GetAnimation (string key)
	{
		if (_dataDictionary.ContainsKey (key)) {
			var prefab = _dataDictionary [key].prefab;
			var go = GameObject.Instantiate (prefab);
			go.transform.eulerAngles = _dataDictionary [key].rotation;

			// Returns null if the prefab has no MergeAnimation, but the instance still remains in
			// the scene.
			return go.GetComponent<MergeAnimation>();
		}
		return null;
	}
	#endregion

	public MergeAnimation GetSevenAnimation (string key)
	{
		if (_dataDictionary.ContainsKey (key)) {
			var prefab = _dataDictionary [key].sevenPrefab;
			var go = GameObject.Instantiate (prefab);
			go.transform.eulerAngles = _dataDictionary [key].rotation;
			return go.GetComponent<MergeAnimation> ();
		}
		return null;
	}

	public void Awake()
	{
	}
	public void Start()
	{
	}
	public void Destroy()
	{
	}
}
