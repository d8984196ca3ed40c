/*
 * Decides whether the next preview must be a single by trying empty adjacent cell pairs as a
 * double placement and checking that room for another double remains. A placement leaving none, or
 * no empty pair at all, is a fail case and makes the next two RequestToSpawnDouble calls return
 * true. The grid is changed during each trial and set back.
 */
using UnityEngine;
using System;

public class PreviewPieceSimulator
{
  private enum SimulationState
  {
    NOT_EXECUTED = 0,
    EXECUTED = 1,
  }

  private Board playingBoard;
  private SimulationState CurrentSimulationState;
  private int spawnDoubleInRow;

  public PreviewPieceSimulator(Board playingBoard)
  {
    this.playingBoard = playingBoard;
  }

  public bool RequestToSpawnDouble()
  {
    // The counter drops on every call, even below zero: after a fail case it returns true twice,
    // then false.
    bool requestToSpawn = spawnDoubleInRow > 0;

    spawnDoubleInRow--;

    return requestToSpawn;
  }

	public bool SimulateFailCaseDoublePiece(GridSystem.Grid simulationGrid)
	{
    CurrentSimulationState = SimulationState.NOT_EXECUTED;

    for (int x = 0; x < simulationGrid.gridSize; x++)
    {
			for (int y = 0; y < simulationGrid.gridSize; y++)
			{
        int simulationResult = RunSimulationForBlock(y, x, simulationGrid);

        if (FailCaseDetected(simulationResult))
        {
          return FailCaseDetected();
        }
			}
		}

    // NOT_EXECUTED here means no cell had an empty neighbour to try, which also counts as a fail
    // case.
    return CurrentSimulationState.Equals(SimulationState.NOT_EXECUTED) ? FailCaseDetected() : false; 
	}

  private bool FailCaseDetected()
  {
    spawnDoubleInRow = 2;
    return true;
  }

  private bool FailCaseDetected(int simulationResult)
  {
    return simulationResult == 0;
  }

  // Run Simulation
  private int RunSimulationForBlock(int x, int y, GridSystem.Grid simulationGrid)
  {
    GridSystem.GridBlock currentBlock = simulationGrid.GetGridBlocks()[x][y];

    bool verticalCheck = y < simulationGrid.gridSize-1 && !currentBlock.HasElement() && !simulationGrid.GetGridBlocks()[x][y+1].HasElement();
    bool horizontalCheck = x < simulationGrid.gridSize-1 && !currentBlock.HasElement() && !simulationGrid.GetGridBlocks()[x+1][y].HasElement();

    if (verticalCheck)
    {
      return FailCaseResponde(currentBlock, simulationGrid.GetGridBlocks()[x][y + 1]);
    }
    else if (horizontalCheck)
    {
      return FailCaseResponde(currentBlock, simulationGrid.GetGridBlocks()[x+1][y]);
    }

    // -1 means no pair starts at this cell; otherwise FailCaseResponde gives 1 if room remained
    // and 0 if not.
    return -1;
  }

  private int FailCaseResponde(GridSystem.GridBlock firstBlock, GridSystem.GridBlock secondBlock)
  {
    CurrentSimulationState = SimulationState.EXECUTED;

    // Both cells were empty before, so setting them empty again right after the board's check
    // restores the grid.
    SetBlockStatesToFull(firstBlock, secondBlock);

    bool result = playingBoard.HasSpaceForPiece(2);

    SetBlockStatesToEmpty(firstBlock, secondBlock);

    return result ? 1 : 0;
  }

  #region Helper to manipulat on Enternal GridSystem
  private void SetBlockStatesToFull(params GridSystem.GridBlock[] gridBlock)
  {
    for (int i = 0; i < gridBlock.Length; i++)
    {
      gridBlock[i].ChangeBlockStateToFull();
    }
  }

  private void SetBlockStatesToEmpty(params GridSystem.GridBlock[] gridBlock)
	{
		for (int i = 0; i < gridBlock.Length; i++)
		{
			gridBlock[i].ChangeBlockStateToEmpty();
		}
	}
  #endregion
}
