/*
 * Enumerates the kinds of progress an achievement can be keyed by.
 */
using UnityEngine;

public enum AchievementType
{
    MERGE,
    MERGE_ONE,
    MERGE_TWO,
    MERGE_THREE,
    MERGE_FOUR,
    MERGE_FIVE,
    MERGE_SIX,
    MERGE_SEVEN,
    SCORE,
    COINS,

    ROTATION,
    SWAP_PIECE
}
