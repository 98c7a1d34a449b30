/*
 * Builds the getChatPassword command for a player id. The response's nested value type maps the
 * server's "key" field to Password, which TeldetorServicesManager reads through GetValue.
 */
using Game.Network.Http;
using Game.Utils.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Game.Network.Teldetor.Api
{
    public class GetChatPasswordRequest : ApiRequest
    {
        public GetChatPasswordRequest(string playerId) : base(playerId)
        {
            m_Data["command"] = "getChatPassword";
        }
    }

    [Serializable]
    public class GetChatPasswordResponse : HttpJsonResponse
    {
        [Serializable]
        public class GetChatPasswordValue : HttpJsonResponseValue
        {
            [JsonProperty("key")]
            public string Password { get; private set; }
        }

        private GetChatPasswordValue m_RegistrationValue;

        public GetChatPasswordResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
