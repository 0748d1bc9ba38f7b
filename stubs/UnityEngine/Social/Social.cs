// Stand-in for Unity's Social API and UnityEngine.SocialPlatforms: calls go to Social.Active, which an SDK stand-in
// (Play Games) sets; with none set, the default platform refuses each call politely and logs it.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also has friends, underage and LoadFriends, and Unity's IUserProfile more
    /// members than these two; the stub keeps only these.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares members that load and create scores, achievements and
    /// leaderboards; this stub keeps only reporting, the two UIs and the local user.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    internal sealed class NoSocialPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public string userName => string.Empty;
        public string id => "0";
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) { Refuse("Authenticate", callback); }
        public void ReportScore(long score, string board, Action<bool> callback) { Refuse("ReportScore " + board + " " + score, callback); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Refuse("ReportProgress " + achievementID + " " + progress, callback); }
        public void ShowAchievementsUI() { Refuse("ShowAchievementsUI", null); }
        public void ShowLeaderboardUI() { Refuse("ShowLeaderboardUI", null); }

        private static void Refuse(string call, Action<bool> callback)
        {
            Debug.Log("[social] no social platform on this device: " + call + " refused");
            if (callback != null) callback(false);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new NoSocialPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
