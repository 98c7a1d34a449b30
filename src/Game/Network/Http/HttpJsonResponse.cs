/*
 * Base shape of JSON replies with status, reqId, error and value fields, deserialized through
 * Json.NET. Parse builds a typed response from a token. GetValue converts the value field into a
 * payload type on first use and keeps the result.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Game.Network.Http
{
    [Serializable]
    public class HttpJsonResponse
    {
        public enum ResponseStatus
        {
            ok,
            error
        }

        [JsonIgnore]
        private HttpJsonResponseValue m_ResponseValue;

        /// <summary>
        /// Parameterless constructor that Json.NET uses, after which the attributed properties are
        /// filled from the token.
        /// </summary>
        [JsonConstructor]
        public HttpJsonResponse()
        {
        }

        protected HttpJsonResponse(ResponseStatus status, string reqId, string error, JToken value)
        {
            Status = status;
            RequestId = reqId;
            Error = error;
            Value = value;
        }

        public HttpJsonResponse(ResponseStatus status, string error)
        {
            Status = status;
            Error = error;
        }

        /// <summary>
        /// Read and written as the enum name, "ok" or "error", by StringEnumConverter.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(ResponseStatus.error)]
        public ResponseStatus Status { get; protected set; }

        [JsonProperty("reqId")]
        public string RequestId { get; protected set; }

        [JsonProperty("error")]
        public string Error { get; protected set; }

        [JsonProperty("value")]
        public JToken Value { get; protected set; }

        public class Errors
        {
            public const string WRONG_CREDENTIALS = "wrong_credentials";
            public const string INVALID_EMAIL = "invalid_email";
            public const string PARSE_ERROR = "parsing_error";
            public const string CONNECTION_ERROR = "connection_error";
            public const string SERVER_ERROR = "server_error";
            public const string ALREADY_BOUND = "already_bound";
            public const string ALREADY_REDEEMED = "already_redeemed";
            public const string CODE_EXPIRED = "code_expired";
            public const string INVALID_CODE = "invalid_code";
            public const string BOUND_TO_ANOTHER_ACC = "bound_to_another_acc";
            public const string WRONG_ACCOUNT = "wrong_account";
            public const string SERVER_ACC_HIGHER_VERSION = "server_acc_higher_version";
            public const string DUPLICATE_RECORD = "duplicate_record";
        }

        public static T Parse<T>(JToken data)
        {
            // For null input, T is built through Activator with an error status and
            // "parsing_error", so T needs a matching four-argument constructor. Otherwise the
            // token is deserialized as T.
            return data == null ? (T)Activator.CreateInstance(typeof(T), ResponseStatus.error, null, "parsing_error", null) : data.ToObject<T>();
        }

        public T GetValue<T>() where T : HttpJsonResponseValue
        {
            // The first call's T decides the cached object and later calls cast it, so every
            // caller on one response must use the same T.
            if (m_ResponseValue == null)
            {
                m_ResponseValue = Value.ToObject<T>();
            }
            return (T)m_ResponseValue;
        }
    }
}
