using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Framework.Services;

/// <summary>
/// The replace-piece booster: the tray's piece (in the three-piece tray every piece) flies into the
/// trash can and a new piece of the same type is drawn from the unlocked block types. Publishes
/// BOOSTER_PIECE_REPLACE, which DataTracker counts and the booster price grows with.
/// </summary>
public class ReplacePieceBoosterAction : IAction
{
	private const float TRASH_TIME = 0.3f;

	private Board _board;
	private TrashCan _trashCan;

	public ReplacePieceBoosterAction(Board board, TrashCan trashCan)
	{
		_board = board;
		_trashCan = trashCan;
	}

	public int priority
	{
		get { return 0; }
	}

	public object returnValue { get; private set; }
	public Action callback { get; set; }

	public IEnumerator Execute()
	{
		PieceTray pieceTray = _board.pieceTray;
		MultiPieceTray multiPieceTray = pieceTray as MultiPieceTray;
		IPiece[] pieces = multiPieceTray != null
			? multiPieceTray.piecesArray.Where(piece => piece != null).ToArray<IPiece>()
			: new IPiece[] { pieceTray.CurrentPiece };

		MergedServiceProvider.GetService<MessageBus>().Publish(new MessageBus.Event(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this, null));
		ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.PIECE_CHANGE_BOOSTER);

		int flying = pieces.Length;
		foreach (IPiece piece in pieces)
		{
			// The piece can no longer be picked up once it heads for the trash can.
			piece.transform.GetComponent<BoxCollider2D>().enabled = false;
			LeanTween.move(piece.transform.gameObject, _trashCan.pieceTarget.position, TRASH_TIME);
			LeanTween.scale(piece.transform.gameObject, Vector3.zero, TRASH_TIME).setOnComplete(() => { flying--; });
		}
		while (flying > 0)
		{
			yield return null;
		}
		_trashCan.Play();

		// The tray's generator draws the new blocks by weight from the types unlocked so far. The type
		// is kept, so the new piece fits wherever the old one did.
		if (multiPieceTray != null)
		{
			List<PieceType> types = multiPieceTray.piecesArray.Select(piece => piece != null ? piece.type : PieceType.EMPTY).ToList();
			multiPieceTray.OverrideSpawnPieces(null, types);
		}
		else
		{
			PieceType type = pieces[0].type;
			pieceTray.EraseSelectable();
			pieceTray.CreateSelectablePiece(null, type);
			pieceTray.PresentSelectableToPlayer();
		}

		if (callback != null)
		{
			callback();
		}
	}
}
