using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
using GooglePlayGames;
using GooglePlayGames.BasicApi;
#endif

namespace Game.Android
{
    public class LeaderboardManager : Game.Social.ILeaderboardManager
    {
        private readonly Dictionary<string, string> m_NameToId = new Dictionary<string, string>()
        {
            { "test1", "LEADERBOARD_ID_TEST1" },
            { "heroes", "LEADERBOARD_ID_HEROES" },
        };

        public void Sumbit(long score, string leaderboardName, UnityAction<bool> result = null)
        {
            if (!Game.GameCenter.GameCenter.Instance.IsLoggedIn())
            {
                UnityEngine.Debug.LogError("Show: not loged in");
                if (result != null)
                {
                    result.Invoke(false);
                }
                return;
            }

            string id = GetIdByName(leaderboardName);
            if (string.IsNullOrEmpty(id))
            {
                UnityEngine.Debug.LogError("Sumbit: no leaderboard " + leaderboardName);
                if (result != null)
                {
                    result.Invoke(false);
                }
                return;
            }

            UnityEngine.Social.ReportScore(score, id, success => {
                UnityEngine.Debug.Log("ReportScore: " + success);
                if (result != null)
                {
                    result.Invoke(success);
                }
            });
        }

        private string GetIdByName(string name)
        {
            string id;
            if (m_NameToId.TryGetValue(name.ToLower(), out id))
            {
                return id;
            }
            return null;
        }

        public void Increment(long delta, string leaderboardName)
        {
            if (!Game.GameCenter.GameCenter.Instance.IsLoggedIn())
            {
                UnityEngine.Debug.LogError("Show: not loged in");
                return;
            }

            string id = GetIdByName(leaderboardName);
            if (string.IsNullOrEmpty(id))
            {
                UnityEngine.Debug.LogError("Increment: no leaderboard " + leaderboardName);
                return;
            }

#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            PlayGamesPlatform.Instance.LoadScores(id, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data => {
                long current = 0L;
                for (int i = 0; i < data.Scores.Length; i++)
                {
                    if (data.Scores[i].userID.Equals(Game.GameCenter.GameCenter.Instance.GetUserId()))
                    {
                        UnityEngine.Debug.LogWarning("Found me: " + data.Scores[i].userID + " => " + data.Scores[i].value);
                        current = data.Scores[i].value;
                    }
                }
                Sumbit(current + delta, leaderboardName, null);
            });
#endif
        }

        public void Show(string leaderboardName)
        {
            if (!Game.GameCenter.GameCenter.Instance.IsLoggedIn())
            {
                UnityEngine.Debug.LogError("Show: not loged in");
                return;
            }

            string id = GetIdByName(leaderboardName);
            if (string.IsNullOrEmpty(id))
            {
                UnityEngine.Debug.LogError("Show: no leaderboard " + leaderboardName);
                return;
            }

#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
#endif
        }

        public void Show()
        {
            if (!Game.GameCenter.GameCenter.Instance.IsLoggedIn())
            {
                UnityEngine.Debug.LogError("Show: not loged in");
                return;
            }

#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
#endif
        }
    }
}
