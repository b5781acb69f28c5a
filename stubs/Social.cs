// Stand-in for Unity's Social API as Play Games answers it: sign-in succeeds; achievement progress
// and the best score of each leaderboard are kept; an achievement reaching 100 % pops up, and the
// achievements screen shows them, in the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        /// <summary>
        /// Sign-in always succeeds and calls back at once in this stub, whereas Unity's Social API
        /// can report a failed authentication with false.
        /// </summary>
        public void Authenticate(Action<bool> callback) => callback(true);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
        public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            var before = achievements.TryGetValue(achievementID, out var p) ? p : 0;
            achievements[achievementID] = Math.Max(progress, before);
            if (before < 100 && progress >= 100) HostLog.Write("Play Games: achievement unlocked " + achievementID);
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, scores.TryGetValue(board, out var s) ? s : 0);
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI() =>
            HostLog.Write("Play Games achievements: " + (achievements.Count == 0 ? "none yet" : string.Join(", ", achievements.Select(a => $"{a.Key} {a.Value:0}%"))));
    }
}

namespace GooglePlayGames
{
    using UnityEngine;

    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public void ShowLeaderboardUI(string leaderboardId) =>
            HostLog.Write("Play Games leaderboard " + leaderboardId + ": " + (Social.scores.TryGetValue(leaderboardId, out var s) ? s + " posted" : "no score yet"));
    }
}
