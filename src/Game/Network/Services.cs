/*
 * Holds the chat host constants, the base result type for service calls, and ServicesManager,
 * which creates the HM and Teldetor service managers. A ServiceResponse carries an IxvotraErrors
 * code and an optional JSON value, and GetError turns the server's error strings into those codes.
 * ServicesManager keeps an online flag that is set from version-check results. The flag is static,
 * so every instance shares it, and TeldetorServicesManager reads it through IsOnLine before
 * sending anything.
 */
using System.Collections.Generic;
using Game.Main;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Network
{
    /// <summary>
    /// Host and domain names for the chat connection.
    /// </summary>
    public class Services
    {
        public const string CHAT_HOST = "chat.messaging.example";
        public const string CHAT_MUC_HOST = "conference.chat.messaging.example";
        public const string CHAT_DOMAIN = "chat.messaging.example";
    }

    public class ServiceResponse
    {
        public ServiceResponse(IxvotraErrors err)
        {
            Error = err;
        }

        public ServiceResponse(IxvotraErrors err, JToken value)
        {
            Error = err;
            Value = value;
        }

        /// <summary>
        /// A response built with no arguments counts as a success with a null Value.
        /// </summary>
        public ServiceResponse()
        {
            Error = IxvotraErrors.NoError;
        }

        public IxvotraErrors Error { get; private set; }
        public JToken Value { get; private set; }

        private static Dictionary<string, int> ra;

        /// <summary>
        /// Matching is exact and case-sensitive: "bound_to_another_acc" gives BoundToAnotherAcc,
        /// but "Bound_To_Another_Acc", null, or any unlisted string falls to UnknownError.
        /// </summary>
        public static IxvotraErrors GetError(string err)
        {
            switch (err)
            {
                case "wrong_credentials":
                    return IxvotraErrors.WrongCredentials;
                case "duplicate_record":
                    return IxvotraErrors.DuplicateRecord;
                case "invalid_email":
                    return IxvotraErrors.InvalidEmail;
                case "server_error":
                    return IxvotraErrors.ServerError;
                case "already_redeemed":
                    return IxvotraErrors.AlreadyRedeemed;
                case "code_expired":
                    return IxvotraErrors.CodeExpired;
                case "invalid_code":
                    return IxvotraErrors.InvalidCode;
                
                case "already_bound":
                    return IxvotraErrors.AlreadyBound;
                case "bound_to_another_acc":
                    return IxvotraErrors.BoundToAnotherAcc;
                case "wrong_account":
                    return IxvotraErrors.WrongAccount;
                
                case "server_acc_higher_version":
                    return IxvotraErrors.ServerAccHasHigherVersion;
                default:
                    return IxvotraErrors.UnknownError;
            }
        }
    }

    /// <summary>
    /// The error constructor leaves Token, Id and Key null. The three-string constructor always
    /// sets NoError.
    /// </summary>
    public class AuthServiceResponse : ServiceResponse
    {
        public AuthServiceResponse(IxvotraErrors err) : base(err)
        {
        }

        public AuthServiceResponse(string id, string key, string token) : base(IxvotraErrors.NoError)
        {
            Token = token;
            Id = id;
            Key = key;
        }

        public string Token { get; private set; }
        public string Id { get; private set; }
        public string Key { get; private set; }
    }

    /// <summary>
    /// The error constructor leaves Id and Key null. The id/key constructor always sets NoError.
    /// </summary>
    public class RegistrationServiceResponse : ServiceResponse
    {
        public RegistrationServiceResponse(IxvotraErrors err) : base(err)
        {
        }

        public RegistrationServiceResponse(string id, string key) : base(IxvotraErrors.NoError)
        {
            Id = id;
            Key = key;
        }

        public string Id { get; private set; }
        public string Key { get; private set; }
    }


    public class ServicesManager
    {
        private readonly MonoBehaviour m_Script;
        private readonly EventManager m_EventManager;
        
        // Status
        private static bool _onLineMode = false;

        private HeroMasters.IHMServicesManager m_HM;
        private Teldetor.ITeldetorServicesManager m_Teldetor;
		
        /// <summary>
        /// Applies the current Loader.State before subscribing, so a version check that finished
        /// before construction is still reflected. Later checks then arrive through the listener.
        /// Both sub-managers share the same script and event manager.
        /// </summary>
        public ServicesManager(MonoBehaviour script, EventManager ev)
        {
            OnVersionChecked((Loader.Versions.VersionState)Loader.State);
            
            m_Script = script;
            m_EventManager = ev;
			
            m_EventManager.AddVersionCheckedListener(OnVersionChecked);

            m_Teldetor = new Teldetor.TeldetorServicesManager(m_Script, ev);
            m_HM = new HeroMasters.HMServicesManager(m_Script, ev);
        }

        public static bool IsOnLine()
        {
            return _onLineMode;
        }

        public Teldetor.ITeldetorServicesManager GetTeldetor()
        {
            return m_Teldetor;
        }
		
        public HeroMasters.IHMServicesManager GetHM()
        {
            return m_HM;
        }

        /// <summary>
        /// Only NotCompatible clears the flag; any state not listed here leaves the previous value
        /// unchanged.
        /// </summary>
        private void OnVersionChecked(Loader.Versions.VersionState state)
        {
            switch (state)
            {
                case Loader.Versions.VersionState.Actual:
                case Loader.Versions.VersionState.Compatible:
                    _onLineMode = true;
                    break;
                case Loader.Versions.VersionState.NotCompatible:
                    _onLineMode = false;
                    break;
            }
        }
    }
}
