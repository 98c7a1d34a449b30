/*
 * Base POST request for the API endpoint. It builds a JSON body with a "data" object, which holds
 * the player id under "id" when one is given. Subclasses add "command" and more data fields.
 */
using Game.Network.Http;
using Newtonsoft.Json.Linq;

namespace Game.Network.Teldetor.Api
{
    public class ApiRequest : HttpRequest
    {
        private const string URL = "https://api.messaging.example";    

        public ApiRequest(string playerId) : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            var data = new JObject();
            data["id"] = playerId;
            m_Data["data"] = data;
        }

        public ApiRequest() : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            var data = new JObject();
            m_Data["data"] = data;
        }
    }
}
