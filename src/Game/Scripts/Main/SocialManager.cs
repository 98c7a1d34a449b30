/*
 * Handles referral features: it builds a referral link from the stored login, shortens it with
 * Firebase Dynamic Links and opens a share dialog, and it forwards referral info and reward
 * requests to the HM service from ServicesManager. The constructor subscribes to EventManager so
 * that the latest successful referrals info response is cached. A later successful redeem response
 * marks the matching step in that cache as redeemed. A redeem notification that arrives before any
 * info has been cached is logged and dropped.
 */
using Firebase.DynamicLinks;
using Game.Android;
using Game.Main;
using Game.Network;
using Game.Network.HeroMasters;
using Game.Network.HeroMasters.HMFirebase;
using Game.Scripts.Models;
using Game.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Scripts.Main
{
    public class SocialManager
    {
        public SocialManager(EventManager em, ServicesManager sm)
        {
            m_ServicesManager = sm;
                        
            // These listeners are the only writers of m_ReferralsInfo, so the cache holds whatever
            // EventManager last delivered successfully.
            em.AddReferralsInfoListener(OnReferralsInfo);
            em.AddRedeemReferralsRewardListener(OnRedeemReferralReward);
        }

        public void ShareReferralLink()
        {
            // Both Firebase initialization and a stored login are required, since the login is the
            // input to CreatReferalLink; if either is missing, the method logs an error and
            // returns.
            if (!FireBaseManager.Instance.IsInitialized())
            {
                Debug.LogError("ShareReferralLink: FireBase isn't inited");
                return;
            }
            var login = PlayerPrefsHelper.GetLogin();
            if (string.IsNullOrEmpty(login))
            {
                Debug.LogError("ShareReferralLink: o login");
                return;
            }
            // Shortening is asynchronous, so sharing happens inside the callback; a null result
            // does nothing.
            FireBaseManager.Instance.DynamicLinks.GetShortLinkAsync(FireBaseManager.Instance.DynamicLinks.CreatReferalLink(login), uri =>
            {
                if (uri != null)
                {
                    Debug.LogError("ShareReferralLink: " + uri.Url);
                    Share(uri.Url.ToString());
                }
            });
        }

        public void GetReferralsInfo(UnityAction<ReferralsInfoServiceResponse> cb)
        {
            m_ServicesManager.GetHM().GetReferralsInfo(cb);
        }

        public void RedeemReferralReward(int step, UnityAction<RedeemReferralRewardServiceResponse> cb)
        {
            m_ServicesManager.GetHM().RedeemReferralReward(step, cb);
        }

        private void OnReferralsInfo(ReferralsInfoServiceResponse response)
        {
            if (response.Error == IxvotraErrors.NoError)
            {
                m_ReferralsInfo = response.Info;
            }
        }

        private void OnRedeemReferralReward(RedeemReferralRewardServiceResponse response)
        {
            // Failed redeems leave the cache untouched.
            if (response.Error != IxvotraErrors.NoError) return;

            if (m_ReferralsInfo == null)
            {
                // This must never happen lol?
                Debug.LogError("m_ReferralsInfo is null, you are doing something completly wrong");
                return;
            }

            // The step number from the response selects which cached step is marked redeemed.
            var info = m_ReferralsInfo.GetStepInfo(response.Step);
            info.OnRedeemed();
        }

        private void Share(string url)
        {
            // Shares as text/plain, and the string array lists the target apps offered in the
            // chooser.
            Game.Android.Utils.Share(url, "Play with me!",
                new string[] { "vkontakte", "instagram", "skype", "whatsapp", "twitter", "com.twidroid", "com.handmark.tweetcaster", "thedeck.android", "facebook" },
                "text/plain", "Choose application");
        }

        private ReferralsInfo m_ReferralsInfo;
        private ServicesManager m_ServicesManager;
    }
}
