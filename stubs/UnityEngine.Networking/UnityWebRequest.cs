// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity networking): real HTTP through HttpClient on a worker thread.
// Hosts ending in ".example" go to $GAME_SERVER_URL/HOST/PATH?Q (the local stand-in server); with GAME_SERVER_URL unset,
// or for any other host, the request fails at once as with no network, without a connection attempt.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        // The setting that points the game's hosts at the local stand-in server.
        private const string c_ServerUrlVariable = "GAME_SERVER_URL";

        private const string c_HostSuffix = ".example";
        private const string c_ErrorNoHost = "Cannot resolve destination host";
        private const string c_ErrorConnect = "Cannot connect to destination host";
        private const string c_ErrorTimeout = "Request timeout";
        private const string c_ErrorAborted = "Request aborted";

        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = true
        })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_ResponseHeaders;
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;
        private readonly object m_Lock = new object();

        private volatile bool m_Done;
        private bool m_Sent;
        private bool m_NetworkError;
        private long m_ResponseCode;
        private string m_Error;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url)
            : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        #region Factories

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        // The string is URL-encoded and sent as a form body, as Unity does.
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData)));
                request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            }
            return request;
        }

        #endregion

        public string url { get; set; }

        public string method { get; set; }

        // Seconds; 0 waits without limit.
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public void SetRequestHeader(string name, string value)
        {
            if (m_Sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            }
            m_RequestHeaders[name] = value;
        }

        #region Results (valid once isDone is true)

        public bool isDone
        {
            get { return m_Done; }
        }

        public bool isNetworkError
        {
            get { return m_Done && m_NetworkError; }
        }

        public long responseCode
        {
            get { return m_Done ? m_ResponseCode : 0; }
        }

        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        public float downloadProgress
        {
            get { return m_Done ? 1f : 0f; }
        }

        #endregion

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            }
            m_Sent = true;
            m_Operation = new UnityWebRequestAsyncOperation(this);

            Uri target = MapUrl(url);
            if (target == null)
            {
                Finish(true, 0, c_ErrorNoHost, null, null);
                return m_Operation;
            }

            HttpRequestMessage message = BuildMessage(target);
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            CancellationToken token = m_Cancel.Token;
            Task.Run(() => Run(message, token));
            return m_Operation;
        }

        public void Abort()
        {
            CancelRunning();
        }

        public void Dispose()
        {
            CancelRunning();
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
            if (uploadHandler != null)
            {
                uploadHandler.Dispose();
            }
        }

        private void CancelRunning()
        {
            if (!m_Sent || m_Done)
            {
                return;
            }
            Finish(true, 0, c_ErrorAborted, null, null);
            try
            {
                m_Cancel.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        // http(s)://HOST/PATH?Q with HOST ending in ".example" -> $GAME_SERVER_URL/HOST/PATH?Q; anything else has no route (null).
        private static Uri MapUrl(string url)
        {
            Uri source;
            if (!Uri.TryCreate(url, UriKind.Absolute, out source)
                || (source.Scheme != Uri.UriSchemeHttp && source.Scheme != Uri.UriSchemeHttps)
                || !source.Host.EndsWith(c_HostSuffix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string server = Environment.GetEnvironmentVariable(c_ServerUrlVariable);
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }
            Uri target;
            string mapped = server.TrimEnd('/') + "/" + source.Host + source.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped);
            return Uri.TryCreate(mapped, UriKind.Absolute, out target) ? target : null;
        }

        private HttpRequestMessage BuildMessage(Uri target)
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? kHttpVerbGET : method), target);
            string contentType = null;
            foreach (KeyValuePair<string, string> header in m_RequestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (uploadHandler != null && uploadHandler.data != null)
            {
                // A Content-Type header set on the request wins over the upload handler's.
                ByteArrayContent content = new ByteArrayContent(uploadHandler.data);
                content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType ?? "application/octet-stream");
                message.Content = content;
            }
            return message;
        }

        private async Task Run(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (HttpResponseMessage response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    int code = (int)response.StatusCode;
                    string error = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                    Finish(false, code, error, body, headers);
                }
            }
            catch (OperationCanceledException)
            {
                Finish(true, 0, c_ErrorTimeout, null, null);
            }
            catch (Exception e)
            {
                Debug.Log("UnityWebRequest " + url + ": " + e.Message);
                Finish(true, 0, c_ErrorConnect, null, null);
            }
        }

        // The first outcome wins (an abort beats a late reply); isDone turns true last, after the results are in place.
        private void Finish(bool networkError, long code, string error, byte[] body, Dictionary<string, string> headers)
        {
            lock (m_Lock)
            {
                if (m_Done)
                {
                    return;
                }
                m_NetworkError = networkError;
                m_ResponseCode = code;
                m_Error = error;
                m_ResponseHeaders = headers;
                if (body != null && downloadHandler != null)
                {
                    downloadHandler.ReceiveData(body);
                }
                m_Done = true;
            }
            m_Operation.MarkDone();
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
        }
    }
}
