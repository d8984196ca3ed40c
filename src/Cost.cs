/*
 * Maps purchasable items to game-config keys and reads each item's price from the game config on
 * request.
 */
using Assets.Scripts.Framework.Services;
using System.Collections.Generic;


internal static class Cost
{
    private static readonly Dictionary<Item, string> costConfigKeys = new Dictionary<Item, string>
    {
        { Item.REPLACE_PIECE_BOOSTER, "ReplacePieceBoosterPrice" },
    };

    public static int GetCost(Item item)
    {
        return ServiceLocator.GetGameConfig().GetInt(costConfigKeys[item]);
    }
}
