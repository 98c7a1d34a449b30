/*
 * Builds auth command requests against the auth endpoint, either with a player id alone or with an
 * id and key pair. The Object alias used below is Newtonsoft's JObject. The response's nested
 * value type exposes the token, TeldetorId and chat password returned by the server.
 */
using Game.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Object = Newtonsoft.Json.Linq.JObject;

namespace Game.Network.Teldetor.Auth
{
    public class AuthRequest : HttpRequest
    {
        private const string URL = "https://auth.messaging.example";    

        public AuthRequest(string playerId) : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            m_Data["command"] = "auth";
            var data = new Object();
            data["id"] = playerId;
            m_Data["data"] = data;
        }

        /// <summary>
        /// The password is sent under the "key" field of "data", alongside "id".
        /// </summary>
        public AuthRequest(string id, string password) : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            m_Data["command"] = "auth";
            var data = new Object();
            data["id"] = id;
            data["key"] = password;
            m_Data["data"] = data;
        }
    }

    [Serializable]
    public class AuthResponse : HttpJsonResponse
    {
        [Serializable]
        public class AuthValue : HttpJsonResponseValue
        {
            [JsonProperty("token")]
            public string Token { get; private set; }
            /// <summary>
            /// The server's "teldetorId" field is mapped here; OnAuth passes it through as the
            /// result's TeldetorId.
            /// </summary>
            [JsonProperty("teldetorId")]
            public string TeldetorId { get; private set; }
            [JsonProperty("chatPassword")]
            public string ChatPassword { get; private set; }
        }
        
        public AuthResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
