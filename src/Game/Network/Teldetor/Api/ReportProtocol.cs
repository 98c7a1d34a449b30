using Game.Network.Http;
using Newtonsoft.Json.Linq;
using System;

namespace Game.Network.Teldetor.Api
{
    public class ReportLeaderboardRequest : ApiRequest
    {
        public ReportLeaderboardRequest(string playerId, string token, string leaderboard, int score) : base(playerId)
        {
            m_Data["command"] = "reportLeaderboard";
            m_Data["data"]["token"] = token;
            m_Data["data"]["leaderboard"] = leaderboard;
            m_Data["data"]["score"] = score;
        }
    }

    public class ReportAchievementRequest : ApiRequest
    {
        public ReportAchievementRequest(string playerId, string token, string achievement, int value) : base(playerId)
        {
            m_Data["command"] = "reportAchievement";
            m_Data["data"]["token"] = token;
            m_Data["data"]["achievement"] = achievement;
            m_Data["data"]["value"] = value;
        }
    }

    [Serializable]
    public class ReportResponse : HttpJsonResponse
    {
        public ReportResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
