/*
 * Looks up merge animations by key, with a separate GetSevenAnimation lookup.
 */
using UnityEngine;

public interface IBlockAnimationManager
{
    MergeAnimation GetAnimation(string key);
    MergeAnimation GetSevenAnimation(string key);
}
