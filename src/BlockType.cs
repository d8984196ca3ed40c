/// <summary>
/// Block kinds ONE to EIGHT, with each member's integer value equal to its number.
/// </summary>
public enum BlockType
{
    ONE = 1,
    TWO = 2,
    THREE = 3,
    FOUR = 4,
    FIVE = 5,
    SIX = 6,
    SEVEN = 7,
    EIGHT = 8,
}
