/// <summary>
/// Read-only score figures: merge count, raw score, coins, multiplier, and a final score stored as
/// a long.
/// </summary>
public interface IScoreManager
{
    int merges { get; }
    int rawScore { get; }
    int coins { get; }
    float scoreMultiplier { get; }
    long finalScore { get; }
}
