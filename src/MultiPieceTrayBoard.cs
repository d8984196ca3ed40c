/*
 * Board variant whose tray holds several pieces at once instead of a current piece and a preview;
 * pieceTray is cast to MultiPieceTray throughout, so it must be one. A drop uses the base checks,
 * placement and merge queue, removes the piece from the tray, then spawns tray pieces from the
 * simulator's suggestion and ends the game when none of them fits. Save and load keep one entry
 * per tray slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Data;

public class MultiPieceTrayBoard : Board
{
    private ThreePieceSimulator threeSimulator;

    /// <summary>
    /// Two parallel lists filled slot by slot, so index i in each describes the same slot; both are
    /// created on first add, so a default value has null lists.
    /// </summary>
    private struct PieceData
    {
        public List<PieceType> pieces;
        public List<BlockType[]> blocks;

        public void AddPiece(PieceType p)
        {
            if (pieces == null)
            {
                pieces = new List<PieceType>();
            }
            pieces.Add(p);
        }

        public void AddBlock(BlockType[] b)
        {
            if (blocks == null)
            {
                blocks = new List<BlockType[]>();
            }
            blocks.Add(b);
        }
    }

    public override bool SaveState(ref Assets.Scripts.Game.Data.GameData gameData)
    {
        var boardData = new MultiPieceBoardData();
        boardData.blockData = GetBlockData();
        // One saved entry per slot; GetPieceData saves an empty slot as null.
        int count = ((MultiPieceTray)pieceTray).GetArraySize();
        boardData.trayPieces = new Assets.Scripts.Game.Data.PieceData[count];
        for (int i = 0; i < count; i++)
        {
            boardData.trayPieces[i] = GetPieceData(((MultiPieceTray)pieceTray).piecesArray[i]);
        }
        gameData.multiPieceBoard = boardData;

        return true;
    }

    public override void SaveUnlockedBlock(ref Assets.Scripts.Game.Data.GameData gameData, int maxUnlockedBlock)
    {
        gameData.multiPieceBoard.maxUnlockedBlock = maxUnlockedBlock;
    }

    public override bool LoadState(GameData gameData)
    {

        foreach (var blockData in gameData.multiPieceBoard.blockData)
        {
            var block = _blockGenerator.Generate(blockData.type);
            var gridBlock = grid.GetGridBlockAtGridPosition(blockData.position);
            gridBlock.AddElement(block.GetGridElement());
            _placedBlockHistory.Add(block);
        }

        // Placed blocks are rebuilt first, then the tray is overridden with the saved slots, and
        // only then are rotations replayed on the pieces the tray made.
        PieceData pieces = GetTrayPieces(gameData.multiPieceBoard.trayPieces);
        ((MultiPieceTray)pieceTray).OverrideSpawnPieces(pieces.blocks, pieces.pieces, true);
        RotatePieces(((MultiPieceTray)pieceTray).piecesArray, gameData.multiPieceBoard.trayPieces);
        return true;
    }

    private PieceData GetTrayPieces(Assets.Scripts.Game.Data.PieceData[] savedPieces)
    {
        if (savedPieces != null)
        {
            PieceData pieces = new PieceData();

            for (int i = 0; i < savedPieces.Length; i++)
            {
                if (savedPieces[i] != null)
                {
                    PieceType type = savedPieces[i].blocks.Length > 1 ? PieceType.DOUBLE : PieceType.SINGLE;
                    pieces.AddBlock(savedPieces[i].blocks);
                    pieces.AddPiece(type);
                }
                else
                {
                    // A null saved slot still adds an EMPTY entry with no blocks, so later slots
                    // keep their saved index.
                    pieces.AddBlock(null);
                    pieces.AddPiece(PieceType.EMPTY);
                }
            }
            return pieces;
        }
        // With no saved slots, a default value with null lists is returned.
        return new PieceData();
    }

    /// <summary>
    /// Pairs tray slot i with saved slot i, so savedPieces must be at least as long as the tray
    /// array; rotations replay in 90-degree steps, 180 giving two Rotate calls.
    /// </summary>
    private void RotatePieces(Piece[] pieces, Assets.Scripts.Game.Data.PieceData[] savedPieces)
    {
        if (savedPieces != null)
        {
            for (int i = 0; i < pieces.Length; i++)
            {
                if (pieces[i] != null && savedPieces[i] != null)
                {
                    int rotationCount = savedPieces[i].rotation / 90;
                    for (int j = 0; j < rotationCount; j++)
                    {
                        pieces[i].Rotate();
                    }
                }
            }
        }
    }

    protected override void OnPieceDrop(IPiece piece)
    {
        if (CanPlacePiece(piece))
        {
            IList<GridSystem.GridBlock> placedGridBlocks = Place(piece);
            ((MultiPieceTray)pieceTray).RemovePiece(piece);
            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MOVE_SUCCESS);
            CheckForMerges(placedGridBlocks);
            StartCoroutine(ExecuteActions(() =>
            {
                // Runs after every queued action, so the simulator sees the grid after all merges.
                Piece[] pieces = ((MultiPieceTray)pieceTray).SpawnPieces(pieceSimulation: threeSimulator.GenerateSimulatedPieces(grid));
                if (IsGameOver(pieces))
                {
                    var gameOverMessage = new MessageBus.Event(MessageBus.Topic.GAME_END, this);
                    _messageBus.Publish(gameOverMessage);
                    ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.GAMEOVER);
                }
            }));
        }
        else
        {
            piece.CancelDrop();
            ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MOVE_FAIL);
        }
    }

    /// <summary>
    /// Game over only when no slot holds a piece with room; null slots count as having none, and an
    /// empty array is game over.
    /// </summary>
    bool IsGameOver(IPiece[] pieces)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if ((Piece)pieces[i] != null && HasSpaceForPiece(pieces[i]))
            {
                return false;
            }
        }
        return true;
    }

    public override void StartBoard()
    {
        threeSimulator = new ThreePieceSimulator(this);
        ((MultiPieceTray)pieceTray).SpawnPieces();
    }

    protected override void SpawnStartSetOfPieces()
    {
        ((MultiPieceTray)pieceTray).SpawnPieces();
    }

    internal bool HasSpaceForPiece(Piece piece)
    {
        int pieceBlockSize = piece.blocks.Count;
        return HasSpaceForPiece(pieceBlockSize);
    }
}
