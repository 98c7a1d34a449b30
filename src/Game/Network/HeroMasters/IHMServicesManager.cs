/*
 * Server calls for account and social-network work: registration, syncing saves or JSON deltas,
 * binding and resolving networks, loading or checking accounts, redeeming codes and referral
 * rewards. Every method that takes a callback defaults it to null, so a caller may send a request
 * without handling its response.
 */
using Game.Utils.Saves;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using Game.Network.HeroMasters;

namespace Game.Network.HeroMasters
{
    public interface IHMServicesManager
    {
        void Registration();
        /// <summary>
        /// Unlike the delta sync below, this call takes no callback at all.
        /// </summary>
        void SyncAcc(string saveId, ISavable obj);
        void SyncAccDelta(string saveId, JObject obj, bool old, UnityAction<SyncAccDeltaServiceResponse> cb = null);
        void RedeemCode(string code, UnityAction<ServiceResponse> cb = null);
        void UnbindNetwork(BasicParams.SocialNetwork network, string id, UnityAction<UnbindNetworkServiceResponse> cb = null);
        void BindNetwork(BasicParams.SocialNetwork network, string id, string key, UnityAction<BindNetworkServiceResponse> cb = null);
        void ResolveNetwork(BasicParams.SocialNetwork network, string id, string key, UnityAction<ResolveServiceResponse> cb = null);
        void LoadAcc(string login, BasicParams.SocialNetwork network, string id, string key, UnityAction<LoadAccServiceResponse> cb = null);
        void ReloadAcc(UnityAction<ReloadAccServiceResponse> cb = null);
        void CheckAcc(long ctx, UnityAction<CheckAccServiceResponse> cb = null);
        void RedeemReferralReward(int step, UnityAction<RedeemReferralRewardServiceResponse> cb = null);
        void GetReferralsInfo(UnityAction<ReferralsInfoServiceResponse> cb = null);
    }
}
