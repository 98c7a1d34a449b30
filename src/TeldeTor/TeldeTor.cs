using System.Collections;
using Game.Network.Http;
using Game.Network.Teldetor.Api;
using Game.Utils;
using Messager;
using UnityEngine;
using UnityEngine.Events;

namespace TeldeTor
{
    public static class TeldeTor
    {
        public static void ReportLeaderboards(string leaderboard, int score)
        {
            string login = PlayerPrefsHelper.GetTeldetorLogin();
            string token = PlayerPrefsHelper.GetTeldetorToken();
            if (!CanReport(login, token))
                return;
            Send(new ReportLeaderboardRequest(login, token, leaderboard, score).SetHmac(token), null);
        }

        public static void ReportAchievements(int dungeonOrder)
        {
            ReportAchievements(ProfileContainer.AchievementType.CompleteStoryDungeon, dungeonOrder, null);
        }

        public static void ReportAchievements(ProfileContainer.AchievementType achievement, int value, UnityAction<bool> callback)
        {
            string login = PlayerPrefsHelper.GetTeldetorLogin();
            string token = PlayerPrefsHelper.GetTeldetorToken();
            if (!CanReport(login, token))
            {
                if (callback != null)
                    callback(false);
                return;
            }
            Send(new ReportAchievementRequest(login, token, achievement.ToString(), value).SetHmac(token), callback);
        }

        private static bool CanReport(string login, string token)
        {
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(token))
            {
                Debug.Log("TeldeTor: no account to report to");
                return false;
            }
            return true;
        }

        private static void Send(HttpRequest request, UnityAction<bool> callback)
        {
            GameManager.GetGameManager().StartCoroutine(SendAsync(request, callback));
        }

        private static IEnumerator SendAsync(HttpRequest request, UnityAction<bool> callback)
        {
            yield return request.SendAndWait();
            ReportResponse response = HttpJsonResponse.Parse<ReportResponse>(request.IsOk ? request.Response.AsJson() : null);
            request.Dispose();
            bool success = response.Status == HttpJsonResponse.ResponseStatus.ok;
            if (!success)
                Debug.LogError("TeldeTor report failed: " + (request.IsOk ? response.Error : request.Error));
            if (callback != null)
                callback(success);
        }
    }
}
