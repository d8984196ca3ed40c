using UnityEngine;
using System.Collections.Generic;

public interface IPiece
{
    /// <summary>
    /// The signature matches Component.transform, so a MonoBehaviour satisfies it without extra
    /// code.
    /// </summary>
    Transform transform { get; }
    IList<IBlock> blocks { get; }
    PieceType type { get; }
    bool isRotationEnabled { get; set; }
    bool isDragEnabled { get; set; }

    /// <summary>
    /// Gets the current rotation value
    /// </summary>
    /// <value>The rotation.</value>
    int rotation { get; }

    /// <summary>
    /// Rotate the cubes around the pie z axis
    /// </summary>
    void Rotate();

    void SetAlpha(float alpha);

    void AddBlock(IBlock blockGO);

    void CancelDrop();

    void Destroy();
}
