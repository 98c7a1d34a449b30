/*
 * The reply to resolving a social network onto the current account: for an e-mail network, the
 * Teldetor details of that e-mail account.
 */
using System;
using Game.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    [Serializable]
    public class ResolveResponse : HttpJsonResponse
    {
        [Serializable]
        public class ResolveResponseValue : HttpJsonResponseValue
        {
            [Serializable]
            public class AccTeldetorInfo : LoadAccResponse.LoadAccResponseValue.AccTeldetorInfo
            {
            }

            [JsonProperty("teldetorInfo")]
            public AccTeldetorInfo TeldetorInfo { get; private set; }
        }

        public ResolveResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
