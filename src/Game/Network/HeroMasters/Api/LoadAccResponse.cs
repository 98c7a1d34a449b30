/*
 * The reply to loading an account through a social network: the game's account and, when the
 * account has an e-mail account bound, that account's Teldetor details.
 */
using System;
using Game.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    [Serializable]
    public class LoadAccResponse : HttpJsonResponse
    {
        [Serializable]
        public class LoadAccResponseValue : HttpJsonResponseValue
        {
            [Serializable]
            public class AccTeldetorInfo
            {
                [JsonProperty("token")]
                public string Token { get; private set; }

                [JsonProperty("teldetorId")]
                public string TeldetorId { get; private set; }

                [JsonProperty("email")]
                public string Email { get; private set; }

                [JsonProperty("chatPassword")]
                public string ChatPassword { get; private set; }
            }

            [JsonProperty("hmInfo")]
            public HeroMastersInfo HMInfo { get; private set; }

            [JsonProperty("teldetorInfo")]
            public AccTeldetorInfo TeldetorInfo { get; private set; }
        }

        public LoadAccResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
