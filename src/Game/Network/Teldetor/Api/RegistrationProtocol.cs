/*
 * Builds the registration command and describes the fields expected back in its value: id, token,
 * chatPassword and email.
 */
using Game.Network.Http;
using Game.Utils.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;

namespace Game.Network.Teldetor.Api
{
    public class RegistrationRequest : ApiRequest
    {
        /// <summary>
        /// Uses the parameterless base constructor, which has already created the "data" object, so
        /// the email and game name can be written straight into it.
        /// </summary>
        public RegistrationRequest(string email)
        {
            m_Data["command"] = "registration";
            m_Data["data"]["email"] = email;
            m_Data["data"]["game"] = "Hero Masters";
        }
    }

    [Serializable]
    public class RegistrationResponse : HttpJsonResponse
    {
        [Serializable]
        public class RegistrationValue : HttpJsonResponseValue
        {
            [JsonProperty("id")]
            public string Id { get; private set; }
            /// <summary>
            /// The server's "token" field is stored as Key, and that Key is what the registration
            /// result passes on.
            /// </summary>
            [JsonProperty("token")]
            public string Key { get; private set; }
            /// <summary>
            /// The chatPassword field may be missing from the reply; the property then stays null.
            /// </summary>
            [JsonProperty("chatPassword"), DefaultValue(null)]
            public string ChatPassword { get; private set; }
            [JsonProperty("email")]
            public string Email { get; private set; }
        }

        private RegistrationValue m_RegistrationValue;

        public RegistrationResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
