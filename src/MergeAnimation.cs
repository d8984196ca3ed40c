/*
 * Groups an animated prefab's sprite renderers so callers can tint, show or hide them together.
 * Play fires the Animator's "Merge" trigger, and OnAnimationEnd hides the sprites and sets
 * didFinish, which the merge code polls.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;

public class MergeAnimation : MonoBehaviour
{
	SpriteRenderer[] _allSpriteRenderers;

	public bool didFinish { get; private set; }

	void Awake()
	{
		_allSpriteRenderers = GetComponentsInChildren<SpriteRenderer> (true);
	}
		
	public void SetColor(Color color)
	{	
		foreach (var spriteRenderer in _allSpriteRenderers) 
		{
			spriteRenderer.color = color;
		}
	}

	public void SetVisible(bool isVisible)
	{
		foreach (var spriteRenderer in _allSpriteRenderers) 
		{
			spriteRenderer.enabled = isVisible;
		}
	}

	public void Play()
	{
		GetComponent<Animator> ().SetTrigger ("Merge");
	}

	public void OnAnimationEnd()
	{
		SetVisible (false);
		didFinish = true;
	}
}
