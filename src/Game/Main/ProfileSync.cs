/*
 * Binds the local player's "gpg" social account to the game's HM account through the GameCenter
 * and HM service layers, and lets the caller resolve or load on a conflict. BindGP runs a chain of
 * callbacks: Init, SignIn, GetToken, then BindNetwork on the HM service. Each outcome is turned
 * into a BindInfo whose state comes from the server error code. Resolve and Load are the follow-up
 * calls when the bind reports Conflict. Each result, including early failures, reaches the caller
 * through GPBindCallback.
 */
using Game.GameCenter;
using Game.Network;
using Game.Network.HeroMasters;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Main
{
    public class ProfileSync
    {
        /// <summary>
        /// States reported in BindInfo: None marks a failure or an error with no special handling,
        /// Binded a fresh bind, Conflict an account already tied elsewhere, and Resolved a
        /// successful Resolve or Load.
        /// </summary>
        public enum BindState
        {
            None,
            Binded,
            Conflict,
            Resolved,
            Loaded
        }

        #region Bind

        /// <summary>
        /// Result passed to bind callbacks; m_Response is filled only for the Conflict case, so the
        /// caller has the bind response when deciding how to resolve.
        /// </summary>
        public class BindInfo
        {
            public IxvotraErrors m_IxvotraError;
            public BindState m_State;
            public BindNetworkServiceResponse m_Response;
        }

        /// <summary>
        /// Reports a failure that happened before any server bind call; m_State is left at its
        /// default, which is None because None is the first enum member.
        /// </summary>
        private static void GPBindError(IxvotraErrors err, UnityAction<BindInfo> callback)
        {
            Debug.LogError($"GPBindError: {err}");
            BindInfo info = new BindInfo
            {
                m_IxvotraError = err
            };
            GPBindCallback(info, callback);
        }

        /// <summary>
        /// Single exit point for BindInfo results; a null callback is skipped silently.
        /// </summary>
        private static void GPBindCallback(BindInfo info, UnityAction<BindInfo> callback)
        {
            callback?.Invoke(info);
        }


        /// <summary>
        /// Maps the bind error to a state: NoError gives Binded, BoundToAnotherAcc gives Conflict
        /// with the response attached, and any other error, for example AlreadyBound, gives None
        /// with m_Response left null.
        /// </summary>
        private static void OnGPGBinded(BindNetworkServiceResponse response, UnityAction<BindInfo> callback)
        {
            BindInfo info = new BindInfo
            {
                m_IxvotraError = response.Error
            };

            var state = BindState.None;
            if (response.Error != IxvotraErrors.NoError)
            {
                if (response.Error == IxvotraErrors.BoundToAnotherAcc)
                {
                    info.m_Response = response;
                    state = BindState.Conflict; // resolve
                }
            }
            else
            {
                state = BindState.Binded;
            }
            info.m_State = state;
            GPBindCallback(info, callback);
        }

        #endregion

        /// <summary>
        /// Asks the HM service to resolve a bind conflict for the given network, id and token;
        /// OnResolve turns the reply into a BindInfo.
        /// </summary>
        public static void Resolve(GameManager manager, BasicParams.SocialNetwork network, string id, string token, UnityAction<BindInfo> callback)
        {
            manager.GetServicesManager().GetHM().ResolveNetwork(network, id, token, resp =>
            {
                OnResolve(resp, callback);
            });
            
        }

        /// <summary>
        /// Asks the HM service to load the account for login with the given network credentials;
        /// OnLoad turns the reply into a BindInfo.
        /// </summary>
        public static void Load(GameManager manager, string login, BasicParams.SocialNetwork network, string id, string token, UnityAction<BindInfo> callback)
        {
            manager.GetServicesManager().GetHM().LoadAcc(login, network, id, token, resp =>
            {
                OnLoad(resp, callback);
            });
        }

        private static void OnLoad(LoadAccServiceResponse response, UnityAction<BindInfo> callback)
        {
            BindInfo info = new BindInfo
            {
                m_IxvotraError = response.Error
            };
            // Success maps to Resolved, the same state OnResolve uses, so callers tell the two
            // paths apart only by which method they called.
            BindState state = (response.Error == IxvotraErrors.NoError) ? BindState.Resolved : BindState.None;
            info.m_State = state;
            GPBindCallback(info, callback);
        }

        private static void OnResolve(ResolveServiceResponse response, UnityAction<BindInfo> callback)
        {
            BindInfo info = new BindInfo
            {
                m_IxvotraError = response.Error
            };
            BindState state = (response.Error == IxvotraErrors.NoError) ? BindState.Resolved : BindState.None;
            info.m_State = state;
            GPBindCallback(info, callback);
        }

        /// <summary>
        /// Collapses the unbind reply to a bool that is true only for NoError.
        /// </summary>
        private static void OnGPGUnbound(UnbindNetworkServiceResponse response, UnityAction<bool> callback)
        {
            callback?.Invoke(response.Error == IxvotraErrors.NoError);
        }

        /// <summary>
        /// The network is fixed to gpg here; only the account id varies.
        /// </summary>
        public static void UnbindGP(GameManager manager, string id, UnityAction<bool> callback)
        {
            manager.GetServicesManager().GetHM().UnbindNetwork(BasicParams.SocialNetwork.gpg, id, resp =>
            {
                OnGPGUnbound(resp, callback);
            });
        }

        /// <summary>
        /// Each failing step reports its own error: a failed sign-in gives CantLogin, and a null
        /// token result or an empty token gives CantGetToken, in both cases without contacting the
        /// HM service.
        /// </summary>
        public static void BindGP(GameManager manager, UnityAction<BindInfo> callback)
        {
            GameCenter.GameCenter.Instance.Init();
            GameCenter.GameCenter.Instance.SignIn(ok =>
            {
                if (ok)
                {
                    GameCenter.GameCenter.Instance.GetToken(arg =>
                    {
                        if (arg != null)
                        {
                            Debug.LogError($"{arg.Id} => ***");
                            // Both null and empty tokens take the CantGetToken branch below, so
                            // BindNetwork is only called with a non-empty token.
                            if (!string.IsNullOrEmpty(arg.Token))
                                manager.GetServicesManager().GetHM().BindNetwork(BasicParams.SocialNetwork.gpg, arg.Id, arg.Token, resp =>
                                {
                                    OnGPGBinded(resp, callback);
                                });
                            else
                                GPBindError(IxvotraErrors.CantGetToken, callback);
                        }
                        else
                            GPBindError(IxvotraErrors.CantGetToken, callback);
                    });
                }
                else
                {
                    GPBindError(IxvotraErrors.CantLogin, callback);
                    return;
                }
            });
        }
    }
}
