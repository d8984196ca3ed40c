/*
 * Keeps a fixed row of tray slots filled with pieces from an IPieceGenerator and empties them when
 * the game ends. Init must run first because it allocates piecesArray with SizeOfArray slots.
 * SpawnPieces fills empty slots, places each piece under the PieceContainers entry with the same
 * index and publishes PIECE_SPAWN for it. While TEN_TEN_STYLE is true, a spawn returns the current
 * array untouched unless every slot is empty, so the tray refills only as a whole set. GAME_END
 * destroys every piece still held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MultiPieceTray : PieceTray
{
	[SerializeField]
	protected int SizeOfArray;
	[SerializeField]
	protected float MaxHorizontalPosition;
	[SerializeField] protected Transform[] PieceContainers;
	
	public Piece[] piecesArray;

	/// <summary>
	/// Never reassigned here, so SpawnPieces always refuses to add pieces while any slot is
	/// occupied.
	/// </summary>
	bool TEN_TEN_STYLE = true;
	public int GetArraySize()
	{
		return SizeOfArray;
	}

	public override void Init (IPieceGenerator pieceGenerator, MessageBus messageBus)
	{
		base.Init (pieceGenerator, messageBus);
		
		//Gonna need this for GameEnd cleanup
		_messageBus.Subscribe(MessageBus.Topic.GAME_END, this);
		
		SetActiveStatusOfRotationCircle (false);
		// PieceContainers and any types or typePool list passed to SpawnPieces are indexed by
		// slot, so each needs at least SizeOfArray entries.
		piecesArray = new Piece[SizeOfArray];
	}

	bool HasArraySpace()
	{
		for (int i = 0; i < piecesArray.Length; i++) {
			if(piecesArray[i] == null)
				return true;
		}

		return false;
	}

	int PositionPiece(Piece piece)
	{
		for (int i = 0; i < piecesArray.Length; i++) {
			if(piecesArray[i] == null)
			{
				piecesArray[i] = piece;
				return i;
			}
		}
		// Returns -1 only when every slot is occupied.
		return -1;
	}

	/// <summary>
	/// Destroys and clears every slot whose piece Equals the argument; if nothing matches, the
	/// array is left as it was.
	/// </summary>
	public void RemovePiece(IPiece piece)
	{
		for (int i = 0; i < piecesArray.Length; i++) {
			if(piecesArray[i] != null && piecesArray[i].Equals(piece))
			{
				piecesArray[i].Destroy();
				piecesArray[i] = null;
			}
		}
	}

	public override bool IsTrayEmpty()
	{
		return IsArrayEmpty ();
	}

	public bool IsArrayEmpty()
	{
		for (int i = 0; i < piecesArray.Length; i++) {
			if(piecesArray[i] != null)
				return false;
		}

		return true;
	}

	void ClearPieces()
	{
		for (int i = 0; i < piecesArray.Length; i++) {
			if(piecesArray[i] != null)
			{
				piecesArray[i].Destroy();
				piecesArray[i] = null;
			}
		}
	}

	public Piece[] OverrideSpawnPieces(List<BlockType[]> typePool, List<PieceType> types, bool ignoreWeights = false)
	{
		// Emptying first means the TEN_TEN_STYLE guard in SpawnPieces passes, so the listed types
		// always replace what was on the tray.
		ClearPieces ();
		return SpawnPieces (typePool, types, ignoreWeights);
	}

	public Piece[] SpawnPieces()
	{
		return SpawnPieces(null, null);
	}

	public Piece[] SpawnPieces(List<PieceType> pieceSimulation)
	{
		return SpawnPieces(null, pieceSimulation);
	}

	public Piece[] SpawnPieces(List<BlockType[]> typePool, List<PieceType> types, bool ignoreWeights = false)
	{
		if (TEN_TEN_STYLE && !IsArrayEmpty ())
			return piecesArray;

		// The loop stops as soon as no slot is null, so slots already holding a piece are
		// overwritten only while some other slot is still empty.
		for (int i = 0; HasArraySpace () && i < piecesArray.Length; i++) {

			// A null types list fills every slot; a slot marked EMPTY is left null.
			if((types != null && !types[i].Equals(PieceType.EMPTY)) || types == null)
			{
				// UNDEFINED or a missing list uses the generator's fully weighted draw; otherwise
				// the slot's type and pool entry constrain it.
				Piece piece = (types == null || types[i].Equals(PieceType.UNDEFINED)) ? 
					(Piece) pieceGenerator.Generate() :
					(Piece) pieceGenerator.Generate(typePool != null ? typePool[i] : null, types[i], ignoreWeights);

				piecesArray[i] = piece;

				piece.transform.SetParent(PieceContainers[i]);
				piece.transform.localPosition = Vector3.zero;
				// 0.7 is the resting scale that MultiTrayPiece.Deselect tweens back to.
				piece.transform.localScale = Vector3.one * 0.7f;

                MessageBus.Event spawnEvent = new MessageBus.Event(MessageBus.Topic.PIECE_SPAWN,
                                                                   this,
                                                                   new Dictionary<string, object>(){{"piece", piece }});
                _messageBus.Publish (spawnEvent);
			}
			else
			{
				PositionPiece(null);
			}
		}

		return piecesArray;
	}

	#region impl MessageBus.Subscriber

	/// <summary>
	/// Handles only GAME_END, subscribed in Init.
	/// </summary>
	public override void OnEvent(MessageBus.Event anEvent) {
		if (anEvent.topic.Equals(MessageBus.Topic.GAME_END)) {
			ClearPieces();
		}
	}

	#endregion


}
