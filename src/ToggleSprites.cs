/*
 * Serializable pair of sprites for the on and off states, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ToggleSprites {
    public Sprite onSprite;
    public Sprite offSprite;
}
