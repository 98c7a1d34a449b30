/*
 * Starts Firebase once its native dependencies check out, then sets analytics collection from the
 * game's consent flag, hooks push-message and token events, subscribes to a topic and starts the
 * invite and dynamic-link helpers. Init must run first, because it creates both helpers and stores
 * the event manager that the later asynchronous setup relies on. The game hears of readiness only
 * after every step has run. Incoming messages are only logged, while the invite helper counts sent
 * invitations for analytics and converts received ones.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Messaging;
using Firebase.Invites;
using Firebase.DynamicLinks;
using UnityEngine;
using System.Threading.Tasks;
using System;
using Game.Analytics;
using Game.Main;

namespace Game.Network.HeroMasters.HMFirebase
{
    /// <summary>
    /// Reached through Instance. Invites and DynamicLinks return null until Init has run.
    /// </summary>
    public class FireBaseManager {
        static FireBaseManager _instance;
        InvitesManager _invitesManager;
        DynamicLinksManager _dynamicLinksManager;
        EventManager _eventManager;

        /// <summary>
        /// Overwritten by the dependency check result, and only Available lets setup continue.
        /// </summary>
        DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

        /// <summary>
        /// Static, and set true only as the last step of InitializeFirebase, so it stays false
        /// after a failed dependency check.
        /// </summary>
        static bool _inited   = false;
        string      _newsTopic = "News";

        /// <summary>
        /// Creates the instance on first access with no locking, so the first access should come
        /// from one thread.
        /// </summary>
        public static FireBaseManager Instance {
            get {
                if (_instance == null)
                    _instance = new FireBaseManager();

                return _instance;
            }
        }

        public InvitesManager Invites {
            get { return _invitesManager; }
        }

        public DynamicLinksManager DynamicLinks {
            get { return _dynamicLinksManager; }
        }

        /// <summary>
        /// The helpers are built before the check starts so the continuation can call their Init.
        /// The continuation runs on a task-pool thread, not necessarily Unity's main thread. Any
        /// status other than Available is only logged.
        /// </summary>
        public void Init(EventManager em) {
            _eventManager = em;
            _invitesManager = new InvitesManager();
            _dynamicLinksManager = new DynamicLinksManager();
            
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                _dependencyStatus = task.Result;
                if (_dependencyStatus == Firebase.DependencyStatus.Available) {
                    InitializeFirebase();
                } else {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + _dependencyStatus);
                }
            });
        }

        public bool IsInitialized() {
            return _inited;
        }

        /// <summary>
        /// Consent is applied before other Firebase work. The handlers are attached before the
        /// topic subscription, and OnFirebaseInitialized is called only after both helpers are
        /// initialised.
        /// </summary>
        void InitializeFirebase() {
            Debug.LogWarning ("AnalyticsEvents.IsFireBaseAnalEnable(): " + AnalyticsEvents.IsFireBaseAnalEnable ());

            Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(AnalyticsEvents.IsFireBaseAnalEnable());

            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.SubscribeAsync(_newsTopic);

            _invitesManager.Init();
            _dynamicLinksManager.Init(_eventManager);
            
            Debug.LogWarning("InitializeFirebase: Initialized");
            _eventManager.OnFirebaseInitialized();
            _inited = true;
        }

        /// <summary>
        /// Logs the notification title and body when a notification part exists, the sender when it
        /// is non-empty, the link when it is present, and every data pair.
        /// </summary>
        public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.LogWarning("OnMessageReceived");

            var notification = e.Message.Notification;
            if (notification != null)
            {
                Debug.LogWarning("title: " + notification.Title);
                Debug.LogWarning("body: " + notification.Body);
            }
            if (e.Message.From.Length > 0)
                Debug.LogWarning("from: " + e.Message.From);
            if (e.Message.Link != null)
            {
                Debug.LogWarning(
                    "link: " + e.Message.Link.ToString());
            }
            if (e.Message.Data.Count > 0)
            {
                Debug.LogWarning("data:");
                foreach (KeyValuePair<string, string> iter in
                    e.Message.Data)
                {
                    Debug.LogWarning(
                        "  " + iter.Key + ": " + iter.Value);
                }
            }
        }

        /// <summary>
        /// The token value is neither read nor stored.
        /// </summary>
        public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.LogWarning("Received Registration Token");
        }

        public void OnDestroy() {
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
        }
    }


    public class InvitesManager {
        public InvitesManager() {
        }

        /// <summary>
        /// Called once from InitializeFirebase. A second call would attach every handler again and
        /// double the logging and conversion.
        /// </summary>
        public void Init() {
            FirebaseInvites.InviteReceived += OnInviteReceived;
            FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
            FirebaseInvites.ErrorReceived += OnErrorReceived;
        }

        public void SendInvite(string title, string msg, string actionText) {
            UnityEngine.Debug.Log("Sending an invitation...");
            var invite = new Invite() {
                TitleText = title,
                MessageText = msg,
                CallToActionText = actionText,
                DeepLinkUrl = new Uri("https://invite.example/test")
            };

            FirebaseInvites.SendInviteAsync(invite).ContinueWith(HandleSentInvite);
        }

        /// <summary>
        /// Cancellation and fault are tested before completion because a cancelled or faulted task
        /// also reports IsCompleted. On success the ids are copied into a list to count them, so
        /// three ids report three invited friends.
        /// </summary>
        private SendInviteResult HandleSentInvite(Task<SendInviteResult> sendTask) {
            if (sendTask.IsCanceled) {
                UnityEngine.Debug.Log("Invitation canceled.");
            }
            else if (sendTask.IsFaulted) {
                UnityEngine.Debug.Log("Invitation encountered an error:");
                UnityEngine.Debug.Log(sendTask.Exception.ToString());
            }
            else if (sendTask.IsCompleted) {
                var result = new List<string>(sendTask.Result.InvitationIds);
                UnityEngine.Debug.Log("SendInvite: " + result.Count + " invites sent successfully.");
                AnalyticsEvents.m_Instance.FriendsWereInvited ( result.Count );
            }
            if (sendTask.IsCanceled || sendTask.IsFaulted) {
                return default(SendInviteResult);
            }
            return sendTask.Result;
        }

        /// <summary>
        /// The conversion runs asynchronously, and its outcome reaches only the log through
        /// HandleConversionResult.
        /// </summary>
        private void OnInviteReceived(object sender, InviteReceivedEventArgs e) {
            if (e.InvitationId != string.Empty) {
                UnityEngine.Debug.Log("Invite received: Invitation ID: " + e.InvitationId);

                // Mark the invite as converted by the app. Otherwise the invite will be counted as
                // 'pending' by the Firebase console.
                FirebaseInvites.ConvertInvitationAsync(e.InvitationId)
                .ContinueWith(HandleConversionResult);
            }
            if (e.DeepLink.ToString() != string.Empty) {
                UnityEngine.Debug.Log("Invite received: Deep Link: " + e.DeepLink);
            }
        }

        private void OnInviteNotReceived(object sender, EventArgs e) {
            UnityEngine.Debug.Log("No Invite or Deep Link received on start up");
        }

        private void OnErrorReceived(object sender, InviteErrorReceivedEventArgs e) {
            UnityEngine.Debug.LogError("Error occurred received the invite: " + e.ErrorMessage);
        }

        /// <summary>
        /// Uses the same cancelled, faulted, completed order as HandleSentInvite, and no outcome is
        /// passed back to the game.
        /// </summary>
        private void HandleConversionResult(Task convertTask) {
            if (convertTask.IsCanceled) {
                UnityEngine.Debug.Log("Conversion canceled.");
            }
            else if (convertTask.IsFaulted) {
                UnityEngine.Debug.Log("Conversion encountered an error:");
                UnityEngine.Debug.Log(convertTask.Exception.ToString());
            }
            else if (convertTask.IsCompleted) {
                UnityEngine.Debug.Log("Conversion completed successfully!");
                UnityEngine.Debug.Log("ConvertInvitation: Successfully converted invitation");
            }
        }

    }
    
    
}
