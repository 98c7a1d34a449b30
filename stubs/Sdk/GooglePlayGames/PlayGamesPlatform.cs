// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plugin): the local player (the host's user) signs in and gets a fresh server auth code each time; scores are kept in memory per leaderboard id and loaded back. Callbacks come on a later frame, on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames.BasicApi;
using StandIns.Sdk;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform m_Instance;

        // leaderboard id -> user id -> best score
        private static readonly Dictionary<string, Dictionary<string, PlayGamesScore>> m_Scores = new Dictionary<string, Dictionary<string, PlayGamesScore>>();

        private readonly PlayGamesClientConfiguration m_Configuration;
        private readonly string m_PlayerId;
        private readonly string m_PlayerName;
        private bool m_Authenticated;
        private string m_ServerAuthCode;
        private string m_IdToken;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            m_Configuration = configuration;
            m_PlayerName = Environment.UserName;
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(m_PlayerName));
                m_PlayerId = "g" + new string(hash.Take(20).Select(b => (char)('0' + b % 10)).ToArray());
            }
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    Log("Instance was not initialized, using the default configuration");
                    InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return m_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (m_Instance != null)
            {
                Log("InitializeInstance called more than once; the first configuration stays");
                return;
            }
            m_Instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes Google Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated as Social.Active");
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return m_Authenticated;
        }

        /// <summary>The local player signs in; the callback hears success on a later frame.</summary>
        public void Authenticate(Action<bool> callback)
        {
            if (!m_Authenticated)
            {
                m_Authenticated = true;
                m_ServerAuthCode = m_Configuration.IsRequestingAuthCode ? NewCode() : null;
                m_IdToken = m_Configuration.IsRequestingIdToken ? NewCode() : null;
                Log("signed in " + m_PlayerId + " (" + m_PlayerName + ")");
            }
            SdkCallbacks.OnLaterFrame(() => callback(true));
        }

        /// <summary>The auth code of this sign-in; null when signed out or when the configuration did not ask for one.</summary>
        public string GetServerAuthCode()
        {
            return m_Authenticated ? m_ServerAuthCode : null;
        }

        public void GetAnotherServerAuthCode(bool reAuthenticate, Action<string> callback)
        {
            if (m_Authenticated)
            {
                m_ServerAuthCode = NewCode();
            }
            string code = m_Authenticated ? m_ServerAuthCode : null;
            SdkCallbacks.OnLaterFrame(() => callback(code));
        }

        public string GetIdToken()
        {
            return m_Authenticated ? m_IdToken : null;
        }

        public string GetUserId()
        {
            return m_Authenticated ? m_PlayerId : "0";
        }

        public string GetUserDisplayName()
        {
            return m_Authenticated ? m_PlayerName : string.Empty;
        }

        public void SignOut()
        {
            Log("signed out " + m_PlayerId);
            m_Authenticated = false;
            m_ServerAuthCode = null;
            m_IdToken = null;
        }

        /// <summary>Keeps the player's best score on the leaderboard.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool reported = m_Authenticated && !string.IsNullOrEmpty(board);
            if (reported)
            {
                lock (m_Scores)
                {
                    Dictionary<string, PlayGamesScore> scores;
                    if (!m_Scores.TryGetValue(board, out scores))
                    {
                        scores = new Dictionary<string, PlayGamesScore>();
                        m_Scores[board] = scores;
                    }
                    PlayGamesScore best;
                    if (!scores.TryGetValue(m_PlayerId, out best) || best.value < score)
                    {
                        scores[m_PlayerId] = new PlayGamesScore(board, m_PlayerId, score, DateTime.UtcNow);
                    }
                }
            }
            Log("ReportScore " + score + " to " + board + ": " + reported);
            if (callback != null)
            {
                SdkCallbacks.OnLaterFrame(() => callback(reported));
            }
        }

        /// <summary>
        /// A page of the kept scores, best first: the top rows, or the rows around the player. The time span
        /// keeps the scores set within the last day or week.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            LeaderboardScoreData data;
            if (!m_Authenticated)
            {
                data = new LeaderboardScoreData(ResponseStatus.NotAuthorized, new IScore[0]);
            }
            else
            {
                DateTime since = timeSpan == LeaderboardTimeSpan.Daily ? DateTime.UtcNow.AddDays(-1)
                    : timeSpan == LeaderboardTimeSpan.Weekly ? DateTime.UtcNow.AddDays(-7) : DateTime.MinValue;
                List<PlayGamesScore> ranked;
                lock (m_Scores)
                {
                    Dictionary<string, PlayGamesScore> scores;
                    ranked = m_Scores.TryGetValue(leaderboardId, out scores)
                        ? scores.Values.Where(s => s.date >= since).OrderByDescending(s => s.value).ToList()
                        : new List<PlayGamesScore>();
                }
                PlayGamesScore mine = ranked.FirstOrDefault(s => s.userID == m_PlayerId);
                int first = 0;
                if (start == LeaderboardStart.PlayerCentered && mine != null)
                {
                    first = Math.Max(0, ranked.IndexOf(mine) - (rowCount - 1) / 2);
                }
                IScore[] page = ranked.Skip(first).Take(Math.Max(0, rowCount)).Cast<IScore>().ToArray();
                data = new LeaderboardScoreData(ResponseStatus.Success, page);
            }
            Log("LoadScores " + leaderboardId + ": " + data.Status + ", " + data.Scores.Length + " rows");
            SdkCallbacks.OnLaterFrame(() => callback(data));
        }

        public void ShowLeaderboardUI()
        {
            lock (m_Scores)
            {
                Log("ShowLeaderboardUI: all leaderboards (" + string.Join(", ", m_Scores.Keys) + ")");
            }
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            lock (m_Scores)
            {
                Dictionary<string, PlayGamesScore> scores;
                string rows = m_Scores.TryGetValue(leaderboardId, out scores)
                    ? string.Join(", ", scores.Values.OrderByDescending(s => s.value).Select(s => s.userID + "=" + s.value))
                    : "no scores";
                Log("ShowLeaderboardUI " + leaderboardId + ": " + rows);
            }
        }

        private static string NewCode()
        {
            byte[] bytes = new byte[24];
            RandomNumberGenerator.Fill(bytes);
            return "4/" + Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        private static void Log(string message)
        {
            Debug.Log("PlayGamesPlatform: " + message);
        }
    }

    public class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string leaderboardId, string userId, long value, DateTime date)
        {
            leaderboardID = leaderboardId;
            userID = userId;
            this.value = value;
            this.date = date;
        }

        public string leaderboardID { get; private set; }
        public string userID { get; private set; }
        public long value { get; private set; }
        public DateTime date { get; private set; }
    }
}
