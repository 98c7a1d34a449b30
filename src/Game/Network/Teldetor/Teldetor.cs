/*
 * Wraps Teldetor registration, auth and chat-password calls into ServiceResponse subclasses.
 * TeldetorServicesManager checks the shared online flag first and, when offline, answers with
 * ConnectionError without sending. Otherwise it builds a request and sends it through a coroutine
 * that retries on transport failure. The parsed reply is turned into a service response and
 * delivered twice: to the matching EventManager notification, then to the optional callback.
 */
using Game.Main;
using UnityEngine.Events;
using Game.Network.Http;
using Game.Network.Utility;
using Game.Utils.Json;
using UnityEngine;

namespace Game.Network.Teldetor
{
    /// <summary>
    /// Takes one of three shapes: a plain error, an error carrying PlayerId (used for
    /// DuplicateRecord), or a success with id, key, email and chat password.
    /// </summary>
    public class TeldetorRegistrationServiceResponse : RegistrationServiceResponse
    {
        public TeldetorRegistrationServiceResponse(IxvotraErrors err) : base(err)
        {
        }

        public TeldetorRegistrationServiceResponse(IxvotraErrors err, string id) : base(err)
        {
            PlayerId = id;
        }

        public TeldetorRegistrationServiceResponse(string id, string key, string email, string chatPassword) : base(id,key)
        {
            Email = email;
            ChatPassword = chatPassword;
        }

        public string Email { get; private set; }
        public string ChatPassword { get; private set; }
        public string PlayerId { get; private set; }
    }

    public class TeldetorAuthServiceResponse : AuthServiceResponse
    {
        public TeldetorAuthServiceResponse(IxvotraErrors err) : base(err)
        {
        }

        /// <summary>
        /// Id and Key hold the lowercased email and the password used to log in, and Token holds
        /// the server token.
        /// </summary>
        public TeldetorAuthServiceResponse(string teldetorId, string id, string key, string token, string chatPswrd) : base(id, key, token)
        {
            TeldetorId = teldetorId;
            ChatPassword = chatPswrd;
        }

        public string TeldetorId { get; private set; }
        public string ChatPassword { get; private set; }
    }
    
    public class GetChatPasswordServiceResponse : ServiceResponse
    {
        public GetChatPasswordServiceResponse(IxvotraErrors err) : base(err)
        {
        }

        public GetChatPasswordServiceResponse(string key) : base(IxvotraErrors.NoError)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public class TeldetorServicesManager : ITeldetorServicesManager
    {
        private readonly MonoBehaviour m_Script;
        private readonly EventManager m_EventManager;

        /// <summary>
        /// A single WaitForSeconds instance is shared for every 3-second pause between attempts.
        /// </summary>
        private static readonly WaitForSeconds _retryWaiting = new WaitForSeconds(3f); 
        private static readonly int ATTEMPTS = 3;

        public TeldetorServicesManager(MonoBehaviour script, EventManager ev)
        {
            m_Script = script;
            m_EventManager = ev;
        }

        private bool IsOnline()
        {
            return ServicesManager.IsOnLine();
        }

        public void Registration(string email, UnityAction<RegistrationServiceResponse> cb = null)
        {
            IxvotraErrors err = IxvotraErrors.NoError;
            if (!IsOnline())
            {
                err = IxvotraErrors.ConnectionError;
            }
            if (err != IxvotraErrors.NoError)
            {
                var valErr = new TeldetorRegistrationServiceResponse(err);
                m_EventManager.OnTeldetorRegistered(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var savedTeldetorId = Game.Utils.PlayerPrefsHelper.GetTeldetorLogin();
            var savedTeldetorToken = Game.Utils.PlayerPrefsHelper.GetTeldetorToken();
            var savedEmail = Game.Utils.PlayerPrefsHelper.GetTeldetorEmail();
            var savedChatPassword = Game.Utils.PlayerPrefsHelper.GetChatPassword();
            if (string.Equals(email, savedEmail, System.StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(savedTeldetorToken) &&
                !string.IsNullOrEmpty(savedTeldetorId))
            {
                var val = new TeldetorRegistrationServiceResponse(savedTeldetorId, savedTeldetorToken,
                    savedEmail, savedChatPassword);
                m_EventManager.OnTeldetorRegistered(val);
                cb?.Invoke(val);
                return;
            }

            // The lowercased email is what the server receives and what the success result
            // reports.
            email = email.ToLower();

            Api.RegistrationRequest req = new Api.RegistrationRequest(email);

            SendRequest<Api.RegistrationResponse>(req, resp =>
            {
                OnTeldetorRegistered(resp, email, cb);
            });
        }

        /// <summary>
        /// On success, builds the result from the parsed value. On failure, maps the error string.
        /// DuplicateRecord also carries the "id" from the reply's value, so the caller learns which
        /// record already exists.
        /// </summary>
        private void OnTeldetorRegistered(HttpJsonResponse response, string email, UnityAction<RegistrationServiceResponse> cb = null)
        {
            var rr = (Api.RegistrationResponse) response;

            if (rr.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                Api.RegistrationResponse.RegistrationValue r =
                    rr.GetValue<Api.RegistrationResponse.RegistrationValue>();
                
                Debug.LogWarning($"OnTeldetorRegistered: {r.Id}");
                var val = new TeldetorRegistrationServiceResponse(r.Id, r.Key, email, r.ChatPassword);
                m_EventManager.OnTeldetorRegistered(val);
                cb?.Invoke(val);
            }
            else
            {
                Debug.LogError($"OnTeldetorRegistered: !success => {rr.Error}");

                IxvotraErrors err = ServiceResponse.GetError(rr.Error);
                switch (err)
                {
                    case IxvotraErrors.DuplicateRecord:
                        var dupRespErr = new TeldetorRegistrationServiceResponse(
                            err, rr.Value.Get<string>("id"));
                        m_EventManager.OnTeldetorRegistered(dupRespErr);
                        cb?.Invoke(dupRespErr);
                        break;
                    default:
                        var respErr = new TeldetorRegistrationServiceResponse(err);
                        m_EventManager.OnTeldetorRegistered(respErr);
                        cb?.Invoke(respErr);
                        break;
                }
            }
        }

        /// <summary>
        /// The coroutine is started on m_Script, so it runs on that behaviour.
        /// </summary>
        private void SendRequest<T>(HttpRequest request, UnityAction<T> cb) where T : HttpJsonResponse
        {
            m_Script.StartCoroutine(SendRequestAsync(request, cb));
        }

        /// <summary>
        /// Sends up to ATTEMPTS times and stops at the first IsOk, waiting 3 seconds after each
        /// failure. After three failures the counter reaches 3, the loop ends, and the last failed
        /// request is passed to OnSendRequest.
        /// </summary>
        private System.Collections.IEnumerator SendRequestAsync<T>(HttpRequest request, UnityAction<T> cb) where T : HttpJsonResponse
        {
            int counter = 0;
            while (counter < ATTEMPTS)
            {
                yield return request.SendAndWait();
                Debug.LogWarning($"SendRequestAsync: ok = {request.IsOk}");

                if (!request.IsOk)
                {
                    Debug.LogError("SendRequestAsync: general problem, no network connection. Retry?");
                    request.Dispose();
                    yield return _retryWaiting;
                }
                else
                    break;

                ++counter;
            }

            OnSendRequest(request, cb);
        }

        /// <summary>
        /// Parses the reply as T and invokes cb on every branch: transport failure, ok status and
        /// error status all reach the callback. Callers must therefore check Status themselves.
        /// </summary>
        private void OnSendRequest<T>(HttpRequest request, UnityAction<T> cb) where T : HttpJsonResponse
        {
            Debug.LogWarning($"OnSendRequest: ok = {request.IsOk}");
            HttpResponse response = request.Response;
            T rr = HttpJsonResponse.Parse<T>(response.AsJson());
            request.Dispose();

            if (!request.IsOk)
            {
                Debug.LogError($"OnSync: general problem, no network connection?");

                cb(rr);
                return;
            }

            if (rr.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                cb(rr);
            }
            else
            {
                Debug.LogError($"{request.Url} => {rr.Error}");
                switch (rr.Error)
                {
                    case "parsing_error":
                        cb(rr);
                        break;
                    default:
                        cb(rr);
                        break;
                }
            }
        }

        /// <summary>
        /// The argument check runs after the online check and overwrites its result. For example,
        /// being offline with an empty password reports InvalidArgument rather than
        /// ConnectionError.
        /// </summary>
        public void Auth(string email, string password, UnityAction<AuthServiceResponse> cb = null)
        {
            IxvotraErrors err = IxvotraErrors.NoError;
            if (!IsOnline())
            {
                err = IxvotraErrors.ConnectionError;
            }

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                err = IxvotraErrors.InvalidArgument;
            }
            if (err != IxvotraErrors.NoError)
            {
                var valErr = new TeldetorAuthServiceResponse(err);
                m_EventManager.OnTeldetorAuth(valErr);
                cb?.Invoke(valErr);
                return;
            }

            // The lowercased email is what is sent and what OnAuth puts into the result's Id.
            email = email.ToLower();

            Game.Network.Teldetor.Auth.AuthRequest req = new Game.Network.Teldetor.Auth.AuthRequest(email, password);

            SendRequest<Game.Network.Teldetor.Auth.AuthResponse>(req, resp =>
            {
                OnAuth(resp, email, password, cb);
            });
        }

        /// <summary>
        /// The request built for login is passed through SetHmac with token, and the request it
        /// returns is the one that gets sent.
        /// </summary>
        public void GetChatPassword(string login, string token, UnityAction<GetChatPasswordServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new GetChatPasswordServiceResponse(IxvotraErrors.ConnectionError);
                m_EventManager.OnGotChatPassword(valErr);
                cb?.Invoke(valErr);
                return;
            }

            HttpRequest req = new Api.GetChatPasswordRequest(login).SetHmac(token);

            SendRequest<Api.GetChatPasswordResponse>(req, resp =>
            {
                OnGetChatPassword(resp, cb);
            });
        }

        /// <summary>
        /// On success, wraps the returned Password as Key. On failure, maps the error string
        /// through GetError; both paths notify the event manager before the callback.
        /// </summary>
        private void OnGetChatPassword(Api.GetChatPasswordResponse response, UnityAction<GetChatPasswordServiceResponse> cb = null)
        {
            if (response.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                var r = response.GetValue<Api.GetChatPasswordResponse.GetChatPasswordValue>();

                Debug.LogWarning("OnGetChatPassword: received");
                var val = new GetChatPasswordServiceResponse(r.Password);
                m_EventManager.OnGotChatPassword(val);
                cb?.Invoke(val);
            }
            else
            {
                Debug.LogError($"OnGetChatPassword: !success => {response.Error}");
                var val = new GetChatPasswordServiceResponse(ServiceResponse.GetError(response.Error));
                m_EventManager.OnGotChatPassword(val);
                cb?.Invoke(val);
            }
        }

        /// <summary>
        /// On success, combines the server's TeldetorId, token and chat password with the caller's
        /// email and password. On failure, only the mapped error code is reported.
        /// </summary>
        private void OnAuth(HttpJsonResponse response, string email, string password, UnityAction<AuthServiceResponse> cb = null)
        {
            Game.Network.Teldetor.Auth.AuthResponse rr = (Game.Network.Teldetor.Auth.AuthResponse) response;

            if (rr.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                Debug.LogWarning("OnAuth");
                
                Game.Network.Teldetor.Auth.AuthResponse.AuthValue r = rr.GetValue<Game.Network.Teldetor.Auth.AuthResponse.AuthValue>();
                var val = new TeldetorAuthServiceResponse(r.TeldetorId, email, password, r.Token, r.ChatPassword);
                m_EventManager.OnTeldetorAuth(val);
                cb?.Invoke(val);
            }
            else
            {
                Debug.LogError($"OnAuth: !success => {rr.Error}");
                var valErr = new TeldetorAuthServiceResponse(ServiceResponse.GetError(rr.Error));
                m_EventManager.OnTeldetorAuth(valErr);
                cb?.Invoke(valErr);
            }
        }
    }
}
