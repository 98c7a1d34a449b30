/*
 * Result body of an HttpRequest, backed either by the download handler or, for timeouts and
 * connection errors, by a synthesized {"status":"error","error":...,"reqId":...} object. AsJson
 * parses the text once and caches it.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using static Game.Network.Http.HttpJsonResponse;

namespace Game.Network.Http
{
    public class HttpResponse
    {
        private DownloadHandler m_Data;
        private JToken m_Result;

        public HttpResponse(DownloadHandler data)
        {
            m_Data = data;
        }

        public HttpResponse(string error, string reqId)
        {
            m_Data = null;
            m_Result = new JObject();
            m_Result["status"] = ResponseStatus.error.ToString();
            m_Result["error"] = error;
            m_Result["reqId"] = reqId;
        }

        public JToken AsJson()
        {
            if(m_Result != null)
            {
                return m_Result;
            }
            if(m_Data == null)
            {
                return null;
            }

            // Empty text yields null. A parse failure is logged and also yields null; m_Result
            // stays null, so the next call parses again.
            var str = m_Data.text;

            if(String.IsNullOrEmpty(str))
            {
                return null;
            }

            try
            {
                m_Result = JToken.Parse(str);
            }
            catch(Exception e)
            {
                Debug.LogError("AsJson: " + e.Message + "\n" + e.StackTrace);
            }
            return m_Result;
        }

        public string AsText()
        {
            // Raw downloaded text when available, otherwise the synthesized JSON as a string, or
            // null.
            return m_Data != null ? m_Data.text : m_Result?.ToString();
        }

        public byte[] AsBytes()
        {
            // Same order as AsText, with the synthesized JSON encoded as UTF-8.
            return m_Data != null ? m_Data.data : (m_Result != null ? System.Text.Encoding.UTF8.GetBytes(m_Result.ToString()) : null);
        }
    }
}
