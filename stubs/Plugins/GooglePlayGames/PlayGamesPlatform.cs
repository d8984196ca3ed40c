// Stands in for Google Play Games for Unity (PlayGamesPlatform, its local user, scores and achievements):
// Authenticate signs a local player in; leaderboard scores (the best per board; each report is logged) and achievement progress
// are kept in memory; the "UIs" print them. Answers arrive on the next frame, as the plug-in's do.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
        private readonly Dictionary<string, PlayGamesScore> _scores = new Dictionary<string, PlayGamesScore>();
        private readonly Dictionary<string, PlayGamesAchievement> _achievements = new Dictionary<string, PlayGamesAchievement>();
        private string _defaultLeaderboard;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>Makes Play Games the platform behind Unity's Social API.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void SetDefaultLeaderboardForUI(string leaderboardId)
        {
            _defaultLeaderboard = leaderboardId;
        }

        public void SignOut()
        {
            _localUser.authenticated = false;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = _localUser.authenticated;
            // Only a higher score replaces the kept one, as if every board ranked larger scores
            // first; the plug-in leaves that order to each board's own settings.
            if (ok && (!_scores.ContainsKey(board) || _scores[board].value < score))
                _scores[board] = new PlayGamesScore { leaderboardID = board, value = score, userID = _localUser.id, date = DateTime.Now };
            Debug.Log("[PlayGames] Score " + score + " reported to " + board + (ok ? "" : " refused: not signed in"));
            Answer(callback, ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = _localUser.authenticated;
            if (ok)
            {
                PlayGamesAchievement achievement;
                if (!_achievements.TryGetValue(achievementID, out achievement))
                    _achievements[achievementID] = achievement = new PlayGamesAchievement { id = achievementID };
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            }
            Answer(callback, ok);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Only achievements already reported appear, here and as descriptions, unlike the
            // plug-in, which lists every achievement set up for the game.
            IAchievement[] achievements = _achievements.Values.ToArray();
            SdkCallbacks.After(1, () => callback(achievements));
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            IAchievementDescription[] descriptions = _achievements.Values.ToArray();
            SdkCallbacks.After(1, () => callback(descriptions));
        }

        /// <summary>Only the local player is on the boards; PlayerScore is null when the player has no score there.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            PlayGamesScore score;
            _scores.TryGetValue(leaderboardId, out score);
            // start, collection and timeSpan are ignored and at most the local player's best score
            // comes back, where the plug-in pages through all players' scores.
            var data = new LeaderboardScoreData
            {
                Id = leaderboardId,
                Valid = _localUser.authenticated,
                PlayerScore = _localUser.authenticated ? score : null,
                Scores = _localUser.authenticated && score != null && rowCount > 0 ? new IScore[] { score } : new IScore[0]
            };
            SdkCallbacks.After(1, () => callback(data));
        }

        public void ShowLeaderboardUI()
        {
            PlayGamesScore score;
            _scores.TryGetValue(_defaultLeaderboard ?? "", out score);
            Debug.Log("[PlayGames] Leaderboard " + _defaultLeaderboard + ": " + (score == null ? "no scores" : "1. " + _localUser.userName + " " + score.value));
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[PlayGames] Achievements: " + string.Join(", ", _achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%")));
        }

        private static void Answer(Action<bool> callback, bool ok)
        {
            if (callback != null)
                SdkCallbacks.After(1, () => callback(ok));
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName { get { return "Local Player"; } }
        public string id { get { return "g01000000001"; } }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds here, with a fixed name and id; with the plug-in it can fail
            // and report false.
            SdkCallbacks.After(1, () =>
            {
                authenticated = true;
                Debug.Log("[PlayGames] Signed in as " + userName);
                if (callback != null)
                    callback(true);
            });
        }
    }

    public class PlayGamesScore : IScore
    {
        public string leaderboardID { get; internal set; }
        public long value { get; internal set; }
        public string userID { get; internal set; }
        public DateTime date { get; internal set; }
    }

    public class PlayGamesAchievement : IAchievement, IAchievementDescription
    {
        public string id { get; internal set; }
        public double percentCompleted { get; internal set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class LeaderboardScoreData
    {
        public string Id { get; internal set; }
        public bool Valid { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    // Imported by the game's Play Games providers; nothing from it is used.
    public enum SavedGameRequestStatus
    {
        Success = 1
    }
}
