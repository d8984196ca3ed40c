namespace MenuSystem
{
	/// <summary>
	/// One value per menu under a MenuManager; MenuManager keys its menus by this, so no two menus of
	/// one scene may share a value.
	/// </summary>
	public enum MenuType
	{
		// Roots
		MainMenu,
		InGame,

		// MainMenu scene
		Settings,
		Store,
		Language,
		AboutUs,
		RewardedVideoLitePopup,
		RewardedVideoPopup,

		// Game scene
		GameOver,
		Pause,
		RewardedVideo,
		CoinInformationPopup,
		LevelInformationPopup,
		MergedInformationPopup,
		BoosterTutorialPopup,
		MTutorialPopup,
		InGameStore,

		// Both scenes
		StarterPack,
		GenericPopup,
		Reward
	}
}
