/*
 * Read-only board view: block history, grid size, spacing and cube size.
 */
using System.Collections.Generic;

public interface IBoard
{
    IList<IBlock> history { get; }
    int gridSize { get; }
    float spacing { get; }
    float cubeSize { get; }
}
