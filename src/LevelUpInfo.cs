/// <summary>
/// <para> A class for storing level up info. </para>
/// </summary>
public sealed class LevelUpInfo
{
	/// <summary>
	/// This is a plain field bag so Json can round-trip it through the store.
	/// </summary>
	public int previousLevel;
	public int newLevel;
	public int previousExperience;
	public int newExperience;
	public float previousProgress;
	public float newProgress;
}
