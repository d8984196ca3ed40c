/*
 * Runs one game board: it owns the grid, the piece tray and the order of placed blocks, and reacts
 * to block and piece events once Init has subscribed it. A dropped piece is checked, placed and
 * searched for same-type groups; merges and block actions share one queue that a coroutine drains
 * before the tray moves on and the room check decides whether the game ends. Init must run before
 * LoadState or any drop, and StartBoard before any preview is simulated. Save and load turn the
 * history and tray pieces into plain data and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Data;

public class Board : MonoBehaviour, IBoard, ISaveNode, MessageBus.Subscriber
{
		[SerializeField]
		protected GridSystem.Grid _grid;
		public GridSystem.Grid grid {get{ return _grid; } }

		/// <summary>
		/// Hands out a fresh copy, so callers can read the placement order without changing the
		/// list the board saves from.
		/// </summary>
		public IList<IBlock> history { get{ return new List<IBlock>(_placedBlockHistory); } }
		protected IList<IBlock> _placedBlockHistory = new List<IBlock>();

		[SerializeField]
		protected PieceTray _pieceTray;
		public PieceTray pieceTray { get{ return _pieceTray; } }

		protected MessageBus _messageBus;
		protected IBlockGenerator _blockGenerator;

		[SerializeField]
		private int _gridSize;
		public int gridSize { get{ return _gridSize; }}

		[SerializeField]
		private float _spacing;
		public float spacing { get { return _spacing; } }

		[SerializeField]
		private float _cubeSize;
		public float cubeSize { get { return _cubeSize; } }

		protected ActionQueue _actions = new ActionQueue ();

    private PreviewPieceSimulator previewPieceSimulator;

    public virtual void Init (MessageBus messageBus, IBlockGenerator blockGenerator) {
			grid.Init (gridSize, this);
			// Puts the tray below the grid at a fixed ratio of its largest margin: a margin of 2.6
			// gives a y of -3.
			pieceTray.transform.position = new Vector3 (0.0f, -grid.GetMaxMargin()*3/2.6f, 0.0f);
			_messageBus = messageBus;
			_blockGenerator = blockGenerator;
			_messageBus.Subscribe (MessageBus.Topic.BLOCK_PLACE, this);
			_messageBus.Subscribe (MessageBus.Topic.BLOCK_DESTROY, this);
			_messageBus.Subscribe (MessageBus.Topic.BLOCK_LEVELUP, this);
			_messageBus.Subscribe (MessageBus.Topic.PIECE_DROP, this);

		}

    public virtual bool SaveState(ref GameData gameData)
    {
			var boardData = new BoardData ();
			boardData.blockData = GetBlockData ();
      boardData.activePiece = GetPieceData (pieceTray.CurrentPiece);
			boardData.previewPiece = GetPieceData (pieceTray.PreviewPiece);

			// With an active piece but no preview, the active piece's data is saved as the preview
			// too, so loading fills both tray slots.
			if (IsPreviewDataLost(boardData)) {
			  boardData.previewPiece = boardData.activePiece;
			}

			gameData.board = boardData;

			return true;
    }

    public virtual void SaveUnlockedBlock(ref GameData gameData, int maxUnlockedBlock)
    {
			gameData.board.maxUnlockedBlock = maxUnlockedBlock;
    }

		private bool IsPreviewDataLost (BoardData boardData) {
			return boardData.activePiece != null &&  boardData.previewPiece == null;
		}

		/// <summary>
		/// Rebuilds each saved block at its saved grid position, appends it to the history in saved
		/// order, then recreates both tray pieces.
		/// </summary>
		public virtual bool LoadState (GameData gameData) {

			foreach (var blockData in gameData.board.blockData) {
				var block = _blockGenerator.Generate (blockData.type);
				var gridBlock = grid.GetGridBlockAtGridPosition (blockData.position);
				gridBlock.AddElement (block.GetGridElement ());
				_placedBlockHistory.Add (block);
			}

			CreatePlayablePiece (gameData.board.activePiece, pieceTray.CreateSelectablePiece);

			CreatePlayablePiece (gameData.board.previewPiece, pieceTray.CreateNextPreviewPiece);

			return true;
		}

		public virtual void CreatePlayablePiece (PieceData savedPiece, Action<IEnumerable<BlockType>, PieceType?> callbackCreation) {

			if (savedPiece != null) {
				PieceType type = savedPiece.blocks.Length > 1 ? PieceType.DOUBLE : PieceType.SINGLE;
				callbackCreation (savedPiece.blocks, type);
				// Reads back the piece the callback just made and replays the saved rotation in
				// 90-degree steps: 270 gives three Rotate calls, and any value under 90 gives
				// none.
				IPiece piece = pieceTray.LastCreatedPiece;
				int rotationCount = savedPiece.rotation / 90;
				for (int i = 0; piece != null && i < rotationCount; i++) {
					piece.Rotate ();
				}
			} else {
				callbackCreation (null, null);
			}
		}

		protected Assets.Scripts.Game.Data.BlockData[] GetBlockData () {
			// The field is an IList, so this is the LINQ Reverse, which yields a new sequence and
			// leaves the list as it is; blocks are saved newest first.
			IEnumerable<IBlock> blocks = _placedBlockHistory.Reverse ();
			return blocks.Select (block => new Assets.Scripts.Game.Data.BlockData () { position = block.GetGridElement().gridBlock.gridPosition, type = block.type }).ToArray ();
		}

		protected PieceData GetPieceData (IPiece pieceToRead) {
			PieceData piece = null;
			if (pieceToRead != null) {
				piece = new PieceData ();
				piece.blocks = pieceToRead.blocks.Select (b => b.type).ToArray ();
				piece.rotation = pieceToRead.rotation;
			}
			return piece;
		}

		public void OnEvent (MessageBus.Event anEvent) {
			// Place and destroy events carry the block as origin, level-up carries both blocks in
			// its data, and a drop carries the piece as origin.
			switch (anEvent.topic) {
				case MessageBus.Topic.BLOCK_PLACE:
					IBlock newBlock = (IBlock)anEvent.origin;
					OnBlockPlace (newBlock);
					break;
				case MessageBus.Topic.BLOCK_DESTROY:
					IBlock oldBlock = (IBlock)anEvent.origin;
					OnBlockDestroy (oldBlock);
					break;
				case MessageBus.Topic.BLOCK_LEVELUP:
					IBlock exOldBlock = (IBlock)anEvent.data["old_block"];
					IBlock exNewBlock = (IBlock)anEvent.data["new_block"];
					OnBlockLevelUp (exOldBlock, exNewBlock);
					break;
				case MessageBus.Topic.PIECE_DROP:
					IPiece piece = (IPiece)anEvent.origin;
					OnPieceDrop (piece);
					break;
				default:
					break;
			}
		}

		private void OnBlockPlace (IBlock newBlock)
		{
			_placedBlockHistory.Add (newBlock);

			// Every IAction component on the new block is queued, to be run later by
			// ExecuteActions rather than now.
			var actions = newBlock.transform.GetComponents<IAction>();

			_actions.EnqueueRange (actions);
		}

		private void OnBlockDestroy (IBlock oldBlock)
		{
			_placedBlockHistory.Remove (oldBlock);
		}

		private void OnBlockLevelUp (IBlock oldBlock, IBlock newBlock)
		{
			// Replacing at the same index keeps the new block in the old one's place; oldBlock
			// must be in the list, since an index of -1 makes the indexer throw.
			int index = _placedBlockHistory.IndexOf (oldBlock);
			_placedBlockHistory[index] = newBlock;

			var actions = newBlock.transform.GetComponents<IAction> ();

			_actions.EnqueueRange (actions);
		}

		protected virtual void OnPieceDrop (IPiece piece) {
			if (CanPlacePiece (piece)) {
				IList<GridSystem.GridBlock> placedGridBlocks = Place (piece);

				ServiceLocator.GetAudio ().PlayEffect (AudioService.Dictionary.Effect.MOVE_SUCCESS);

				pieceTray.EraseSelectable ();

				// The merges found here only join the action queue; none runs before
				// ExecuteActions.
				CheckForMerges (placedGridBlocks);

				// This callback waits until the queue is empty, so the next piece is presented and
				// room is checked on the grid after all merges.
				StartCoroutine (ExecuteActions (() => {
					pieceTray.SwitchPreviewToSelectable ();
					pieceTray.PresentSelectableToPlayer ();
					
					IPiece currentPiece = pieceTray.CurrentPiece;
					// A double with no room is replaced by a freshly made single; the game ends
					// only if that single also has no room, or if the piece was single already.
					if (!HasSpaceForPiece(currentPiece))
					{
						if (currentPiece.type.Equals(PieceType.DOUBLE))
						{
							pieceTray.EraseSelectable();
							pieceTray.CreateNextPreviewPiece(typeSpecification: PieceType.SINGLE);
							currentPiece = pieceTray.PreviewPiece;

							if (!HasSpaceForPiece(currentPiece))
							{
								var gameOverMessage = new MessageBus.Event(MessageBus.Topic.GAME_END, this);
								_messageBus.Publish(gameOverMessage);
								ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.GAMEOVER);
							}
							else
							{
								pieceTray.SwitchPreviewToSelectable();
								pieceTray.PresentSelectableToPlayer();
								SimulateAndCreatePreviewPiece();
								ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.NEW_PIECE);
								MergedServiceProvider.GetService<DataTracker>().forcedOnePieceCount++;
							}
						}
						else
						{
							var gameOverMessage = new MessageBus.Event(MessageBus.Topic.GAME_END, this);
							_messageBus.Publish(gameOverMessage);
							ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.GAMEOVER);
						}
					}
					else {

						if (currentPiece.type == PieceType.DOUBLE)
						{
							MergedServiceProvider.GetService<DataTracker>().doublePieceCount++;
						}

						SimulateAndCreatePreviewPiece();
						ServiceLocator.GetAudio ().PlayEffect (AudioService.Dictionary.Effect.NEW_PIECE);
					
					}
				}));

			}
			else {

				piece.CancelDrop ();
				ServiceLocator.GetAudio ().PlayEffect (AudioService.Dictionary.Effect.MOVE_FAIL);
			}

		}

    public void SimulateAndCreatePreviewPiece()
    {
      // A single when the simulator finds a placement that could leave no room for a double, else
      // a double while the simulator still owes one, else the tray's own choice; StartBoard must
      // have created the simulator.
      if (previewPieceSimulator.SimulateFailCaseDoublePiece(grid))
      {
        pieceTray.CreateNextPreviewPiece(typeSpecification: PieceType.SINGLE);
      }
      else if (previewPieceSimulator.RequestToSpawnDouble())
      {
        pieceTray.CreateNextPreviewPiece(typeSpecification: PieceType.DOUBLE);
      }
      else
      {
        pieceTray.CreateNextPreviewPiece();
      }
    }

    public virtual void StartBoard () {
      previewPieceSimulator = new PreviewPieceSimulator(this);
			SpawnStartSetOfPieces ();
		}

		protected virtual void SpawnStartSetOfPieces () {
			pieceTray.CreateSelectablePiece ();
			pieceTray.CreateNextPreviewPiece ();
		}

		protected IEnumerator ExecuteActions (Action onComplete) {
			// Count is checked before each step, so actions added while earlier ones run are
			// drained too; onComplete runs once the queue is empty, at once if it already was.
			while (_actions.Count > 0) {
				yield return StartCoroutine(_actions.Dequeue().Execute());
			}

			if (onComplete != null)
				onComplete ();
		}
			
		
		/// <summary>
		/// Each block must sit over an existing, enabled cell with no element, no two blocks may
		/// share a cell, and a block with FixedGridPosition must land inside its allowed x and y;
		/// the first failure returns false.
		/// </summary>
		protected bool CanPlacePiece (IPiece piece) {
		
			List<GridSystem.GridBlock> placeTo = new List<GridSystem.GridBlock> ();
			foreach (var block in piece.blocks) {
				GridSystem.GridBlock gridBlock = grid.GetGridBlockAtPosition(block.transform.position);
				if (gridBlock == null) return false;
				if (gridBlock.HasElement() || gridBlock.isDisabled) return false;
				if (placeTo.Contains (gridBlock)) return false;
				var fixedPosition = block.transform.GetComponent<FixedGridPosition> ();
				if (fixedPosition != null) {
					if (!fixedPosition.x.Contains(gridBlock.gridPosition.x) || !fixedPosition.y.Contains(gridBlock.gridPosition.y))
						return false;
				}
				placeTo.Add (gridBlock);
			}
			return true;
		}

		protected IList<GridSystem.GridBlock> Place (IPiece piece) {
			List<GridSystem.GridBlock> result = new List<GridSystem.GridBlock> ();
			var blocks = new List<IBlock> (piece.blocks);
			// Blocks are added in ascending type order, which also sets the order of their place
			// events.
			blocks.Sort ((x, y) => { return x.type.CompareTo (y.type); } );
			foreach (var block in blocks) {
				GridSystem.GridBlock gridBlock = grid.GetGridBlockAtPosition(block.transform.position);
				gridBlock.AddElement (block.GetGridElement ());
				result.Add (gridBlock);
			}
			// Place events go out only once every block is in the grid, so a handler sees the
			// whole piece placed; the piece event comes last.
			foreach (var block in blocks) {
				var placeMessage = new MessageBus.Event (MessageBus.Topic.BLOCK_PLACE, block);
				_messageBus.Publish (placeMessage);
			}
			var pieceMessage = new MessageBus.Event (MessageBus.Topic.PIECE_PLACE, piece);
			_messageBus.Publish (pieceMessage);
			return result;
		}

		protected IPiece SpawnNewPiece () {
			return pieceTray.SpawnRandomPiece ();
		}

		/// <summary>
		/// Three or more connected same-type cells become a queued MergeAction: a block dropped
		/// beside two of its type gives a group of 3 and a merge, beside one gives 2 and none. When
		/// chainID is set and no merge follows, MERGE_CHAIN_END is published with it.
		/// </summary>
		protected void CheckForMerges (IList<GridSystem.GridBlock> newlyPlacedGridBlocks, uint? chainID = null) {
			// perform a connected nodes search for every newly placed gridblock.
			foreach (GridSystem.GridBlock gridBlock in newlyPlacedGridBlocks) {
				if (!gridBlock.HasElement()) {continue;}
				List<GridSystem.GridBlock> connectedNodes = GetConnectedGridBlocksWithSameType (gridBlock,
					gridBlock.element.GetBlock().type, new List<GridSystem.GridBlock> ());

				if (connectedNodes != null && connectedNodes.Count > 2)
				{
					var mergeAction = new MergeAction(connectedNodes, _blockGenerator, this, _messageBus);
					if (chainID != null)
						mergeAction.chainID = (uint)chainID;
					// The callback reaches its action only through a weak reference, so the
					// closure stored on the action does not keep it alive; if it was collected the
					// callback does nothing.
					var weakMergeAction = new WeakReference (mergeAction);
					
          mergeAction.callback = () => { 
						var strongMergeAction = weakMergeAction.Target as MergeAction;

						if (strongMergeAction == null)
							return;

						// A non-null result is the cell the merge produced; it is searched again
						// with the same chainID, so one merge can start the next in the chain.
						var result = (GridSystem.GridBlock)strongMergeAction.returnValue;

						if (result != null) {
							CheckForMerges (new List<GridSystem.GridBlock> () { result }, strongMergeAction.chainID);
						} else if (chainID != null) {
							_messageBus.Publish (new MessageBus.Event (MessageBus.Topic.MERGE_CHAIN_END, this, new Dictionary<string, object> (){ { "chainID", chainID } }));
						}
					};

					_actions.Enqueue (mergeAction);
				} else if (chainID != null) {
					var endChain = new MessageBus.Event (MessageBus.Topic.MERGE_CHAIN_END, this, new Dictionary<string, object> (){ { "chainID", chainID } });
					_messageBus.Publish (endChain);
				}
			}
			
		}
		
		/// <summary>
		/// Depth-first flood fill over four neighbours; foundGrids is both the visited set and the
		/// result, and a cell joins only if it holds a block of the wanted type.
		/// </summary>
		private List<GridSystem.GridBlock> GetConnectedGridBlocksWithSameType (GridSystem.GridBlock node, BlockType type, 
				List<GridSystem.GridBlock> foundGrids) {
			if (!node.HasElement()) return foundGrids;
			
			if (!foundGrids.Contains (node) && node.element.GetBlock().type == type) {
				foundGrids.Add (node);

				GridSystem.GridBlock[][] gridCubes = grid.GetGridBlocks ();
				IntVector2 currentPosition = node.gridPosition;

				if (currentPosition.x > 0)
					foundGrids = GetConnectedGridBlocksWithSameType (gridCubes[currentPosition.y][currentPosition.x-1], type, foundGrids);
				if (currentPosition.x < gridCubes[currentPosition.x].Length-1)
					foundGrids = GetConnectedGridBlocksWithSameType (gridCubes[currentPosition.y][currentPosition.x+1], type, foundGrids);
				if (currentPosition.y > 0)
					foundGrids = GetConnectedGridBlocksWithSameType (gridCubes[currentPosition.y-1][currentPosition.x], type, foundGrids);
				if (currentPosition.y < gridCubes.Length-1)
					foundGrids = GetConnectedGridBlocksWithSameType (gridCubes[currentPosition.y+1][currentPosition.x], type, foundGrids);
			}
			return foundGrids;
		}

		public bool HasSpaceForPiece(IPiece piece)
		{
			int pieceBlockSize = piece.blocks.Count;
			return HasSpaceForPiece(pieceBlockSize);
		}

		/// <summary>
		/// True if any cell starts an empty straight run, toward +x or +y, at least pieceBlockSize
		/// long: with only two adjacent empty cells, size 2 gives true and size 3 false.
		/// </summary>
		public bool HasSpaceForPiece(int pieceBlockSize)
		{
			for (int j = 0; j < gridSize; j++)
			{
				for (int i = 0; i < gridSize; i++)
				{
					GridSystem.GridBlock startingBlock = grid.GetGridBlocks()[i][j];
					IList<GridSystem.GridBlock> horizontalConnectedGridblocks = GetConnectedEmptyGridBlocks(startingBlock, true);
					IList<GridSystem.GridBlock> verticalConnectedGridblocks = GetConnectedEmptyGridBlocks(startingBlock, false);
					if (horizontalConnectedGridblocks.Count >= pieceBlockSize || verticalConnectedGridblocks.Count >= pieceBlockSize)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Collects empty cells from startingBlock onward in one direction, stopping at the first
		/// occupied cell; an occupied start gives an empty list, and positions off the grid are
		/// skipped.
		/// </summary>
		private IList<GridSystem.GridBlock> GetConnectedEmptyGridBlocks(GridSystem.GridBlock startingBlock, bool horizontal)
		{
			var startingBlockPosition = startingBlock.gridPosition;
			var connectedGridBlocks = new List<GridSystem.GridBlock>();
			for (int i = 0; i < gridSize; i++)
			{
				IntVector2 nextGridBlockGridPosition = horizontal ? new IntVector2(startingBlockPosition.x + i, startingBlockPosition.y) :
					new IntVector2(startingBlockPosition.x, startingBlockPosition.y + i);
				if (grid.IsOnGrid(nextGridBlockGridPosition.x, nextGridBlockGridPosition.y))
				{
					GridSystem.GridBlock nextGridBlock = grid.GetGridBlocks()[nextGridBlockGridPosition.y][nextGridBlockGridPosition.x];
					if (!nextGridBlock.HasElement())
					{
						connectedGridBlocks.Add(nextGridBlock);
					}
					else break;
				}
			}

			return connectedGridBlocks;
		}
}
