// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine social API): Social.ReportScore goes to the active platform, which PlayGamesPlatform.Activate sets.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportScore(long score, string board, Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }
        string userID { get; }
        long value { get; }
        DateTime date { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Active == null)
            {
                Debug.LogWarning("Social.ReportScore: no social platform is active");
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }
            Active.ReportScore(score, board, callback);
        }
    }
}
