/*
 * A UI Graphic whose mesh is cleared on every rebuild, so it still exists as a Graphic but renders
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic {

    protected override void OnPopulateMesh (VertexHelper vh) {
        vh.Clear();
    }
}
