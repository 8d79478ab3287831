// Stand-in for the game-centre service behind UnityEngine.Social. Its users live in a store file,
// social.txt under Application.persistentDataPath: one user a line, "id,name,score" (tabs also
// separate), the first line the local user. Without the file nobody can sign in. A test, or whoever
// runs the player, writes the file; the stand-in holds no users of its own. Callbacks answer on the
// next timer pass of the frame loop, as the real service answers later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }

    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
        IUserProfile[] friends { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
        void ReportScore(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
        bool loading { get; }
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal class User : IUserProfile
        {
            public string userName { get; set; }
            public string id { get; set; }
            public long Score;
            public bool isFriend { get { return false; } }
            public UserState state { get { return UserState.Online; } }
            public Texture2D image { get { return null; } }
        }

        class LocalUser : User, ILocalUser
        {
            public bool authenticated { get; set; }
            public bool underage { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            public void Authenticate(Action<bool> callback)
            {
                List<User> users = Read();
                authenticated = users.Count > 0;
                if (authenticated)
                {
                    id = users[0].id;
                    userName = users[0].userName;
                }
                Later(() => callback?.Invoke(authenticated));
            }
        }

        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            /// <summary>
            /// The date is when this Score object was created, not when the score was reported as
            /// in Unity.
            /// </summary>
            public DateTime date { get; set; } = DateTime.Now;
            public string formattedValue { get { return value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture); } }
            public string userID { get; set; }
            public int rank { get; set; }
            public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; } = "";
            public UserScope userScope { get; set; }
            public SocialPlatforms.Range range { get; set; } = new SocialPlatforms.Range(1, 10);
            public TimeScope timeScope { get; set; } = TimeScope.AllTime;
            public IScore localUserScore { get; private set; }
            public uint maxRange { get; private set; }
            public IScore[] scores { get; private set; } = new IScore[0];
            public string title { get { return id; } }
            public bool loading { get; private set; }
            /// <summary>
            /// The filter is ignored, so LoadScores ranks every stored user, unlike Unity, which
            /// limits the loaded scores to these IDs.
            /// </summary>
            public void SetUserFilter(string[] userIDs) { }

            /// <summary>Ranks the stored users by score, best first, and keeps the asked range.</summary>
            public void LoadScores(Action<bool> callback)
            {
                if (!sLocalUser.authenticated)
                {
                    Later(() => callback?.Invoke(false));
                    return;
                }
                List<Score> ranked = Read().OrderByDescending(u => u.Score)
                    .Select((u, i) => new Score { userID = u.id, value = u.Score, rank = i + 1, leaderboardID = id }).ToList();
                // userScope, timeScope and the leaderboard id do not change the result, so every
                // board ranks the same stored scores, unlike Unity, which filters by them.
                scores = ranked.Where(s => s.rank >= range.from && s.rank < range.from + range.count).ToArray();
                localUserScore = ranked.FirstOrDefault(s => s.userID == sLocalUser.id);
                maxRange = (uint)ranked.Count;
                Later(() => callback?.Invoke(true));
            }
        }

        static readonly LocalUser sLocalUser = new LocalUser();

        static Social()
        {
            Engine.OnReset += () => sLocalUser.authenticated = false;
        }

        static string StorePath { get { return Path.Combine(Application.persistentDataPath, "social.txt"); } }

        static void Later(Action action) { Engine.Schedule(0f, action, null, true); }

        static List<User> Read()
        {
            if (!File.Exists(StorePath))
            {
                return new List<User>();
            }
            return File.ReadAllLines(StorePath).Where(l => l.Trim() != "").Select(l => l.Split(l.Contains('\t') ? '\t' : ','))
                .Select(p => new User { id = p[0].Trim(), userName = p[1].Trim(), Score = p.Length > 2 ? long.Parse(p[2].Trim()) : 0 }).ToList();
        }

        public static ILocalUser localUser { get { return sLocalUser; } }

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            List<User> users = Read();
            IUserProfile[] found = userIDs.Select(id => users.FirstOrDefault(u => u.id == id)).Where(u => u != null).ToArray();
            Later(() => callback?.Invoke(found));
        }

        /// <summary>Keeps the local user's best score in the store file.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            List<User> users = Read();
            // The board argument is ignored: each user has one score shared by every leaderboard,
            // where Unity keeps a score for each board.
            bool ok = sLocalUser.authenticated && users.Count > 0;
            if (ok && score > users[0].Score)
            {
                users[0].Score = score;
                File.WriteAllLines(StorePath, users.Select(u => u.id + "," + u.userName + "," + u.Score));
            }
            Later(() => callback?.Invoke(ok));
        }

        public static void ShowLeaderboardUI()
        {
            // Writes the ranking to the log instead of opening a leaderboard view as Unity does.
            Debug.Log("Leaderboard: " + string.Join(", ", Read().OrderByDescending(u => u.Score).Select(u => u.userName + " " + u.Score)));
        }
    }
}
