/*
 * The reply of the account service to a command whose value is read field by field.
 */
using System;
using Game.Network.Http;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    [Serializable]
    public class HMResponse : HttpJsonResponse
    {
        public HMResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
