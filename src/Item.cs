/// <summary>
/// The purchasable item passed to Finance, the replace-piece booster.
/// </summary>
public enum Item
{
    REPLACE_PIECE_BOOSTER
}
