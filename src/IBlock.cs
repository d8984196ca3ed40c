/*
 * Contract for a coloured, typed block that can be hit and destroyed, shows or hides its shadow
 * and dots, and rotates its dots.
 */
using UnityEngine;

public interface IBlock
{
    Color color { get; set; }
    BlockType type { get; }
    Transform transform { get; }

    void Hit();
    void Destroy();
    void HideDots();
    void ShowShadow();
    void HideShadow();
    void RotateDots(int rotation);
}
