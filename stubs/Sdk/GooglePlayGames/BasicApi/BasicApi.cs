// Stand-in for GooglePlayGames.BasicApi (Google Play Games plugin): response status, leaderboard query enums and the loaded score page.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(ResponseStatus status, IScore[] scores)
        {
            Status = status;
            Scores = scores;
        }

        public ResponseStatus Status { get; private set; }
        public IScore[] Scores { get; private set; }
    }
}
