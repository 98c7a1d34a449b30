/*
 * Typed reply to a validation request. Parse deserializes the whole response, and GetValue
 * converts its value field into a ValidationValue once and caches it.
 */
using System;
using Game.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.InApp
{
    [Serializable]
    public class ValidationResponse : HttpJsonResponse
    {
        /// <summary>
        /// Same string as HttpJsonResponse.Errors.DUPLICATE_RECORD.
        /// </summary>
        public const string ERR_DUPLICATE = "duplicate_record";
        private ValidationValue m_ValidationValue;
        public ValidationResponse()
        {
        }

        public static ValidationResponse Parse(JToken date)
        {
            return date.ToObject<ValidationResponse>();
        }

        public ValidationValue GetValue()
        {
            if (m_ValidationValue == null)
            {
                // Value must be non-null here. The converted object is reused on later calls.
                m_ValidationValue = Value.ToObject<ValidationValue>();
            }
            return m_ValidationValue;
        }

        [Serializable]
        public class ValidationValue
        {
            public ValidationValue()
            {
            }

            /// <summary>
            /// JsonProperty lets Json.NET fill these private setters during ToObject.
            /// </summary>
            [JsonProperty("guid")]
            public string Guid { get; private set; }

            [JsonProperty("itemId")]
            public string ItemId { get; private set; }
        }
    }
}
