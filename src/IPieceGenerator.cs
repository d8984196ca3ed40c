/*
 * Creates pieces either with default settings or from a given block-type pool and piece type, with
 * an option to ignore weights.
 */
using System.Collections.Generic;

public interface IPieceGenerator
{
    IPiece Generate();

    IPiece Generate(IEnumerable<BlockType> typePool, PieceType pieceType, bool ignoreWeights = false);
}
