/// <summary>
/// The store as opened in the Game scene, from the booster button during a round or from the game
/// over screen; didGameFinish tells the two apart.
/// </summary>
public class InGameStoreMenu : StoreMenu
{
	public bool didGameFinish;
}
