/// <summary>
/// One achievement of the AchievementService lists.
/// </summary>
public class Achievement
{
}
