/*
 * Simpler tray that tracks its spawned pieces in its own list and holds at most one, refusing to
 * spawn while the list is not empty. It bypasses the spawn controller: emptiness is judged by the
 * list, and RemovePiece destroys a piece and drops it from the list. The rotation circle shows for
 * double pieces and animates when rotation is enabled.
 */
using System;
using Assets.Scripts.Framework.Services;
using System.Collections.Generic;

public class RegularPieceTray : PieceTray
{
    public IList<IPiece> pieces { get; private set; }

    public override void Init(IPieceGenerator pieceGenerator, MessageBus messageBus)
    {
		base.Init(pieceGenerator, messageBus);
        // The list is created after base Init, so calling SpawnPiece or IsTrayEmpty before Init
        // would hit a null list.
        pieces = new List<IPiece>();
    }

    public override IPiece SpawnPiece(System.Collections.Generic.IEnumerable<BlockType> typePool, PieceType? type)
    {
        if (pieces.Count > 0)
        {
            // Callers get null while a piece is still held and must handle that.
            return null;
        }

        // A pool with too few blocks for the type gives a weighted piece of that type instead.
        Piece instance = type.HasValue ? (Piece) (pieceGenerator.Generate(typePool, type.Value) ?? pieceGenerator.Generate(null, type.Value)) : (Piece) pieceGenerator.Generate();

        instance.transform.SetParent(transform);
        instance.transform.localPosition = UnityEngine.Vector3.zero;

        pieces.Add(instance);

        bool isDouble = instance.type == PieceType.DOUBLE;
        // Visibility follows the DOUBLE type alone, while the animation below follows the rotation
        // flag.
        rotateCircleSpriteRenderer.enabled = isDouble;

        if (instance.isRotationEnabled)
        { 
            rotateCircleAnimator.SetBool("Rotate", true);
            
        }

        instance.OnDragStart += HandleOnDragStart;
        instance.OnDragEnd += HandleOnDragEnd;

        MessageBus.Event anEvent = new MessageBus.Event(MessageBus.Topic.PIECE_SPAWN, this, new Dictionary<string, object> { { "piece", instance } });
        _messageBus.Publish(anEvent);

        return instance;
    }

	protected override void HandleOnDragEnd (object sender, EventArgs e)
	{
		if (pieces.Count > 0 && pieces[0].isRotationEnabled && pieces[0].blocks.Count > 1)
        {
            rotateCircleAnimator.SetBool("Rotate", true);
            rotateCircleAnimator.transform.GetComponent<UnityEngine.SpriteRenderer>().enabled = true;
        }
	}

	protected override void HandleOnDragStart (object sender, EventArgs e)
	{
		rotateCircleAnimator.SetBool("Rotate", false);
        rotateCircleAnimator.transform.GetComponent<UnityEngine.SpriteRenderer>().enabled = false;
	}

	public override bool IsTrayEmpty()
    {
        return pieces.Count == 0;
    }

    public void RemovePiece(IPiece piece)
    {
        // Pieces not in the list are left alone, so removing the same piece twice destroys it
        // once.
        if (pieces.Contains(piece))
        {
            piece.Destroy();
            pieces.Remove(piece);
        }
    }
}
