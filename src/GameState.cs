/// <summary>
/// Static flag for an active game scene, plus the current game ID.
/// </summary>
public class GameState
{
    public static bool isInGame { get; set; }
    public static int gameID => Game.gameID;
}
