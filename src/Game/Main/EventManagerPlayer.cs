/*
 * Holds one private multicast delegate for each player notification and gives each three public
 * methods: a raise method that calls every subscribed listener, and Add/Remove methods that
 * combine a callback into or out of that delegate with += and -=. Publishers call the raise method
 * with the new data. Subscribers register through the Add method and should call the matching
 * Remove method when they stop listening, since the delegate keeps a reference to each callback's
 * target. Listeners run synchronously on the caller's thread, in the order they were added, and a
 * raise with no subscribers does nothing. The two product purchase raisers also pass on to the
 * generic bundle notification after their own listeners run.
 */
using Game.Events;
using Game.Network;
using Game.Network.HeroMasters;
using UnityEngine.Events;
namespace Game.Main
{
    /// <summary>
    /// Inherits from EventManagerQuests, so one instance carries both the inherited notifications
    /// and the player notifications declared here. Every member here is an instance member, so
    /// publishers and subscribers must use the same instance to reach each other.
    /// </summary>
    public class EventManagerPlayer : EventManagerQuests
    {

        #region EVENTS
        /// <summary>
        /// Custom delegate type for resource changes. deltaValue is passed through unchanged, so a
        /// publisher calling ResourcesChanged(type, info, -50) hands -50 to each listener along
        /// with the resource type and the player.
        /// </summary>
        public delegate void OnResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue);
        /// <summary>
        /// Delegate type used for experience updates raised by PlayerEarnExperience. Listeners must
        /// match this exact type, because a UnityAction&lt;PlayerInfo, int&gt; is a different
        /// delegate type and cannot be passed to the Add method.
        /// </summary>
        public delegate void PlayerUpdateWithDelta(PlayerInfo pInfo, int deltaValue);
        /// <summary>
        /// Delegate type for level changes. The third int reaches listeners as timeSec and is
        /// filled from the time argument of PlayerLevelUp.
        /// </summary>
        public delegate void PlayerUpdateWithDeltaAndTime(PlayerInfo pInfo, int deltaValue, int timeSec);

        #region LISTENS STAFF

        /// <summary>
        /// Backing multicast delegates, one per notification. Each starts null, becomes non-null
        /// after its first Add, and returns to null once every added callback has been removed,
        /// which is why each raise method checks for null before invoking.
        /// </summary>
        UnityAction<PlayerInfo> m_PlayerWasLoaded;
        UnityAction<PlayerInfo> m_PlayerPlanetWasChanged;
        UnityAction<PlayerInfo> m_PlayerPlanetLevelWasChanged;
        UnityAction<PlayerInfo> m_PlayerNameChanged;
        UnityAction<PlayerInfo> m_PlayerReadyToLevelUp;
        UnityAction<ShopParameters.Bundle> m_BundleWasBought;
        UnityAction<ShopParameters.BundleInApps, PlayerInfo> m_ProductWasBought;
        UnityAction<ShopParameters.Bundle, PlayerInfo> m_ProductWasBought2;
        UnityAction<ShopParameters.BundleInApps, PlayerInfo, string> m_PurchaseFailedValidation;
        UnityAction<ShopParameters.BundleInApps, PlayerInfo> m_PurchaseValidated;
        UnityAction<PlayerInfo> m_PlayerGameEventsChanged;
        UnityAction<PlayerInfo, PlayerEvent> m_PlayerGameEventStarted;
        UnityAction<PlayerInfo, PlayerEvent> m_PlayerGameEventEnded;
        UnityAction<PlayerInfo, PlayerEvent> m_PlayerDailyEventRewardClaimed;
        UnityAction<PlayerInfo, OnLoginResourcesEvent> m_PlayerOnLoginResourcesEventRewardClaimed;
        UnityAction<PlayerInfo, OnLoginItemsEvent> m_PlayerOnLoginItemsEventRewardClaimed;
        UnityAction<PlayerInfo, ScoresEvent, int> m_ScoreEventRewardWasClaimed;
        /// <summary>
        /// The long-valued fields carry time values exactly as the publisher supplies them; nothing
        /// here converts units or validates them.
        /// </summary>
        UnityAction<long> m_LastEnergyTimeChanged;
        UnityAction<int> m_ExtentionsBought;
        UnityAction<long> m_RegistrationTimeChanged;
        UnityAction<long> m_LastUpdateTimeChanged;
        UnityAction<long> m_AccumulatedTimeMistakeChanged;
        /// <summary>
        /// The chance fields pass floats or arrays straight through. For the array variants every
        /// listener receives the same array instance the publisher passed, so a listener that
        /// writes into it changes what later listeners and the caller see.
        /// </summary>
        UnityAction<float> m_MonsterChanceChanged;
        UnityAction<int[]> m_ResourcesChancesChanged;
        UnityAction<float> m_RuneChanceChanged;
        UnityAction<float[]> m_RuneUpgradeChancesChanged;
        UnityAction<float[]> m_RuneGradeChancesChanged;
        UnityAction<float[]> m_RuneQualityChancesChanged;
        UnityAction<float> m_AwakenedChanceChanged;
        UnityAction<float[]> m_SummonChances1Changed;
        UnityAction<float[]> m_SummonChances2Changed;
        UnityAction<float[]> m_SummonChances3Changed;
        UnityAction<PlayerInfo> m_PlayerBoughtSlotsExpansion;

        /// <summary>
        /// These three use the custom delegate types declared above rather than UnityAction, so
        /// their Add and Remove methods accept only those types.
        /// </summary>
        PlayerUpdateWithDelta m_PlayerUpdateExpWithDelta;
        PlayerUpdateWithDeltaAndTime m_PlayerUpdateLevelWithDelta;
        UnityAction<PlayerInfo> m_PlayerCompletedTutorial;
        OnResourcesChanged m_OnResourcesChanged;
        /// <summary>
        /// Connect and disconnect share a signature but have separate fields, so a listener that
        /// cares about both must be added to each.
        /// </summary>
        UnityAction<PlayerInfo, BindNetworkServiceResponse> m_SocialNetworkWasConnected;
        UnityAction<PlayerInfo, BindNetworkServiceResponse> m_SocialNetworkWasDisconnected;
        UnityAction<PlayerInfo> m_TeldeTorWasConnected;
        #endregion
        #region EVENTS INVOKERS

        /// <summary>
        /// Calls each listener added through AddPlayerGameEventsChangedListener with the given
        /// info. With no listeners the null check turns this into a no-op instead of a
        /// NullReferenceException.
        /// </summary>
        public void PlayerGameEventsChanged(PlayerInfo info)
        {
            if (m_PlayerGameEventsChanged != null)
                m_PlayerGameEventsChanged(info);
        }

        /// <summary>
        /// Adding the same callback twice subscribes it twice, so it then runs twice per raise
        /// until it is removed twice.
        /// </summary>
        public void AddPlayerGameEventsChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerGameEventsChanged += cb;
        }

        /// <summary>
        /// Removing takes out the last matching occurrence and does nothing if the callback was
        /// never added. A lambda can be removed only by passing the same delegate instance that was
        /// added, not a new lambda with the same body.
        /// </summary>
        public void RemovePlayerGameEventsChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerGameEventsChanged -= cb;
        }


        /// <summary>
        /// Passes both the player and the specific PlayerEvent that started. If one listener
        /// throws, the listeners after it do not run and the exception propagates to this method's
        /// caller.
        /// </summary>
        public void PlayerGameEventStarted(PlayerInfo info, PlayerEvent ev)
        {
            if (m_PlayerGameEventStarted != null)
                m_PlayerGameEventStarted(info, ev);
        }

        public void AddPlayerGameEventStartedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerGameEventStarted += cb;
        }

        public void RemovePlayerGameEventStartedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerGameEventStarted -= cb;
        }


        /// <summary>
        /// Counterpart of PlayerGameEventStarted with its own field, so subscribing to starts does
        /// not deliver ends.
        /// </summary>
        public void PlayerGameEventEnded(PlayerInfo info, PlayerEvent ev)
        {
            if (m_PlayerGameEventEnded != null)
                m_PlayerGameEventEnded(info, ev);
        }

        public void AddPlayerGameEventEndedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerGameEventEnded += cb;
        }

        public void RemovePlayerGameEventEndedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerGameEventEnded -= cb;
        }

        /// <summary>
        /// Shares the UnityAction&lt;PlayerInfo, PlayerEvent&gt; signature with the start and end
        /// events but uses its own field, so these three notifications never reach each other's
        /// listeners.
        /// </summary>
        public void PlayerDailyEventRewardClaimed(PlayerInfo info, PlayerEvent ev)
        {
            if (m_PlayerDailyEventRewardClaimed != null)
                m_PlayerDailyEventRewardClaimed(info, ev);
        }

        public void AddPlayerDailyEventRewardClaimedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerDailyEventRewardClaimed += cb;
        }

        public void RemovePlayerDailyEventRewardClaimedListener(UnityAction<PlayerInfo, PlayerEvent> cb)
        {
            m_PlayerDailyEventRewardClaimed -= cb;
        }
        /// <summary>
        /// index is forwarded untouched and is not checked against anything in ev, so listeners
        /// that use it to look up data in the event must validate it themselves.
        /// </summary>
        public void ScoreEventRewardWasClaimed(PlayerInfo info, ScoresEvent ev, int index)
        {
            if (m_ScoreEventRewardWasClaimed != null)
                m_ScoreEventRewardWasClaimed(info, ev, index);
        }

        public void AddScoreEventRewardWasClaimedListener(UnityAction<PlayerInfo, ScoresEvent, int> cb)
        {
            m_ScoreEventRewardWasClaimed += cb;
        }

        public void RemoveScoreEventRewardWasClaimedListener(UnityAction<PlayerInfo, ScoresEvent, int> cb)
        {
            m_ScoreEventRewardWasClaimed -= cb;
        }

        /// <summary>
        /// Game.Events.OnLoginResourcesEvent is the same type the field names as
        /// OnLoginResourcesEvent through the Game.Events using directive; the fully qualified form
        /// changes nothing.
        /// </summary>
        public void PlayerOnLoginResourcesEventRewardClaimed(PlayerInfo info, Game.Events.OnLoginResourcesEvent ev)
        {
            if (m_PlayerOnLoginResourcesEventRewardClaimed != null)
                m_PlayerOnLoginResourcesEventRewardClaimed(info, ev);
        }

        public void AddPlayerOnLoginResourcesEventRewardClaimedListener(UnityAction<PlayerInfo, Game.Events.OnLoginResourcesEvent> cb)
        {
            m_PlayerOnLoginResourcesEventRewardClaimed += cb;
        }

        public void RemovePlayerOnLoginResourcesEventRewardClaimedListener(UnityAction<PlayerInfo, Game.Events.OnLoginResourcesEvent> cb)
        {
            m_PlayerOnLoginResourcesEventRewardClaimed -= cb;
        }

        /// <summary>
        /// Same raise pattern as the login resources claim, but for OnLoginItemsEvent and its own
        /// listener field.
        /// </summary>
        public void PlayerOnLoginItemsEventRewardClaimed(PlayerInfo info, Game.Events.OnLoginItemsEvent ev)
        {
            if (m_PlayerOnLoginItemsEventRewardClaimed != null)
                m_PlayerOnLoginItemsEventRewardClaimed(info, ev);
        }

        public void AddPlayerOnLoginItemsEventRewardClaimedListener(UnityAction<PlayerInfo, Game.Events.OnLoginItemsEvent> cb)
        {
            m_PlayerOnLoginItemsEventRewardClaimed += cb;
        }

        public void RemovePlayerOnLoginItemsEventRewardClaimedListener(UnityAction<PlayerInfo, Game.Events.OnLoginItemsEvent> cb)
        {
            m_PlayerOnLoginItemsEventRewardClaimed -= cb;
        }

        /// <summary>
        /// Delegates do not replay past calls, so a listener added after this runs never hears
        /// about the earlier load. Anything that needs the loaded player must subscribe before the
        /// publisher calls this.
        /// </summary>
        public void PlayerWasLoaded(PlayerInfo pInfo)
        {
            if (m_PlayerWasLoaded != null)
                m_PlayerWasLoaded(pInfo);
        }

        public void AddPlayerWasLoadedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerWasLoaded += cb;
        }

        public void RemovePlayerWasLoadedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerWasLoaded -= cb;
        }

        /// <summary>
        /// Forwards the time value to m_LastEnergyTimeChanged listeners. Registration, last update
        /// and accumulated time below follow the same pattern, each with its own field.
        /// </summary>
        public void LastEnergyTimeChanged(long time)
        {
            if (m_LastEnergyTimeChanged != null)
                m_LastEnergyTimeChanged(time);
        }

        public void AddLastEnergyTimeChangedListener(UnityAction<long> cb)
        {
            m_LastEnergyTimeChanged += cb;
        }

        public void RemoveLastEnergyTimeChangedListener(UnityAction<long> cb)
        {
            m_LastEnergyTimeChanged -= cb;
        }

        public void RegistrationTimeChanged(long time)
        {
            if (m_RegistrationTimeChanged != null)
                m_RegistrationTimeChanged(time);
        }

        public void AddRegistrationTimeChangedListener(UnityAction<long> cb)
        {
            m_RegistrationTimeChanged += cb;
        }

        public void RemoveRegistrationTimeChangedListener(UnityAction<long> cb)
        {
            m_RegistrationTimeChanged -= cb;
        }

        public void LastUpdateTimeChanged(long time)
        {
            if (m_LastUpdateTimeChanged != null)
                m_LastUpdateTimeChanged(time);
        }

        public void AddLastUpdateTimeChangedListener(UnityAction<long> cb)
        {
            m_LastUpdateTimeChanged += cb;
        }

        public void RemoveLastUpdateTimeChangedListener(UnityAction<long> cb)
        {
            m_LastUpdateTimeChanged -= cb;
        }


        public void AccumulatedTimeMistakeChanged(long time)
        {
            if (m_AccumulatedTimeMistakeChanged != null)
                m_AccumulatedTimeMistakeChanged(time);
        }

        public void AddAccumulatedTimeMistakeChangedListener(UnityAction<long> cb)
        {
            m_AccumulatedTimeMistakeChanged += cb;
        }

        public void RemoveAccumulatedTimeMistakeChangedListener(UnityAction<long> cb)
        {
            m_AccumulatedTimeMistakeChanged -= cb;
        }


        /// <summary>
        /// ext is forwarded as an int exactly as given.
        /// </summary>
        public void ExtentionsBought(int ext)
        {
            if (m_ExtentionsBought != null)
                m_ExtentionsBought(ext);
        }

        public void AddExtentionsBoughtListener(UnityAction<int> cb)
        {
            m_ExtentionsBought += cb;
        }

        public void RemoveExtentionsBoughtListener(UnityAction<int> cb)
        {
            m_ExtentionsBought -= cb;
        }

        /// <summary>
        /// Raises m_PlayerPlanetWasChanged. Its subscribe methods carry a Player prefix that this
        /// raiser lacks, so match them by field rather than by name.
        /// </summary>
        public void PlanetWasChanged(PlayerInfo pInfo)
        {
            if (m_PlayerPlanetWasChanged != null)
                m_PlayerPlanetWasChanged(pInfo);
        }

        public void AddPlayerPlanetWasChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerPlanetWasChanged += cb;
        }

        public void RemovePlayerPlanetWasChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerPlanetWasChanged -= cb;
        }

        /// <summary>
        /// Raises m_PlayerPlanetLevelWasChanged; the Add/Remove pair for it is
        /// AddPlayerPlanetLevelWasChangedListener and RemovePlayerPlanetLevelWasChangedListener.
        /// </summary>
        public void PlanetLevelWasChanged(PlayerInfo pInfo)
        {
            if (m_PlayerPlanetLevelWasChanged != null)
                m_PlayerPlanetLevelWasChanged(pInfo);
        }

        public void AddPlayerPlanetLevelWasChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerPlanetLevelWasChanged += cb;
        }

        public void RemovePlayerPlanetLevelWasChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerPlanetLevelWasChanged -= cb;
        }

        /// <summary>
        /// The matching subscribe methods are AddBoughtSlotsExpansionListener and
        /// RemoveBoughtSlotsExpansionListener, which drop the Player prefix used here.
        /// </summary>
        public void PlayerBoughtSlotsExpansion(PlayerInfo pInfo)
        {
            if (m_PlayerBoughtSlotsExpansion != null)
                m_PlayerBoughtSlotsExpansion(pInfo);
        }

        public void AddBoughtSlotsExpansionListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerBoughtSlotsExpansion += cb;
        }

        public void RemoveBoughtSlotsExpansionListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerBoughtSlotsExpansion -= cb;
        }

        public void PlayerNameChanged(PlayerInfo pInfo)
        {
            if (m_PlayerNameChanged != null)
                m_PlayerNameChanged(pInfo);
        }

        public void AddPlayerNameChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerNameChanged += cb;
        }

        public void RemovePlayerNameChangedListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerNameChanged -= cb;
        }

        /// <summary>
        /// Only notifies listeners; no level state is read or changed here.
        /// </summary>
        public void PlayerReadyToLevelUp(PlayerInfo pInfo)
        {
            if (m_PlayerReadyToLevelUp != null)
                m_PlayerReadyToLevelUp(pInfo);
        }

        public void AddPlayerReadyToLevelUpListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerReadyToLevelUp += cb;
        }

        public void RemovePlayerReadyToLevelUpListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerReadyToLevelUp -= cb;
        }

        /// <summary>
        /// Raises m_PlayerCompletedTutorial with the given player and nothing else.
        /// </summary>
        public void PlayerCompletedTutorial(PlayerInfo pInfo)
        {
            if (m_PlayerCompletedTutorial != null)
                m_PlayerCompletedTutorial(pInfo);
        }

        public void AddPlayerCompletedTutorialListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerCompletedTutorial += cb;
        }

        public void RemovePlayerCompletedTutorialListener(UnityAction<PlayerInfo> cb)
        {
            m_PlayerCompletedTutorial -= cb;
        }

        /// <summary>
        /// Raises m_PlayerUpdateExpWithDelta. The matching subscribe methods are
        /// AddPlayerUpdateExperienceListener and RemovePlayerUpdateExperienceListener.
        /// </summary>
        public void PlayerEarnExperience(PlayerInfo pInfo, int deltaExp)
        {
            if (m_PlayerUpdateExpWithDelta != null)
                m_PlayerUpdateExpWithDelta(pInfo, deltaExp);
        }

        /// <summary>
        /// Accepts only PlayerUpdateWithDelta, so a lambda passed here is converted to that
        /// delegate type.
        /// </summary>
        public void AddPlayerUpdateExperienceListener(PlayerUpdateWithDelta cb)
        {
            m_PlayerUpdateExpWithDelta += cb;
        }

        public void RemovePlayerUpdateExperienceListener(PlayerUpdateWithDelta cb)
        {
            m_PlayerUpdateExpWithDelta -= cb;
        }

        /// <summary>
        /// Raises m_PlayerUpdateLevelWithDelta and passes time through as the delegate's timeSec.
        /// Subscribe with AddPlayerLevelUpListener and unsubscribe with RemoveLevelUpListener, the
        /// two methods that share this field.
        /// </summary>
        public void PlayerLevelUp(PlayerInfo pInfo, int deltaLevel, int time)
        {
            if (m_PlayerUpdateLevelWithDelta != null)
                m_PlayerUpdateLevelWithDelta(pInfo, deltaLevel, time);
        }

        public void AddPlayerLevelUpListener(PlayerUpdateWithDeltaAndTime cb)
        {
            m_PlayerUpdateLevelWithDelta += cb;
        }

        public void RemoveLevelUpListener(PlayerUpdateWithDeltaAndTime cb)
        {
            m_PlayerUpdateLevelWithDelta -= cb;
        }

        /// <summary>
        /// Argument order follows the OnResourcesChanged delegate: resource type first, then
        /// player, then delta.
        /// </summary>
        public void ResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            if (m_OnResourcesChanged != null)
                m_OnResourcesChanged(type, pInfo, deltaValue);
        }

        public void AddResourcesChangedListener(OnResourcesChanged cb)
        {
            m_OnResourcesChanged += cb;
        }

        public void RemoveResourcesChangedListener(OnResourcesChanged cb)
        {
            m_OnResourcesChanged -= cb;
        }

        /// <summary>
        /// Called directly by callers and also by both product purchase methods, so a listener here
        /// hears every bundle purchase that passes through this class, whichever product path
        /// raised it.
        /// </summary>
        public void BundleWasBought(ShopParameters.Bundle bundle)
        {
            if (m_BundleWasBought != null)
                m_BundleWasBought(bundle);
        }

        public void AddBundleWasBoughtListener(UnityAction<ShopParameters.Bundle> cb)
        {
            m_BundleWasBought += cb;
        }

        public void RemoveBundleWasBoughtListener(UnityAction<ShopParameters.Bundle> cb)
        {
            m_BundleWasBought -= cb;
        }

        /// <summary>
        /// Raises the in-app product listeners first, then BundleWasBought with the same object as
        /// a ShopParameters.Bundle. Within one call, product listeners therefore run before bundle
        /// listeners, and if a product listener throws, BundleWasBought is never reached.
        /// </summary>
        public void ProductWasBought(ShopParameters.BundleInApps bundle, PlayerInfo info)
        {
            if (m_ProductWasBought != null)
                m_ProductWasBought(bundle, info);

            // Sits outside the null check, so bundle listeners are notified even when no product
            // listener is subscribed.
            BundleWasBought(bundle);
        }

        public void AddProductWasBoughtListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo> cb)
        {
            m_ProductWasBought += cb;
        }

        public void RemoveProductWasBoughtListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo> cb)
        {
            m_ProductWasBought -= cb;
        }

        /// <summary>
        /// Same two-step order as ProductWasBought, but for a plain ShopParameters.Bundle and with
        /// its own listener field. A listener added to both product events hears only the one that
        /// was raised.
        /// </summary>
        public void ProductWasBought2(ShopParameters.Bundle bundle, PlayerInfo info)
        {
            if (m_ProductWasBought2 != null)
                m_ProductWasBought2(bundle, info);

            BundleWasBought(bundle);
        }

        public void AddProductWasBought2Listener(UnityAction<ShopParameters.Bundle, PlayerInfo> cb)
        {
            m_ProductWasBought2 += cb;
        }

        public void RemoveProductWasBought2Listener(UnityAction<ShopParameters.Bundle, PlayerInfo> cb)
        {
            m_ProductWasBought2 -= cb;
        }

        /// <summary>
        /// err is forwarded as given, including null or empty. Unlike the product purchase methods,
        /// a validation result does not also raise BundleWasBought.
        /// </summary>
        public void PurhaseFailedValidation(ShopParameters.BundleInApps bundle, PlayerInfo info, string err)
        {
            if (m_PurchaseFailedValidation != null)
                m_PurchaseFailedValidation(bundle, info, err);
        }

        public void AddPurhaseFailedValidationListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo, string> cb)
        {
            m_PurchaseFailedValidation += cb;
        }

        public void RemovePurhaseFailedValidationListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo, string> cb)
        {
            m_PurchaseFailedValidation -= cb;
        }

        /// <summary>
        /// Only m_PurchaseValidated listeners run. Bundle listeners are reached only through the
        /// product purchase methods or a direct BundleWasBought call.
        /// </summary>
        public void PurhaseValidated(ShopParameters.BundleInApps bundle, PlayerInfo info)
        {
            if (m_PurchaseValidated != null)
                m_PurchaseValidated(bundle, info);
        }

        public void AddPurhaseValidatedListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo> cb)
        {
            m_PurchaseValidated += cb;
        }

        public void RemovePurhaseValidatedListener(UnityAction<ShopParameters.BundleInApps, PlayerInfo> cb)
        {
            m_PurchaseValidated -= cb;
        }

        /// <summary>
        /// Passes the BindNetworkServiceResponse unchanged to each connected listener.
        /// </summary>
        public void OnSocialNetworkConnected(PlayerInfo playerInfo, BindNetworkServiceResponse response)
        {
            if (m_SocialNetworkWasConnected != null)
                m_SocialNetworkWasConnected(playerInfo, response);
        }

        public void AddSocialNetworkConnectedListener(UnityAction<PlayerInfo, BindNetworkServiceResponse> cb)
        {
            m_SocialNetworkWasConnected += cb;
        }

        public void RemoveSocialNetworkConnectedListener(UnityAction<PlayerInfo, BindNetworkServiceResponse> cb)
        {
            m_SocialNetworkWasConnected -= cb;
        }

        /// <summary>
        /// A single-argument notification with its own field, independent of the social network
        /// connect and disconnect events.
        /// </summary>
        public void OnTeldeTorConnected(PlayerInfo playerInfo)
        {
            if (m_TeldeTorWasConnected != null)
                m_TeldeTorWasConnected(playerInfo);
        }

        public void AddTeldeTorConnectedListener(UnityAction<PlayerInfo> cb)
        {
            m_TeldeTorWasConnected += cb;
        }

        public void RemoveTeldeTorConnectedListener(UnityAction<PlayerInfo> cb)
        {
            m_TeldeTorWasConnected -= cb;
        }

        /// <summary>
        /// Takes the same BindNetworkServiceResponse type as the connect event, here named network.
        /// Subscribe through AddSocialNetworkDisonnectedListener and
        /// RemoveSocialNetworkDisonnectedListener.
        /// </summary>
        public void OnSocialNetworkDisonnected(PlayerInfo playerInfo, BindNetworkServiceResponse network)
        {
            if (m_SocialNetworkWasDisconnected != null)
                m_SocialNetworkWasDisconnected(playerInfo, network);
        }

        public void AddSocialNetworkDisonnectedListener(UnityAction<PlayerInfo, BindNetworkServiceResponse> cb)
        {
            m_SocialNetworkWasDisconnected += cb;
        }

        public void RemoveSocialNetworkDisonnectedListener(UnityAction<PlayerInfo, BindNetworkServiceResponse> cb)
        {
            m_SocialNetworkWasDisconnected -= cb;
        }
        #endregion

        #region APRIL UPGRADES
        /// <summary>
        /// The chance notifications from here on use the same raise-if-subscribed pattern. Values
        /// pass straight through with no clamping, so a listener that expects a range such as 0 to
        /// 1 must check it itself.
        /// </summary>
        public void MonsterChanceChanged(float chance)
        {
            if (m_MonsterChanceChanged != null)
                m_MonsterChanceChanged(chance);
        }

        public void AddMonsterChanceChangedListener(UnityAction<float> cb)
        {
            m_MonsterChanceChanged += cb;
        }

        public void RemoveMonsterChanceChangedListener(UnityAction<float> cb)
        {
            m_MonsterChanceChanged -= cb;
        }

        /// <summary>
        /// Takes an int[] rather than floats. The array itself is handed over, not a copy, and a
        /// null array reaches listeners as null.
        /// </summary>
        public void ResourcesChancesChanged(int[] chances)
        {
            if (m_ResourcesChancesChanged != null)
                m_ResourcesChancesChanged(chances);
        }

        public void AddResourcesChancesChangedListener(UnityAction<int[]> cb)
        {
            m_ResourcesChancesChanged += cb;
        }

        public void RemoveResourcesChancesChangedListener(UnityAction<int[]> cb)
        {
            m_ResourcesChancesChanged -= cb;
        }

        /// <summary>
        /// Single float, forwarded as given, like MonsterChanceChanged.
        /// </summary>
        public void RuneChanceChanged(float chance)
        {
            if (m_RuneChanceChanged != null)
                m_RuneChanceChanged(chance);
        }

        public void AddRuneChanceChangedListener(UnityAction<float> cb)
        {
            m_RuneChanceChanged += cb;
        }

        public void RemoveRuneChanceChangedListener(UnityAction<float> cb)
        {
            m_RuneChanceChanged -= cb;
        }

        /// <summary>
        /// Forwards the array instance. RuneGradeChancesChanged and RuneQualityChancesChanged below
        /// behave the same way with their own fields.
        /// </summary>
        public void RuneUpgradeChancesChanged(float[] chances)
        {
            if (m_RuneUpgradeChancesChanged != null)
                m_RuneUpgradeChancesChanged(chances);
        }

        public void AddRuneUpgradeChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneUpgradeChancesChanged += cb;
        }

        public void RemoveRuneUpgradeChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneUpgradeChancesChanged -= cb;
        }

        public void RuneGradeChancesChanged(float[] chances)
        {
            if (m_RuneGradeChancesChanged != null)
                m_RuneGradeChancesChanged(chances);
        }

        public void AddRuneGradeChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneGradeChancesChanged += cb;
        }

        public void RemoveRuneGradeChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneGradeChancesChanged -= cb;
        }

        public void RuneQualityChancesChanged(float[] chances)
        {
            if (m_RuneQualityChancesChanged != null)
                m_RuneQualityChancesChanged(chances);
        }

        public void AddRuneQualityChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneQualityChancesChanged += cb;
        }

        public void RemoveRuneQualityChancesChangedListener(UnityAction<float[]> cb)
        {
            m_RuneQualityChancesChanged -= cb;
        }

        /// <summary>
        /// A single float forwarded to m_AwakenedChanceChanged listeners only.
        /// </summary>
        public void AwakenedChanceChanged(float chance)
        {
            if (m_AwakenedChanceChanged != null)
                m_AwakenedChanceChanged(chance);
        }

        public void AddAwakenedChanceChangedListener(UnityAction<float> cb)
        {
            m_AwakenedChanceChanged += cb;
        }

        public void RemoveAwakenedChanceChangedListener(UnityAction<float> cb)
        {
            m_AwakenedChanceChanged -= cb;
        }


        /// <summary>
        /// The three summon chance notifications are separate fields. Raising SummonChances1Changed
        /// does not reach SummonChances2 or SummonChances3 listeners, so subscribe to each numbered
        /// event you need.
        /// </summary>
        public void SummonChances1Changed(float[] chances)
        {
            if (m_SummonChances1Changed != null)
                m_SummonChances1Changed(chances);
        }

        public void AddSummonChances1ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances1Changed += cb;
        }

        public void RemoveSummonChances1ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances1Changed -= cb;
        }

        public void SummonChances2Changed(float[] chances)
        {
            if (m_SummonChances2Changed != null)
                m_SummonChances2Changed(chances);
        }

        public void AddSummonChances2ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances2Changed += cb;
        }

        public void RemoveSummonChances2ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances2Changed -= cb;
        }


        /// <summary>
        /// Last of the numbered summon notifications; it forwards its array to
        /// m_SummonChances3Changed only.
        /// </summary>
        public void SummonChances3Changed(float[] chances)
        {
            if (m_SummonChances3Changed != null)
                m_SummonChances3Changed(chances);
        }

        public void AddSummonChances3ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances3Changed += cb;
        }

        public void RemoveSummonChances3ChangedListener(UnityAction<float[]> cb)
        {
            m_SummonChances3Changed -= cb;
        }
        #endregion
        #endregion

    }
}
