/*
 * Contract for parts that write their state into a shared GameData passed by reference and restore
 * it from one, each returning a bool.
 */
using Assets.Scripts.Game.Data;

public interface ISaveNode
{
    bool SaveState(ref GameData gameData);
    bool LoadState(GameData gameData);
}
