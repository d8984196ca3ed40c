/*
 * Contract for a platform game service: authentication with an event and a status flag, sign-out,
 * the achievements and leaderboard screens, posting a score, and loading reported achievements or
 * all achievement descriptions through callbacks. Leaderboard ID constants sit alongside it.
 */
using System;
using UnityEngine.SocialPlatforms;
using Assets.Scripts.Framework.Services;

public interface GameService : Provider {

    event EventHandler OnAuthenticate;
    bool isAuthenticated { get; }
    void Authenticate();
    void SignOut();
    void ShowAchievements();
    void ShowLeaderboard();
    void PostScore(long score);

    void LoadReportedAchievements(Action<IAchievement[]> callback);
    void LoadAllAchievements(Action<IAchievementDescription[]> callback);
}

public static class GooglePlayGamesConstants {
    public const string leaderboard_global_leaderboard = "YOUR_LEADERBOARD_ID";
}
