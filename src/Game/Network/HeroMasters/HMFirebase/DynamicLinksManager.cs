/*
 * Passes the dynamic links the app is opened with on to the game, and builds the referral link a
 * player shares: a deep link that names the sender, shortened by Firebase.
 */
using System;
using Firebase.DynamicLinks;
using Game.Main;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Network.HeroMasters.HMFirebase
{
    public class DynamicLinksManager
    {
        private const string LINK_DOMAIN = "https://invite.example";
        private const string REFERRAL_LINK = LINK_DOMAIN + "/test?dlinktype=invitation&sender=";

        private EventManager m_EventManager;

        public void Init(EventManager em)
        {
            m_EventManager = em;
            DynamicLinks.DynamicLinkReceived += OnDynamicLink;
        }

        private void OnDynamicLink(object sender, ReceivedDynamicLinkEventArgs args)
        {
            var url = args.ReceivedDynamicLink.Url.OriginalString;
            Debug.Log("OnDynamicLink: " + url);
            m_EventManager.OnDynamicLinkReceived(url);
        }

        public DynamicLinkComponents CreatReferalLink(string login)
        {
            return new DynamicLinkComponents(new Uri(REFERRAL_LINK + Uri.EscapeDataString(login)), LINK_DOMAIN);
        }

        public void GetShortLinkAsync(DynamicLinkComponents components, UnityAction<ShortDynamicLink> cb)
        {
            DynamicLinks.GetShortLinkAsync(components).ContinueWith(task =>
            {
                if (task.IsCanceled || task.IsFaulted)
                {
                    Debug.LogError("GetShortLinkAsync: " + (task.IsCanceled ? "canceled" : task.Exception.ToString()));
                    cb(null);
                    return;
                }
                cb(task.Result);
            });
        }
    }
}
