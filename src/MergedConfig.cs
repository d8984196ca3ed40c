using Assets.Scripts.Framework.Services;

/// <summary>
/// Binds the MergedServiceProvider services of each scene and unbinds them when the scene goes,
/// so the next load can bind them again. The services that last across scenes (LevelManager,
/// RewardedVideoManager, ParseManager, UpdateManager) are bound by Main. StartServices starts
/// what is bound so far; anything bound after it starts at once.
/// </summary>
public static class MergedConfig
{
	public static void InitializeMenu()
	{
		BindStoreManager();
		MergedServiceProvider.StartServices();
	}

	public static void DestroyMenu()
	{
		MergedServiceProvider.UnBind<StoreManager>();
	}

	/// <summary>
	/// The message bus comes first: the score manager and the game's DataTracker subscribe to it
	/// when they start.
	/// </summary>
	public static void InitializeGame()
	{
		MergedServiceProvider.Bind<MessageBus>(new MessageBus());
		MergedServiceProvider.Bind<IScoreManager>(new ScoreManager());
		MergedServiceProvider.Bind<IBlockAnimationManager>(new BlockAnimationManager());
		BindStoreManager();
		MergedServiceProvider.StartServices();
	}

	public static void DestroyGame()
	{
		MergedServiceProvider.UnBind<IScoreManager>();
		MergedServiceProvider.UnBind<IBlockAnimationManager>();
		MergedServiceProvider.UnBind<StoreManager>();
		MergedServiceProvider.UnBind<MessageBus>();
	}

	private static void BindStoreManager()
	{
		if (!MergedServiceProvider.HasService<StoreManager>())
		{
			MergedServiceProvider.Bind<StoreManager>(new StoreManager());
		}
	}
}
