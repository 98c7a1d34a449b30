/*
 * A command to the account service: a POST of {command, data, reqId}, signed with the account key
 * once the caller sets it.
 */
using Game.Network.Http;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    public class HMRequest : HttpRequest
    {
        private const string URL = "https://accounts.example";

        public HMRequest(string command, JObject data) : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            m_Data["command"] = command;
            m_Data["data"] = data;
        }
    }
}
