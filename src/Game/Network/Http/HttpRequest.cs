/*
 * Coroutine wrapper around UnityWebRequest for JSON calls. A caller optionally calls SetHmac, then
 * runs one of the Send methods inside a Unity coroutine. Init builds the request, stamping reqId
 * into any body and adding headers. The loop then polls every 0.2 seconds until the request
 * finishes or the timeout runs out. The outcome is kept in IsOk, Error and Response, and the
 * optional callback receives this request when done.
 */
using System;
using System.Collections;
using System.Text;
using Game.Network.DorsaLor;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using static Game.Network.Http.HttpJsonResponse;

namespace Game.Network.Http
{
    public class HttpRequest
    {
        public enum RequestType
        {
            Post = 0,
            Get = 1
        }

        public enum Status
        {
            None = 0, Ok, Error
        }

        private const string SUM_CHECK = "YOUR_SUM_CHECK";

        /// <summary>
        /// Overwritten by each send call, including with null.
        /// </summary>
        public UnityAction<HttpRequest> m_CallBack;

        private const float WAITING_TIME = 0.2f;

        private const float DEF_TIMEOUT = 30;

        private string m_Token;

        /// <summary>
        /// One cached WaitForSeconds shared by all requests, since it only carries the polling
        /// interval.
        /// </summary>
        private static readonly WaitForSeconds WAITING_COR = new WaitForSeconds(WAITING_TIME);

        protected JToken m_Data;
        protected string m_RequestId;

        private UnityWebRequest m_Www;
        private Status m_Status;
        private string m_Error = string.Empty;
        private string ERROR_TIMEOUT = "timeout";

        public HttpRequest(string url, RequestType type, JToken data)
        {
            Url = url;
            HttpRequestType = type;
            m_Data = data;
        }

        public HttpRequest(string url, RequestType type)
        {
            Url = url;
            HttpRequestType = type;
        }

        public string Url { get; private set; }

        public string RequestId => m_RequestId;

        public RequestType HttpRequestType { get; private set; }

        public HttpResponse Response { get; private set; }

        public HttpRequest SetHmac(string token)
        {
            m_Token = token;
            return this;
        }

        private bool NeedHmac()
        {
            return !String.IsNullOrEmpty(m_Token);
        }

        public IEnumerator SendAndWait()
        {
            // The overloads without a callback leave the result to be read from IsOk and Response
            // after the coroutine ends.
            return SendAndWait(DEF_TIMEOUT, null);
        }

        public IEnumerator Send(float timeOut)
        {
            return SendAndWait(timeOut, null);
        }

        public IEnumerator Send(UnityAction<HttpRequest> cb)
        {
            return SendAndWait(DEF_TIMEOUT, cb);
        }

        private void Init()
        {
            // The id is generated once and kept, so sending the same object again reuses it.
            if (String.IsNullOrEmpty(m_RequestId))
            {
                m_RequestId = Guid.NewGuid().ToString();
            }

            if (m_Data != null)
            {
                // Set before serializing, so the id is part of both the body and the signed
                // string.
                m_Data["reqId"] = m_RequestId;
            }
            switch (HttpRequestType)
            {
                case RequestType.Post:
                    // Without m_Data, the body and handlers stay as the Post helper built them.
                    m_Www = UnityWebRequest.Post(Url, "POST");
                    if (m_Data != null)
                    {
                        var json = m_Data.ToString();
                        var bodyRaw = new System.Text.UTF8Encoding().GetBytes(json);
                        if (NeedHmac())
                        {
                            // The header value comes from WithHmac over the same json string that
                            // becomes the body.
                            m_Www.SetRequestHeader("x-please-daddy", json.WithHmac(m_Token));
                        }

                        m_Www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                        m_Www.downloadHandler = new DownloadHandlerBuffer();
                        m_Www.SetRequestHeader("Content-Type", "application/json");
                        m_Www.SetRequestHeader("x-sumcheck", SUM_CHECK);
                    }

                    break;
                case RequestType.Get:
                    m_Www = UnityWebRequest.Get(Url);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            m_Www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
            m_Www.SetRequestHeader("Pragma", "no-cache");
        }

        public IEnumerator SendAndWait(float timeOut, UnityAction<HttpRequest> cb)
        {
            m_CallBack = cb;
            Init();
            var req = m_Www.SendWebRequest();

            // Polling count: e.g. the 30-second default gives 150 ticks. Because ticks drops
            // before each wait, the timeout fires after 149 waits, about 29.8 seconds. A timeout
            // under 0.2 seconds gives 0 ticks and fails on the first unfinished check.
            int ticks = (int)(timeOut / WAITING_TIME);
            while (!m_Www.isDone)
            {
                ticks--;
                if (ticks <= 0)
                {
                    // On timeout the request is disposed, Response holds a synthesized error JSON
                    // with "timeout", and the callback still runs.
                    m_Www.Dispose();
                    Failed(ERROR_TIMEOUT);
                    if (m_CallBack != null)
                        m_CallBack(this);
                    yield break;
                }

                yield return WAITING_COR;
            }

            // Only transport failures count as errors. An HTTP error status still takes the Ok
            // path, and ResponseCode exposes the code.
            if (m_Www.isNetworkError)
            {
                Debug.LogError("m_Www.error: " + m_Www.error);
                Failed(Errors.CONNECTION_ERROR);
            }
            else
            {
                Ok(m_Www.downloadHandler);
            }

            if (m_CallBack != null)
                m_CallBack(this);
        }

        /// <summary>
        /// Exceptions from disposal are ignored.
        /// </summary>
        public void Dispose()
        {
            if (m_Www != null)
            {
                try
                {
                    m_Www.Dispose();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Stays 0 until a send has built the request.
        /// </summary>
        public float Progress => m_Www == null ? 0f : m_Www.downloadProgress;

        private void Failed(String msg)
        {
            m_Status = Status.Error;
            m_Error = msg;
            Response = new HttpResponse(msg, m_RequestId);
        }

        private void Ok(DownloadHandler data)
        {
            m_Status = Status.Ok;
            Response = new HttpResponse(data);
        }

        public bool IsOk => m_Status == Status.Ok;

        public string Error => m_Error;

        public long ResponseCode
        {
            get
            {
                // Returns -1 when no request exists, on a network error, or when reading the code
                // throws.
                if(m_Www != null)
                {
                    try
                    {
                        if(!m_Www.isNetworkError)
                        {
                            return m_Www.responseCode;
                        }
                    }
                    catch(Exception)
                    {
                        return -1;
                    }
                }
                return -1;
            }
        }
    }
}
