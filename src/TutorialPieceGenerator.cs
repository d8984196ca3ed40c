/*
 * Scripted piece source for the tutorial, configured as an asset. Each call to Generate builds the
 * next step's piece and returns null once every step is used. Each step description becomes one
 * block of its type with fixed target grid positions, and the step sets whether the piece can
 * rotate and be dragged. The typed Generate overload throws, so tutorial spawning must request an
 * untyped piece.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;
using Newtonsoft.Json;
using UnityEngine;
using Assets.Scripts.Framework.Services;

public class TutorialPieceGenerator : ScriptableObject, IPieceGenerator
{
    [Serializable]
    public class TutorialStep
    {
        [Serializable]
        public class Description
        {
            public BlockType type;

            public int[] targetPositionsX;
            public int[] targetPositionsY;

            public IntVector2[] targetPositions
            {
                get
                {
                    // The X and Y arrays are paired by index. The length comes from X, so Y needs
                    // at least as many entries.
                    IntVector2[] positions = new IntVector2[targetPositionsX.Length];
                    for (int i = 0; i < targetPositionsX.Length; i += 1)
                    {
                        positions[i] = new IntVector2(targetPositionsX[i], targetPositionsY[i]);
                    }
                    return positions;
                }
            }
        }

        public Description[] data;
		public bool enableRotation;
		public bool disableDrag;
    }

    public GameObject piecePrefab;
    public TutorialStep[] steps;

	public IBlockGenerator blockGenerator;

	public MessageBus messageBus;

    /// <summary>
    /// Index of the next step. It only grows, so steps are handed out once each, in order.
    /// </summary>
    int _index = 0;

	public bool hasRemainingSteps {
		get {
			return _index < steps.Length;
		}
	}

    public IPiece Generate()
    {
        if (_index < steps.Length)
        {
            return GeneratePiece(steps[_index++]);
        }
        return null;
    }

	public IPiece Generate(IEnumerable<BlockType> typePool, PieceType pieceType, bool ignoreWeights = false)
	{
		throw new NotSupportedException();
	}

    IPiece GeneratePiece(TutorialStep step)
    {
        GameObject pieceObject = Instantiate(piecePrefab);
        Piece piece = pieceObject.GetComponent<Piece>();
		 piece.Init(messageBus);

        int i = 0;
        // Each pass adds one block for the next description, in array order.
        while (piece.blocks.Count < step.data.Length)
        {
            TutorialStep.Description desc = step.data[i++];

            BlockType type = desc.type;

            IBlock block = blockGenerator.Generate(type);

            FixedGridPosition fixedGridPosition = block.transform.gameObject.AddComponent<FixedGridPosition>();
            fixedGridPosition.positions = desc.targetPositions;

            piece.AddBlock(block);
        }
		piece.isRotationEnabled = step.enableRotation;
		piece.isDragEnabled = !step.disableDrag;

        return piece;
    }
}
