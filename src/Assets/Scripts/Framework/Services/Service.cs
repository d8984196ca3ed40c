/*
 * Lists service kinds; members take implicit values from 0 for DB to 22 for Achievement, so order
 * matters.
 */
namespace Assets.Scripts.Framework.Services
{
	public enum Service
	{
		DB,
		Analytics,
		Settings,
		Localization,
		Audio,
		Theme,
		GameSettings,
		Challenge,
		Facebook,
		HighScore,
		Advertising,
		Store,
		User,
		PieceTrash,
		ABTest,
		GameConfig,
		Notification,
		GameService,
		Finance,
		VideoAD,
		Verification,
		CPReporting,
		Achievement
	}
}
