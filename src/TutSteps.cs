/*
 * Serializable step data: a rotation flag, a placement position and grid positions.
 */
using UnityEngine;
using System;

[Serializable]
public struct TutSteps
{
    public bool isRotating;
    public Vector3 PositionPlace;
    public Vector2[] GridPosition;
}
