/*
 * The reply to redeeming a code: the code and the products it gives.
 */
using System;
using System.Collections.Generic;
using Game.Network.Http;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    [Serializable]
    public class RedeemCodeResponse : HttpJsonResponse
    {
        [Serializable]
        public class RedeemCodeValue : HttpJsonResponseValue
        {
            [JsonProperty("code")]
            public string Code { get; private set; }

            [JsonProperty("products"), JsonConverter(typeof(CodeProductsConverter))]
            public List<ShopParameters.Product> Products { get; private set; }
        }

        public RedeemCodeResponse(ResponseStatus status, string reqId, string error, JToken value) : base(status, reqId, error, value)
        {
        }
    }
}
