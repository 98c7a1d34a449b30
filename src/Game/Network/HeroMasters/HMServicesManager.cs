/*
 * Client of the game's account service. Each call posts one command ({command, data, reqId}, signed
 * with the account key once the player is registered) as a coroutine on the given script, builds
 * the reply class the callers wait for, hands it to the callback and then to the event manager.
 * With the service off-line (no compatible version checked) a call answers ConnectionError at once.
 */
using System.Collections;
using Game.Main;
using Game.Network.HeroMasters.Api;
using Game.Network.Http;
using Game.Utils;
using Game.Utils.Json;
using Game.Utils.Saves;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Network.HeroMasters
{
    public class HMServicesManager : IHMServicesManager
    {
        private readonly MonoBehaviour m_Script;
        private readonly EventManager m_EventManager;

        public HMServicesManager(MonoBehaviour script, EventManager ev)
        {
            m_Script = script;
            m_EventManager = ev;
        }

        #region requests

        private bool IsOnline()
        {
            return ServicesManager.IsOnLine();
        }

        /// <summary>
        /// The data of a command made for the registered account: its login under "id".
        /// </summary>
        private static JObject AccountData()
        {
            var data = new JObject();
            data["id"] = PlayerPrefsHelper.GetLogin();
            return data;
        }

        private static JObject NetworkData(JObject data, BasicParams.SocialNetwork network, string id)
        {
            data["network"] = network.ToStringCached();
            data["networkId"] = id;
            return data;
        }

        /// <summary>
        /// Sends a command signed with the account key and passes the parsed reply (with the error
        /// it carries) to cb.
        /// </summary>
        private void SendSigned<T>(string command, JObject data, UnityAction<T, IxvotraErrors> cb) where T : HttpJsonResponse
        {
            Send(new HMRequest(command, data).SetHmac(PlayerPrefsHelper.GetKey()), cb);
        }

        private void Send<T>(HttpRequest request, UnityAction<T, IxvotraErrors> cb) where T : HttpJsonResponse
        {
            m_Script.StartCoroutine(SendAsync(request, cb));
        }

        private IEnumerator SendAsync<T>(HttpRequest request, UnityAction<T, IxvotraErrors> cb) where T : HttpJsonResponse
        {
            yield return request.SendAndWait();

            T rr = HttpJsonResponse.Parse<T>(request.Response.AsJson());
            request.Dispose();

            IxvotraErrors err;
            if (!request.IsOk)
            {
                Debug.LogError($"{request.Url}: no connection => {request.Error}");
                err = IxvotraErrors.ConnectionError;
            }
            else if (rr.Status == HttpJsonResponse.ResponseStatus.ok)
            {
                err = IxvotraErrors.NoError;
            }
            else
            {
                Debug.LogError($"{request.Url} => {rr.Error}");
                err = ServiceResponse.GetError(rr.Error);
            }

            cb(rr, err);
        }

        #endregion

        #region IHMServicesManager

        public void Registration()
        {
            if (!IsOnline())
            {
                m_EventManager.OnRegistered(new RegistrationServiceResponse(IxvotraErrors.ConnectionError));
                return;
            }

            var data = new JObject();
            if (PlayerPrefsHelper.HasInviter())
            {
                data["inviter"] = PlayerPrefsHelper.GetInviter();
            }

            Send<HMResponse>(new HMRequest("registration", data), (rr, err) =>
            {
                if (err != IxvotraErrors.NoError)
                {
                    m_EventManager.OnRegistered(new RegistrationServiceResponse(err));
                    return;
                }

                string id = rr.Value.Get<string>("id");
                string key = rr.Value.Get<string>("key");
                Debug.LogWarning($"OnRegistered: {id}");
                m_EventManager.OnRegistered(new RegistrationServiceResponse(id, key));

                string token = rr.Value.Get<string>("token");
                if (!string.IsNullOrEmpty(token))
                {
                    m_EventManager.OnAuth(new AuthServiceResponse(id, key, token));
                }
            });
        }

        public void SyncAcc(string saveId, ISavable obj)
        {
            if (!IsOnline())
            {
                return;
            }

            var data = AccountData();
            data["saveId"] = saveId;
            data["profile"] = JObject.FromObject(obj);

            SendSigned<HMResponse>("sync", data, (rr, err) =>
            {
                if (err != IxvotraErrors.NoError)
                {
                    Debug.LogError("SyncAcc: " + err);
                    return;
                }
                m_EventManager.OnSync();
            });
        }

        public void SyncAccDelta(string saveId, JObject obj, bool old, UnityAction<SyncAccDeltaServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new SyncAccDeltaServiceResponse(old, IxvotraErrors.ConnectionError);
                m_EventManager.OnSyncAccDelta(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = AccountData();
            data["saveId"] = saveId;
            data["old"] = old;
            data["delta"] = obj;

            SendSigned<HMResponse>("syncDelta", data, (rr, err) =>
            {
                if (err != IxvotraErrors.NoError)
                {
                    var respErr = new SyncAccDeltaServiceResponse(old, err);
                    m_EventManager.OnSyncAccDelta(respErr);
                    cb?.Invoke(respErr);
                    return;
                }

                long version = rr.Value.Get<long>("version");
                var resp = new SyncAccDeltaServiceResponse(rr.Value.Get<bool>("isOld"), version);
                m_EventManager.OnSyncAccDelta(resp);
                cb?.Invoke(resp);
                m_EventManager.OnContextUpdated(version);
            });
        }

        public void RedeemCode(string code, UnityAction<ServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new RedeemCodeServiceResponse(code, IxvotraErrors.ConnectionError);
                m_EventManager.OnCodeRedeemed(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = AccountData();
            data["code"] = code;

            SendSigned<RedeemCodeResponse>("redeemCode", data, (rr, err) =>
            {
                RedeemCodeServiceResponse resp;
                if (err != IxvotraErrors.NoError)
                {
                    resp = new RedeemCodeServiceResponse(code, err);
                }
                else
                {
                    var value = rr.GetValue<RedeemCodeResponse.RedeemCodeValue>();
                    resp = new RedeemCodeServiceResponse(value.Code, value.Products);
                }
                m_EventManager.OnCodeRedeemed(resp);
                cb?.Invoke(resp);
            });
        }

        public void UnbindNetwork(BasicParams.SocialNetwork network, string id, UnityAction<UnbindNetworkServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new UnbindNetworkServiceResponse(network, id, IxvotraErrors.ConnectionError);
                m_EventManager.OnUnbound(valErr);
                cb?.Invoke(valErr);
                return;
            }

            SendSigned<HMResponse>("unbindNetwork", NetworkData(AccountData(), network, id), (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new UnbindNetworkServiceResponse(network, id)
                    : new UnbindNetworkServiceResponse(network, id, err);
                m_EventManager.OnUnbound(resp);
                cb?.Invoke(resp);
            });
        }

        public void BindNetwork(BasicParams.SocialNetwork network, string id, string key, UnityAction<BindNetworkServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new BindNetworkServiceResponse(network, IxvotraErrors.ConnectionError);
                m_EventManager.OnBound(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = NetworkData(AccountData(), network, id);
            data["key"] = key;

            SendSigned<HMResponse>("bindNetwork", data, (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new BindNetworkServiceResponse(network, id, key, rr.Value)
                    : new BindNetworkServiceResponse(network, id, key, err, rr.Value);
                m_EventManager.OnBound(resp);
                cb?.Invoke(resp);
            });
        }

        public void ResolveNetwork(BasicParams.SocialNetwork network, string id, string key, UnityAction<ResolveServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new ResolveServiceResponse(network, IxvotraErrors.ConnectionError);
                m_EventManager.OnResolve(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = NetworkData(AccountData(), network, id);
            data["key"] = key;

            SendSigned<ResolveResponse>("resolveNetwork", data, (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new ResolveServiceResponse(network, rr.GetValue<ResolveResponse.ResolveResponseValue>().TeldetorInfo)
                    : new ResolveServiceResponse(network, err);
                m_EventManager.OnResolve(resp);
                cb?.Invoke(resp);
            });
        }

        /// <summary>
        /// Loads another account onto this device. The request is not signed: the network id and
        /// key bound to that account are its proof.
        /// </summary>
        public void LoadAcc(string login, BasicParams.SocialNetwork network, string id, string key, UnityAction<LoadAccServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new LoadAccServiceResponse(network, IxvotraErrors.ConnectionError);
                m_EventManager.OnLoadAcc(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = new JObject();
            data["login"] = login;
            NetworkData(data, network, id);
            data["key"] = key;

            Send<LoadAccResponse>(new HMRequest("loadAcc", data), (rr, err) =>
            {
                LoadAccServiceResponse resp;
                if (err != IxvotraErrors.NoError)
                {
                    resp = new LoadAccServiceResponse(network, err);
                }
                else
                {
                    var value = rr.GetValue<LoadAccResponse.LoadAccResponseValue>();
                    resp = new LoadAccServiceResponse(network, value.HMInfo, value.TeldetorInfo);
                }
                m_EventManager.OnLoadAcc(resp);
                cb?.Invoke(resp);
            });
        }

        public void ReloadAcc(UnityAction<ReloadAccServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new ReloadAccServiceResponse(IxvotraErrors.ConnectionError);
                m_EventManager.OnReloadAcc(valErr);
                cb?.Invoke(valErr);
                return;
            }

            SendSigned<HMResponse>("reloadAcc", AccountData(), (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new ReloadAccServiceResponse(rr.Value.Get("hmInfo").ToObject<HeroMastersInfo>())
                    : new ReloadAccServiceResponse(err);
                m_EventManager.OnReloadAcc(resp);
                cb?.Invoke(resp);
            });
        }

        public void CheckAcc(long ctx, UnityAction<CheckAccServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new CheckAccServiceResponse(ctx, IxvotraErrors.ConnectionError);
                m_EventManager.OnAccChecked(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = AccountData();
            data["context"] = ctx;

            SendSigned<HMResponse>("checkAcc", data, (rr, err) =>
            {
                CheckAccServiceResponse resp;
                if (err == IxvotraErrors.NoError)
                {
                    resp = new CheckAccServiceResponse(rr.Value.Get<long>("local"), rr.Value.Get<long>("server"));
                }
                else if (rr.Value != null && rr.Value.Has("server"))
                {
                    resp = new CheckAccServiceResponse(ctx, rr.Value.Get<long>("server"), err);
                }
                else
                {
                    resp = new CheckAccServiceResponse(ctx, err);
                }
                m_EventManager.OnAccChecked(resp);
                cb?.Invoke(resp);
            });
        }

        public void RedeemReferralReward(int step, UnityAction<RedeemReferralRewardServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new RedeemReferralRewardServiceResponse(step, IxvotraErrors.ConnectionError);
                m_EventManager.OnRedeemReferralsReward(valErr);
                cb?.Invoke(valErr);
                return;
            }

            var data = AccountData();
            data["step"] = step;

            SendSigned<HMResponse>("redeemReferralReward", data, (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new RedeemReferralRewardServiceResponse(step)
                    : new RedeemReferralRewardServiceResponse(step, err);
                m_EventManager.OnRedeemReferralsReward(resp);
                cb?.Invoke(resp);
            });
        }

        public void GetReferralsInfo(UnityAction<ReferralsInfoServiceResponse> cb = null)
        {
            if (!IsOnline())
            {
                var valErr = new ReferralsInfoServiceResponse(IxvotraErrors.ConnectionError);
                m_EventManager.OnReferralsInfo(valErr);
                cb?.Invoke(valErr);
                return;
            }

            SendSigned<HMResponse>("getReferralsInfo", AccountData(), (rr, err) =>
            {
                var resp = err == IxvotraErrors.NoError
                    ? new ReferralsInfoServiceResponse(new Game.Scripts.Models.ReferralsInfo(rr.Value), rr.Value)
                    : new ReferralsInfoServiceResponse(err);
                m_EventManager.OnReferralsInfo(resp);
                cb?.Invoke(resp);
            });
        }

        #endregion
    }
}
