/*
 * Integer 2D coordinate with value equality: Equals and == compare x and y, != negates ==, and
 * ToString prints both fields.
 */
using UnityEngine;
using Object = System.Object;

[System.Serializable]
public struct IntVector2 {
    #region Properties

    public IntVector2(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public int x { get; set; }

    public int y { get; set; }

    #endregion


    public override string ToString() {
        return string.Format("[IntVector2: x={0}, y={1}]", x, y);
    }

    public override bool Equals(Object obj) {
        if (obj == null) return false;
        // Only a boxed IntVector2 can be equal. Any other type, including Unity's Vector2, returns
        // false.
        if (!(obj is IntVector2)) return false;
        var p = (IntVector2) obj;
        return x == p.x && y == p.y;
    }

    public override int GetHashCode() {
        // XOR gives (1,2) and (2,1) the same hash of 3, and (5,5) the same hash as (0,0), while
        // Equals still tells them apart.
        return x^y;
    }

    /// <summary>
    /// Equality is field by field, matching Equals.
    /// </summary>
    public static bool operator == (IntVector2 a, IntVector2 b) {
        if (ReferenceEquals(a, b)) {
            return true;
        }
        if (((object)a == null) || ((object)b == null)) {
            return false;
        }
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator != (IntVector2 a, IntVector2 b) {
        return !(a == b);
    }
}
