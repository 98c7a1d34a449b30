/*
 * Request for receipt validation: a POST of {"command":"validate","data":{...}} carrying item id,
 * receipt, store and guid, plus device and player ids when they are non-empty. HttpRequest.Init
 * adds reqId when the request is sent.
 */
using Game.Network.Http;
using Game.Network.DorsaLor;
using Game.Utils;
using Matrix;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.InApp
{
    public class ValidationRequest : HttpRequest
    {
        const string URL = "https://inapps-validation.example";

        public ValidationRequest(Store store, string receipt, string itemId, string guid, string deviceId, string playerId) : base(URL, RequestType.Post)
        {
            m_Data = new JObject();
            var data = new JObject();
            data["itemId"] = itemId;
            data["receipt"] = receipt;
            data["store"] = store.ToStringCached();
            data["itemId"] = itemId;
            data["guid"] = guid;

            m_Data["command"] = "validate";
            // Null or empty ids are left out of the payload rather than sent as empty strings.
            if (!string.IsNullOrEmpty(deviceId))
            {
                data["deviceId"] = deviceId;
            }

            if (!string.IsNullOrEmpty(playerId))
            {
                data["playerId"] = playerId;
            }

            m_Data["data"] = data;
        }
    }
}
