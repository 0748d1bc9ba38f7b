// Stand-in for Google Play Games' PlayGamesPlatform: the Social platform that signs in one local player on a later
// frame and keeps scores, achievements and saved games in memory, logging each call as "[playgames] ...".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using StandIns;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly LocalPlayer player = new LocalPlayer();
        private readonly SavedGameClient savedGames;
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                return instance;
            }
        }

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            savedGames = new SavedGameClient(player, configuration.savedGames);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null)
            {
                Log("already initialized, InitializeInstance ignored");
                return;
            }
            Log("InitializeInstance saved games " + (configuration.savedGames ? "on" : "off"));
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Log("Activate");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return player; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGames; }
        }

        public bool IsAuthenticated()
        {
            return player.authenticated;
        }

        public string GetUserDisplayName()
        {
            return player.authenticated ? player.userName : string.Empty;
        }

        public void SignOut()
        {
            Log("SignOut");
            player.authenticated = false;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("ReportScore " + board + " " + score);
            Answer(callback, () =>
            {
                long best;
                // Keeps the higher score on every board, whereas Play Games boards can also be set
                // so that lower scores rank first.
                if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
                Log("leaderboard " + board + " best " + scores[board]);
            });
        }

        public void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            Log("ReportProgress " + achievementID + " " + percent);
            Answer(callback, () =>
            {
                double old;
                progress.TryGetValue(achievementID, out old);
                progress[achievementID] = Math.Max(old, percent);
                Log("achievement " + achievementID + (progress[achievementID] >= 100.0 ? " unlocked" : " at " + progress[achievementID] + "%"));
            });
        }

        public void IncrementAchievement(string achievementID, int stepsToIncrement, Action<bool> callback)
        {
            Log("IncrementAchievement " + achievementID + " " + stepsToIncrement);
            Answer(callback, () =>
            {
                int old;
                steps.TryGetValue(achievementID, out old);
                // Steps only add up here and never unlock the achievement, while Play Games
                // unlocks an incremental achievement once it reaches its total number of steps.
                steps[achievementID] = old + stepsToIncrement;
                Log("achievement " + achievementID + " at " + steps[achievementID] + " steps");
            });
        }

        /// <summary>
        /// Only logs what is stored, where the SDK opens its own achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            string shown = string.Empty;
            foreach (KeyValuePair<string, double> pair in progress) shown += " " + pair.Key + "=" + pair.Value + "%";
            foreach (KeyValuePair<string, int> pair in steps) shown += " " + pair.Key + "=" + pair.Value + " steps";
            Show("achievements" + shown);
        }

        public void ShowLeaderboardUI()
        {
            string shown = string.Empty;
            foreach (KeyValuePair<string, long> pair in scores) shown += " " + pair.Key + "=" + pair.Value;
            Show("leaderboards" + shown);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            Show("leaderboard " + leaderboardId + (scores.TryGetValue(leaderboardId, out best) ? " best " + best : " no score"));
        }

        private void Show(string screen)
        {
            Log(player.authenticated ? "shows " + screen : "not signed in, no " + screen);
        }

        private void Answer(Action<bool> callback, Action work)
        {
            bool signedIn = player.authenticated;
            if (!signedIn) Log("not signed in");
            StandInRunner.After(0f, () =>
            {
                if (signedIn) work();
                if (callback != null) callback(signedIn);
            });
        }

        internal static void Log(string line)
        {
            Debug.Log("[playgames] " + line);
        }

        private sealed class LocalPlayer : ILocalUser
        {
            public bool authenticated { get; set; }

            public string userName
            {
                get { return "Local Player"; }
            }

            public string id
            {
                get { return "g00000000000000000001"; }
            }

            /// <summary>
            /// Always signs in on the next frame and reports true, whereas the real sign-in goes
            /// through Google and can fail or be cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                Log("Authenticate");
                StandInRunner.After(0f, () =>
                {
                    authenticated = true;
                    Log("signed in " + userName + " (" + id + ")");
                    if (callback != null) callback(true);
                });
            }
        }
    }
}
