/*
 * A grid block that moves its own, shadow and dot renderers from the "Piece" sorting layer to the
 * "Block" layer once its GridElement reports placement. Dot renderers are every child
 * SpriteRenderer found at Awake other than the root one. Destroy announces BLOCK_DESTROY on the
 * message bus handed to Init before it removes the GameObject, so Init must run first. Dot
 * rotation is tweened with LeanTween.
 */
using System;
using System.Linq;
using UnityEngine;
using GridSystem;

public class Block :MonoBehaviour, IBlock 
{
	[SerializeField]BlockType _type;
	MessageBus _messageBus;
	SpriteRenderer _spriteRenderer;
	SpriteRenderer[] _dotSpriteRenderers;
	public GameObject DotContainer;
	public SpriteRenderer shadowRenderer;
	public void Init(MessageBus messageBus)
	{
		_messageBus = messageBus;
	}

	void Awake()
	{
		GetComponent<GridElement> ().OnElementPlaced += HandleOnElementPlaced;
		_spriteRenderer = GetComponent<SpriteRenderer> ();
		_dotSpriteRenderers = GetComponentsInChildren<SpriteRenderer> (true)
			.Where (sp => sp != _spriteRenderer)
			.ToArray ();

		SetSortingLayer ("Piece");
		HideShadow ();
	}

	void HandleOnElementPlaced (object sender, EventArgs e)
	{
		SetSortingLayer ("Block");
	}

	void SetSortingLayer(string name)
	{
		if (_spriteRenderer != null) 
		{
			_spriteRenderer.sortingLayerName = name;
		}

		if (shadowRenderer != null) 
		{
			shadowRenderer.sortingLayerName = name;
		}

		foreach (var renderer in _dotSpriteRenderers) 
		{
			renderer.sortingLayerName = name;
		}
	}

	public Color color
	{
		get
		{
			// Reads the root SpriteRenderer afresh on each access rather than using the cached
			// field.
			return GetComponent<SpriteRenderer> ().color;
		}
		set
		{
			GetComponent<SpriteRenderer> ().color = value;
		}
	}

	public BlockType type
	{
		get 
		{
			return _type;
		}
	}

	public void Hit ()
	{
	}

	public void Destroy ()
	{
		var msg = new MessageBus.Event (MessageBus.Topic.BLOCK_DESTROY, this, null);
		_messageBus.Publish (msg);
		// The event is published before destroying, so subscribers can still read this block.
		GameObject.Destroy (this.gameObject);
	}

	public void HideDots ()
	{
		foreach (var dotRenderer in _dotSpriteRenderers) 
		{
			dotRenderer.enabled = false;
		}
	}

	public void ShowShadow ()
	{
		if (shadowRenderer != null) 
		{
			shadowRenderer.enabled = true;
		}
	}

	public void HideShadow ()
	{
		if (shadowRenderer != null) 
		{
			shadowRenderer.enabled = false;
		}
	}

	public void RotateDots(int rotation)
	{
		if (DotContainer == null) 
		{
			return;
		}

		// The rotation is an absolute local Z angle in degrees, eased over 0.3 seconds, and is not
		// added to the current angle.
		LeanTween.rotateLocal (DotContainer, new Vector3 (0, 0, rotation), 0.3f).setEase (LeanTweenType.easeInOutQuad);
	}

	public void SetPositionInParent (IntVector2 gridPosition)
	{
	}

	#region  IBlock implementation
	Transform IBlock.transform {
		get {
			return transform;
		}
	}
	#endregion
}
