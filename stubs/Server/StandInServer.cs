// Stand-in for the game's servers: one HTTP server on 127.0.0.1 that routes on the first path segment (the original host).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace StandIn
{
    /// <summary>
    /// Requests arrive as /HOST/PATH (the engine stand-in rewrites https://HOST/PATH to
    /// $GAME_SERVER_URL/HOST/PATH). lists.example serves the shipped lists by GET; the other hosts
    /// take a POST of {command, data, reqId} and answer {status, reqId, error, value}.
    /// </summary>
    public class StandInServer
    {
        public const string ListsHost = "lists.example";
        public const string ApiHost = "api.messaging.example";
        public const string AuthHost = "auth.messaging.example";
        public const string ValidationHost = "inapps-validation.example";
        public const string AccountsHost = "accounts.example";

        private readonly object m_Lock = new object();
        private readonly HttpListener m_Listener = new HttpListener();
        private Task m_Loop;

        /// <param name="listsFolder">the folder of the shipped lists (src/Resources/Lists)</param>
        /// <param name="port">0 picks a free port</param>
        public StandInServer(string listsFolder, int port)
        {
            Port = port == 0 ? GetFreePort() : port;
            Lists = new ListsService(listsFolder);
            Teldetor = new TeldetorService();
            Validation = new ValidationService();
            Accounts = new AccountService(Teldetor, Lists);
            m_Listener.Prefixes.Add(Url + "/");
        }

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port;

        public ListsService Lists { get; }
        public TeldetorService Teldetor { get; }
        public ValidationService Validation { get; }
        public AccountService Accounts { get; }

        public void Start()
        {
            m_Listener.Start();
            m_Loop = Task.Run(Loop);
            Log("listening on " + Url);
        }

        public void Stop()
        {
            m_Listener.Stop();
            m_Listener.Close();
            try
            {
                m_Loop?.Wait(2000);
            }
            catch (AggregateException)
            {
            }
        }

        private async Task Loop()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                int slash = path.IndexOf('/');
                string host = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? string.Empty : path.Substring(slash + 1);

                if (host == ListsHost)
                {
                    string body = Lists.Get(rest);
                    Log($"GET {host}/{rest} -> {(body.Length == 0 ? "empty" : body.Length + " chars")}");
                    Write(ctx, 200, body);
                    return;
                }

                if (ctx.Request.HttpMethod != "POST" || (host != ApiHost && host != AuthHost && host != ValidationHost && host != AccountsHost))
                {
                    Log($"{ctx.Request.HttpMethod} {path} -> 404");
                    Write(ctx, 404, string.Empty);
                    return;
                }

                string raw;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    raw = reader.ReadToEnd();
                }
                var request = new CommandRequest(raw, ctx.Request.Headers["x-please-daddy"]);
                CommandReply reply;
                lock (m_Lock)
                {
                    switch (host)
                    {
                        case ApiHost:
                        case AuthHost:
                            reply = Teldetor.Handle(host == AuthHost, request);
                            break;
                        case ValidationHost:
                            reply = Validation.Handle(request);
                            break;
                        default:
                            reply = Accounts.Handle(request);
                            break;
                    }
                }
                Log($"POST {host} {request.Command} -> {(reply.Error ?? "ok")}");
                Write(ctx, 200, reply.ToJson(request.RequestId));
            }
            catch (Exception e)
            {
                Log("error: " + e);
                try
                {
                    Write(ctx, 500, string.Empty);
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Write(HttpListenerContext ctx, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }

        internal static void Log(string msg)
        {
            Console.WriteLine("[server] " + msg);
        }

        private static int GetFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Hex HMAC-SHA1 of the body keyed with the secret, as the client's x-please-daddy header.
        /// </summary>
        internal static string Hmac(string body, string secret)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(body))).ToLowerInvariant();
            }
        }

        internal static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }
    }

    /// <summary>
    /// A posted command: {command, data, reqId}, its raw body and its signature header.
    /// </summary>
    public class CommandRequest
    {
        public CommandRequest(string raw, string signature)
        {
            Raw = raw;
            Signature = signature;
            JsonObject obj = null;
            try
            {
                obj = JsonNode.Parse(raw) as JsonObject;
            }
            catch (Exception)
            {
            }
            Command = (string)obj?["command"];
            RequestId = (string)obj?["reqId"];
            Data = obj?["data"] as JsonObject ?? new JsonObject();
        }

        public string Raw { get; }
        public string Signature { get; }
        public string Command { get; }
        public string RequestId { get; }
        public JsonObject Data { get; }

        public string Str(string key)
        {
            var node = Data[key] as JsonValue;
            if (node == null)
            {
                return null;
            }
            return node.TryGetValue(out string s) ? s : node.ToJsonString();
        }

        public long Long(string key)
        {
            var node = Data[key] as JsonValue;
            if (node == null)
            {
                return 0;
            }
            if (node.TryGetValue(out long l))
            {
                return l;
            }
            return node.TryGetValue(out double d) ? (long)d : 0;
        }

        public bool Bool(string key)
        {
            var node = Data[key] as JsonValue;
            return node != null && node.TryGetValue(out bool b) && b;
        }

        /// <summary>
        /// True when the body carries the signature made with secret.
        /// </summary>
        public bool IsSignedWith(string secret)
        {
            return !string.IsNullOrEmpty(Signature) && Signature == StandInServer.Hmac(Raw, secret);
        }
    }

    /// <summary>
    /// The answer to a command: ok with a value, or an error code (with an optional value).
    /// </summary>
    public class CommandReply
    {
        private CommandReply(string error, JsonNode value)
        {
            Error = error;
            Value = value;
        }

        public string Error { get; }
        public JsonNode Value { get; }

        public static CommandReply Ok(JsonNode value) => new CommandReply(null, value);
        public static CommandReply Fail(string error, JsonNode value = null) => new CommandReply(error, value);

        public string ToJson(string reqId)
        {
            var obj = new JsonObject
            {
                ["status"] = Error == null ? "ok" : "error",
                ["reqId"] = reqId
            };
            if (Error != null)
            {
                obj["error"] = Error;
            }
            if (Value != null)
            {
                obj["value"] = Value.DeepClone();
            }
            return obj.ToJsonString();
        }
    }
}
