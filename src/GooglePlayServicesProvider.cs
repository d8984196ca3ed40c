/*
 * Connects the game service to Google Play Games. Awake activates the platform and loads two
 * persisted flags: whether the first-launch sign-in is still pending, and whether the player was
 * signed in last time. Start signs in automatically if either flag is set. A successful sign-in
 * posts the local best score, fetches the player's leaderboard score and adopts it when it is
 * higher. The outcome is saved for the next launch.
 */
using Assets.Scripts.Framework.Services;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayServicesProvider : GameServiceProvider
{
	/// <summary>
	/// Static and public, so the value is shared across instances.
	/// </summary>
	public static bool _isAuthenticated;

    public static bool initialAuth = true;

    private static string INITIAL_AUTH = "GPGSInitialAuth";
    private static string SIGNED_IN = "GPGSIsSignedIn";

    public GooglePlayServicesProvider(string leaderboardID) : base(leaderboardID)
    {
    }

	/// <summary>
	/// Relies on Awake having loaded the flags. For example, a player who signed out on an earlier
	/// run has both flags false and is not prompted.
	/// </summary>
	public override void Start()
	{
		if (initialAuth || _isAuthenticated)
		{
			this.Authenticate();	
		}
	}

	public override void Awake()
	{
		PlayGamesPlatform.Activate();
		((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI(_leaderboardID);
        initialAuth = ServiceLocator.GetDB().GetBool(INITIAL_AUTH, true);
        _isAuthenticated = ServiceLocator.GetDB().GetBool(SIGNED_IN, false);
	}

	public override void ShowAchievements()
	{
		if (this.isAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else this.Authenticate();
	}

	/// <summary>
	/// The first call clears initialAuth for good. Later launches sign in automatically only when
	/// the previous session ended signed in.
	/// </summary>
	public override void Authenticate()
	{
        if (initialAuth)
        {
            initialAuth = false;
            ServiceLocator.GetDB().SetBool(INITIAL_AUTH, false, true);
        }
		if (!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate((bool isAuthenticated) =>
				{
					OnPlayerAuthenticated(isAuthenticated);
				});
		}
	}

	/// <summary>
	/// Saves the signed-out state so that Start does not sign in automatically on the next launch.
	/// </summary>
	public override void SignOut()
	{
        ((PlayGamesPlatform)Social.Active).SignOut();
        ServiceLocator.GetDB().SetBool(SIGNED_IN, false, true);
        _isAuthenticated = false;
	}

	private void OnPlayerAuthenticated(bool isAuthenticated)
	{
		if (isAuthenticated)
		{
			long currHighScore = ServiceLocator.GetHighScore().GetHighScore();
			this.PostScore(currHighScore);

			// Requests one score, centred on the player, from the all-time public board.
			PlayGamesPlatform.Instance.LoadScores(_leaderboardID, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) =>
				{
					long val = data.PlayerScore.value;
					// A remote value of 0 is ignored. For example, with a local 400, a remote 900
					// is fed into NewScore, while a remote 300 leaves the local best as it is.
					if (val != 0 && val > ServiceLocator.GetHighScore().GetHighScore())
					{
						Debug.Log("GPGS top score (" + val + ") is higher than default (" + ServiceLocator.GetHighScore().GetHighScore() + "), replacing...");
						ServiceLocator.GetHighScore().NewScore(val);
					}
				});
			_isAuthenticated = true;
			this.FireAuthenticateEvent();
		}
		else
			Debug.Log("Could not authenticate with GooglePlay!");
        // On a failed sign-in, _isAuthenticated keeps its earlier value, and that value is what
        // gets saved.
        ServiceLocator.GetDB().SetBool(SIGNED_IN, _isAuthenticated, true);
	}
}
