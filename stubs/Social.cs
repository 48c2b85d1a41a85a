// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) as backed by a game
// service: no network; a local player ("You", id "local") signs in, reported scores are kept in memory
// (best per board per user) and loaded back ranked; the native leaderboard/achievement screens are logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
        string formattedValue { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return "You"; } }
            public string id { get { return "local"; } }
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                // Sign-in always succeeds, and the callback runs before Authenticate returns.
                // Through a real game service, sign-in can fail and report false.
                authenticated = true;
                Debug.Log("Social: signed in as " + userName);
                if (callback != null) callback(true);
            }
        }

        sealed class Score : IScore
        {
            public string userID { get; set; }
            public long value { get; set; }
            public int rank { get; set; }
            public string formattedValue { get { return value.ToString(); } }
        }

        static readonly LocalUser user = new LocalUser();
        // board -> user id -> best score
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                Debug.LogWarning("Social: ReportScore needs a signed-in user");
                if (callback != null) callback(false);
                return;
            }
            Dictionary<string, long> b;
            if (!boards.TryGetValue(board, out b)) boards[board] = b = new Dictionary<string, long>();
            long old;
            if (!b.TryGetValue(user.id, out old) || score > old) b[user.id] = score;
            Debug.Log("Social: score " + score + " reported to " + board);
            if (callback != null) callback(true);
        }

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            Dictionary<string, long> b;
            IScore[] scores = !boards.TryGetValue(board, out b) ? new IScore[0] : b
                .OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key, StringComparer.Ordinal)
                .Select((kv, i) => (IScore)new Score { userID = kv.Key, value = kv.Value, rank = i + 1 }).ToArray();
            if (callback != null) callback(scores);
        }

        public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard screen opened"); }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements screen opened"); }
    }
}
