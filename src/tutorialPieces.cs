/*
 * Serializable pairing of a BlockType array with one PieceType.
 */
using UnityEngine;
using System;

[Serializable]
public struct tutorialPieces
{
    public BlockType[] blockTypes;
    public PieceType pieceTypes;
}
