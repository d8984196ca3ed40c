/*
 * Stores a set of grid cells as parallel x and y arrays, read and written as IntVector2 values
 * through positions.
 */
using UnityEngine;

public class FixedGridPosition : MonoBehaviour {
    public int[] x;
    public int[] y;

    public IntVector2[] positions
    {
        get
        {
            // The getter builds a new array on each read, sized by x, so y must be at least as
            // long as x.
            var result = new IntVector2[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                result[i] = new IntVector2(x[i], y[i]);
            }
            return result;
        }
        set
        {
            x = new int[value.Length];
            y = new int[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                x[i] = value[i].x;
                y[i] = value[i].y;
            }
        }
    }
}
