using System.Collections.Generic;

/// <summary>
/// Chooses the piece types of a three-piece tray refill the way PreviewPieceSimulator chooses the
/// single tray's preview: when some double could leave the board without room for another double,
/// every slot gets a single and the next two pieces are owed as doubles; otherwise owed doubles come
/// first and the other slots are left to the weighted generator (UNDEFINED).
/// </summary>
public class ThreePieceSimulator
{
	private MultiPieceTrayBoard playingBoard;
	private PreviewPieceSimulator pieceSimulator;

	public ThreePieceSimulator(MultiPieceTrayBoard playingBoard)
	{
		this.playingBoard = playingBoard;
		pieceSimulator = new PreviewPieceSimulator(playingBoard);
	}

	/// <summary>
	/// One type per tray slot. Returns null while the tray still holds pieces, since the tray refills
	/// only once it is empty; the owed doubles are kept for the refill.
	/// </summary>
	public List<PieceType> GenerateSimulatedPieces(GridSystem.Grid grid)
	{
		MultiPieceTray tray = (MultiPieceTray)playingBoard.pieceTray;
		if (!tray.IsArrayEmpty())
		{
			return null;
		}

		bool isFailCase = pieceSimulator.SimulateFailCaseDoublePiece(grid);
		List<PieceType> types = new List<PieceType>();
		for (int i = 0; i < tray.GetArraySize(); i++)
		{
			if (isFailCase)
			{
				types.Add(PieceType.SINGLE);
			}
			else
			{
				types.Add(pieceSimulator.RequestToSpawnDouble() ? PieceType.DOUBLE : PieceType.UNDEFINED);
			}
		}
		return types;
	}
}
