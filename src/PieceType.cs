/// <summary>
/// Piece kinds with implicit values; SINGLE is 0, so it is the default.
/// </summary>
public enum PieceType
{
    SINGLE,
    DOUBLE,
    UNDEFINED,
    EMPTY
}
