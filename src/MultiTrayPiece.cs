/*
 * A tray piece that grows to full scale and draws two sorting layers higher while held, then
 * shrinks back to 0.7 and drops the two layers on release. Its rotate gizmo is moved to the scene
 * root in Start, so Destroy removes it separately. Its BoxCollider2D is switched off on
 * BLOCKS_MERGE and back on at MERGE_CHAIN_END, so it cannot be picked up during a merge chain.
 */
using UnityEngine;

public class MultiTrayPiece : Piece, MessageBus.Subscriber {

	[SerializeField] protected GameObject RotateGizmos;
	private MessageBus messBus;

	/// <summary>
	/// Walks the child hierarchy depth-first so every SpriteRenderer shifts by the same amount; a
	/// select (+2) followed by a deselect (-2) restores the original order.
	/// </summary>
	private void AddSpriteRenderOrder(Transform tr, int valueToAdd)
	{
		for (int i = 0; i < tr.childCount; i++) {
			AddSpriteRenderOrder(tr.GetChild(i), valueToAdd);
		}

		SpriteRenderer sr = tr.GetComponent<SpriteRenderer>();
		
		if(sr)
		sr.sortingOrder += valueToAdd;
	}

	protected override void Start ()
	{
		base.Start ();
		RotateGizmos.transform.SetParent (null); // set it tot he root
		messBus = MergedServiceProvider.GetService<MessageBus> ();
		messBus.Subscribe (MessageBus.Topic.MERGE_CHAIN_END, this);
		messBus.Subscribe (MessageBus.Topic.BLOCKS_MERGE, this);
	}

	public override void AddBlock(IBlock blockGO)
	{
		base.AddBlock (blockGO);
	}

	private void ActivateRotationGizmos()
	{
		// Shown only for pieces with two or more blocks, which are the only ones Piece.Rotate
		// turns.
		RotateGizmos.SetActive (_blocks.Count >= 2);
	}

	public override void Destroy()
	{
		// messBus is set only in Start, so a piece destroyed before Start ran skips unsubscribing.
		if (messBus != null) {
			messBus.Unsubscribe (MessageBus.Topic.MERGE_CHAIN_END, this);
			messBus.Unsubscribe (MessageBus.Topic.BLOCKS_MERGE, this);
		}
		// The gizmo is no longer a child, so destroying the piece's GameObject would leave it
		// behind.
		Destroy (RotateGizmos);
		Destroy (this.gameObject);
	}
	protected override void Deselect ()
	{
		base.Deselect ();

		AddSpriteRenderOrder(transform, -2);
		LeanTween.scale (gameObject, Vector3.one * 0.7f, 0.2f).setEase (LeanTweenType.easeOutSine);
	}

	protected override void HandleOnSelect(object sender, System.EventArgs e)
	{
		base.HandleOnSelect (sender, e);

		AddSpriteRenderOrder(transform, 2);
		LeanTween.scale (gameObject, Vector3.one, 0.2f).setEase (LeanTweenType.easeOutSine);
	}

	protected override void DragStart ()
	{
		base.DragStart ();
		RotateGizmos.SetActive (false);
	}

	protected override void DragEnd ()
	{
		base.DragEnd ();
	}

	public void OnEvent (MessageBus.Event anEvent)
	{
		if (anEvent.topic.Equals (MessageBus.Topic.MERGE_CHAIN_END)) {
			BoxCollider2D collider = this.GetComponent<BoxCollider2D>();
			if(collider != null)
				collider.enabled = true;
		}
		else if(anEvent.topic.Equals (MessageBus.Topic.BLOCKS_MERGE)){
			BoxCollider2D collider = this.GetComponent<BoxCollider2D>();
			if(collider != null)
				collider.enabled = false;
		}
	}
}
