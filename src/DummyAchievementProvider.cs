/*
 * Achievement service that does nothing: each list property returns a new empty array on every
 * read, progress calls are ignored, and the lifecycle hooks have no work.
 */
using Assets.Scripts.Framework.Services;
using System;

public class DummyAchievementProvider : AchievementService, Assets.Scripts.Framework.Services.Provider
{
	public Achievement[] achievements{ get { return new Achievement[0]; } }

	public Achievement[] completedAchievements{ get { return new Achievement[0]; } }

	public Achievement[] incompleteAchievements{ get { return new Achievement[0]; } }

	public void AddProgress(Enum type, int value) {}

	public void SetProgress(Enum type, int value) {}

	public void Awake() {}

	public void Start() {}

	public void Destroy() {}

}
