// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): calls go to Social.Active, by default an in-memory local platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement { }
    public interface IAchievementDescription { }

    public interface IScore
    {
        long value { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
    }

    // Unity's default platform where no other is activated: a local user that signs in at once, scores kept in memory.
    public class Local : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
        }

        readonly LocalUser _user = new LocalUser();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public ILocalUser localUser { get { return _user; } }

        /// <summary>
        /// Reports succeed here without a signed-in user; Unity's local platform first checks that
        /// the local user is authenticated.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board ?? ""] = score;
            if (callback != null) callback(true);
        }

        public void ShowLeaderboardUI() { }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
