// Stand-in for the EasyMobile plugin (game services): signs a local user in; achievements and best scores are kept in memory.
// Test-facing: GameServices.SignInAvailableForTest (default true; false makes Init fail, firing UserLoginFailed),
// GameServices.GetAchievementProgressForTest(id) (0..100, 100 once unlocked), GameServices.LocalUserId.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using EasyMobile.Internal;

namespace EasyMobile
{
    public static partial class GameServices
    {
        /// <summary>
        /// A fixed id for every sign-in; on a device the signed-in user's id comes from the
        /// platform's Social.localUser.
        /// </summary>
        public const string LocalUserId = "LocalPlayer";

        public static bool SignInAvailableForTest = true;

        public static event Action UserLoginSucceeded;
        public static event Action UserLoginFailed;

        private static bool isAuthenticated;
        private static readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        internal static void ResetState()
        {
            isAuthenticated = false;
            SignInAvailableForTest = true;
            UserLoginSucceeded = null;
            UserLoginFailed = null;
            achievementProgress.Clear();
            bestScores.Clear();
        }

        /// <summary>True while the local user is signed in.</summary>
        public static bool IsInitialized()
        {
            return isAuthenticated;
        }

        /// <summary>Signs in; UserLoginSucceeded or UserLoginFailed fires on a later frame.</summary>
        public static void Init()
        {
            RuntimeHelper.RunOnNextFrame(() =>
            {
                if (SignInAvailableForTest)
                {
                    isAuthenticated = true;
                    Debug.Log("EasyMobile: game services signed in as " + LocalUserId);
                    if (UserLoginSucceeded != null)
                    {
                        UserLoginSucceeded();
                    }
                }
                else
                {
                    isAuthenticated = false;
                    Debug.Log("EasyMobile: game services sign-in failed");
                    if (UserLoginFailed != null)
                    {
                        UserLoginFailed();
                    }
                }
            });
        }

        public static void SignOut()
        {
            isAuthenticated = false;
            Debug.Log("EasyMobile: game services signed out");
        }

        #region Achievements

        public static void UnlockAchievement(string achievementId)
        {
            ReportAchievementProgress(achievementId, 100.0);
        }

        public static void ReportAchievementProgress(string achievementId, double progress)
        {
            if (!CheckSignedIn("report achievement " + achievementId))
            {
                return;
            }
            double current;
            achievementProgress.TryGetValue(achievementId, out current);
            achievementProgress[achievementId] = Math.Min(100.0, Math.Max(current, progress));
            Debug.Log("EasyMobile: achievement " + achievementId + " at " + achievementProgress[achievementId] + "%");
        }

        public static double GetAchievementProgressForTest(string achievementId)
        {
            double progress;
            achievementProgress.TryGetValue(achievementId, out progress);
            return progress;
        }

        /// <summary>
        /// Only logs how many achievements have recorded progress; unlike EasyMobile, which opens
        /// the platform's native achievements screen, no UI is shown here.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Debug.Log("EasyMobile: achievements UI (" + achievementProgress.Count + " achievements reported)");
        }

        #endregion

        #region Leaderboards

        /// <summary>Keeps the user's best (highest) score per leaderboard.</summary>
        public static void ReportScore(long score, string leaderboardName)
        {
            if (!CheckSignedIn("report score to " + leaderboardName))
            {
                return;
            }
            long best;
            if (!bestScores.TryGetValue(leaderboardName, out best) || score > best)
            {
                bestScores[leaderboardName] = score;
            }
            Debug.Log("EasyMobile: score " + score + " reported to " + leaderboardName);
        }

        public static void LoadLocalUserScore(string leaderboardName, Action<string, IScore> callback)
        {
            IScore[] scores = GetScores(leaderboardName, 1, int.MaxValue);
            IScore userScore = scores != null && scores.Length > 0 ? scores[0] : null;
            RuntimeHelper.RunOnNextFrame(() => callback(leaderboardName, userScore));
        }

        public static void LoadScores(string leaderboardName, Action<string, IScore[]> callback)
        {
            LoadScores(leaderboardName, 1, 25, TimeScope.AllTime, UserScope.Global, callback);
        }

        /// <summary>Ranks start at 1; only the local user's score is on the stand-in's boards.</summary>
        public static void LoadScores(string leaderboardName, int fromRank, int scoreCount, TimeScope timeScope, UserScope userScope, Action<string, IScore[]> callback)
        {
            IScore[] scores = GetScores(leaderboardName, fromRank, scoreCount);
            RuntimeHelper.RunOnNextFrame(() => callback(leaderboardName, scores));
        }

        /// <summary>
        /// The board holds at most one entry, the local user's best at rank 1, so fromRank 1
        /// returns that score and any higher rank returns an empty array.
        /// </summary>
        private static IScore[] GetScores(string leaderboardName, int fromRank, int scoreCount)
        {
            if (!CheckSignedIn("load scores of " + leaderboardName))
            {
                return null;
            }
            List<IScore> board = new List<IScore>();
            long best;
            if (bestScores.TryGetValue(leaderboardName, out best))
            {
                board.Add(new Score(leaderboardName, LocalUserId, best, 1));
            }
            int first = Math.Max(fromRank, 1) - 1;
            int count = Math.Max(0, Math.Min(scoreCount, board.Count - first));
            return first < board.Count ? board.GetRange(first, count).ToArray() : new IScore[0];
        }

        private class Score : IScore
        {
            public Score(string leaderboardID, string userID, long value, int rank)
            {
                this.leaderboardID = leaderboardID;
                this.userID = userID;
                this.value = value;
                this.rank = rank;
            }

            public string leaderboardID { get; private set; }
            public string userID { get; private set; }
            public long value { get; private set; }
            public int rank { get; private set; }
        }

        #endregion

        private static bool CheckSignedIn(string action)
        {
            if (!isAuthenticated)
            {
                Debug.LogWarning("EasyMobile: cannot " + action + ": user is not signed in");
            }
            return isAuthenticated;
        }
    }
}
