using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

using Game.Network;
using Game.Network.Teldetor;
using static Game.Network.Loader;
using static Game.Network.Loader.Versions;
using Game.Network.HeroMasters;


namespace Game.Main {
	public class EventManager : EventManagerMonsters {
		public PlayerInfo 										m_PlayerInfo;
		
		// ==============================================
		// APP BROADCASTS
		// ==============================================

		UnityAction<RegistrationServiceResponse>            	m_OnRegistered;						// broadcast that network registration response arrived
		UnityAction<TeldetorRegistrationServiceResponse>			m_OnTeldetorRegistered;				// broadcast that web service registration response arrived
		UnityAction<GetChatPasswordServiceResponse>				m_OnGotChatPassword;				// broadcast that web service get chat password response arrived
		UnityAction<AuthServiceResponse>            			m_OnAuth;							// broadcast that network authorization response arrived
		UnityAction<TeldetorAuthServiceResponse>            		m_OnTeldetorAuth;					// broadcast that web service authorization response arrived
		UnityAction                                 			m_OnSync;							// broadcast that network sync response arrived
		UnityAction                                 			m_OnWrongContext;					// broadcast that a wrong context message arrived
		UnityAction<BindNetworkServiceResponse>         		m_OnBoundNetwork;					// broadcast that bind network response arrived
		UnityAction<UnbindNetworkServiceResponse>         		m_OnUnboundNetwork;					// broadcast that unbind network response arrived
		UnityAction<ResolveServiceResponse>         			m_OnResolveNetwork;					// broadcast that resolve network response arrived
		
		UnityAction<LoadAccServiceResponse>						m_OnLoadAcc;						// broadcast that loadacc response arrived
		UnityAction<ReloadAccServiceResponse>					m_OnReloadAcc;						// broadcast that reload response arrived
		UnityAction<RedeemCodeServiceResponse>					m_OnCodeRedeemed;					// broadcast that redeem code response arrived
		UnityAction<CheckAccServiceResponse>					m_OnCheckAcc;						// broadcast that check response arrived
		UnityAction<ReferralsInfoServiceResponse>				m_OnReferralsInfo;					// broadcast that referrals info response arrived
		UnityAction<RedeemReferralRewardServiceResponse>		m_OnRedeemReferralsReward;			// broadcast that redeem referral response arrived
		UnityAction<SyncAccDeltaServiceResponse>				m_OnSyncAccDelta;					// broadcast that sync acc delta info response arrived
        UnityAction<string, List<ShopParameters.Product>, PlayerInfo>	m_OnCodeRedeemedSuccessfully;		// broadcast that redeem code succesful and here are products for it

		UnityAction 											m_OnListsLoaded;					// broadcast that global lists have been loaded succesfully
		UnityAction<bool> 										m_UpdateAvailable;					// broadcast that an update is available
		UnityAction<long> 										m_OnContextUpdated;					// callback for when we get an update to our context id
		UnityAction<VersionState>								m_OnVersionChecked;					// callback for when we got answer from the verison check
		UnityAction<ListType, object>							m_OnListLoaded;						// callback for when we are notified that a list has been loaded 
		UnityAction<MonoBehaviour, SystemLanguage> 				m_LanguageChanged;					// callback when language has been changed
		UnityAction<string, string, int> 						m_StatChanged2;						// callback for when we change stat
		UnityAction<string, int> 								m_StatChanged1;						// callback for when we change stat
		UnityAction												m_OnFirebaseInitialized;			// callback for firebase initialized
		UnityAction<string>										m_OnDynamicLinkReceived;			// callback for dynamic link received

		UnityAction<DungeonsManager.DungeonLevel>				m_StoryCompleteTheFirstTime;		// callback for when we complete the first levels of a story dungeon

		UnityAction<PlayerInfo>									m_OnArenaStarted;					// callback for when we started a arena battle
		public delegate void 									ArenaOver(int victoryTeam, PlayerInfo info, bool gaveUp, int duration, int currXSpeed);		// callback for when we finish a arena battle
		private ArenaOver										m_OnArenaOver;						// callback for when we finish a arena battle

		UnityAction<PlayerInfo>									m_OnOpenFAQ;						// event when user wants to open the faq
		UnityAction<PlayerInfo>									m_OnOpenAllHeroes;					// event when user wants to open all the heroes
		UnityAction<PlayerInfo>									m_OnOpenInviteFriend;				// event when user tries to open invite friend section


		// ==============================================
		// CALLBACK DELEGATES FOR MONSTERS
		// ==============================================
		public delegate void									OnMonsterUpdate(PlayerInfo info);						// callback function for when the monsters of our player are refreshed	
		private OnMonsterUpdate 								m_OnMonsterUpdate;										// event for when our monsters are updated


		// ==============================================
		// BATTLE VARIABLES / CALLBACKS
		// ==============================================
		public delegate void									MatchOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed);		// callback for when a match is over
		public delegate void									DungeonEnter(DungeonsManager.DungeonLevel level, PlayerInfo info);		// callback for when we enter a dungeon
		private UnityAction<GameManager.GameMode> 				m_OnGameModeChangeClbck;								// callback called at game mode change
		private MatchOver 										m_MatchOver;											// event for when a game match is over
		private DungeonEnter									m_DungeonEnter;											// event for when a we enter a dungeon


		// ==============================================
		// DAY AUTO-RESET EVENTS
		// ==============================================
		private UnityAction<int>								m_DayChanged;											// event for when the day changes. Get as param the new day

        
        /// <summary>
        /// called when all our game lists have been loaded
        /// </summary>
        public void OnListsLoaded() {
            if ( m_OnListsLoaded != null ) {
                m_OnListsLoaded();
            }
        }

        public void OnListLoaded( ListType t, object obj )
        {
            if ( m_OnListLoaded != null )
                m_OnListLoaded( t, obj );
        }

        /// <summary>
        /// Adds a callback
        /// </summary>
        public void AddListsLoadedListener( UnityAction cb )
        {
            m_OnListsLoaded += cb;
        }

        /// <summary>
        /// Removes a callback
        /// </summary>
        public void RemoveListsLoadedListener( UnityAction cb )
        {
            m_OnListsLoaded -= cb;
        }

		/// <summary>
		/// called when our network registration response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnRegistered(RegistrationServiceResponse response) {
			if ( m_OnRegistered != null ) {
				m_OnRegistered(response);
			}
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveRegisteredListener( UnityAction<RegistrationServiceResponse> cb) {
			m_OnRegistered -= cb;
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddRegisteredListener( UnityAction<RegistrationServiceResponse> cb) {
			m_OnRegistered += cb;
		}

		/// <summary>
		/// called when our web service registration response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnTeldetorRegistered(TeldetorRegistrationServiceResponse response) {
			if ( m_OnTeldetorRegistered != null ) {
				m_OnTeldetorRegistered(response);
			}
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveTeldetorRegisteredListener( UnityAction<TeldetorRegistrationServiceResponse> cb) {
			m_OnTeldetorRegistered -= cb;
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddTeldetorRegisteredListener( UnityAction<TeldetorRegistrationServiceResponse> cb) {
			m_OnTeldetorRegistered += cb;
		}

		/// <summary>
		/// called when our web service get chat password gets the answer
		/// </summary>
		/// <param name="response"></param>
		public void OnGotChatPassword(GetChatPasswordServiceResponse response) {
			if ( m_OnGotChatPassword != null ) {
				m_OnGotChatPassword(response);
			}
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveOnGotChatPasswordListener( UnityAction<GetChatPasswordServiceResponse> cb) {
			m_OnGotChatPassword -= cb;
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddOnGotChatPasswordListener( UnityAction<GetChatPasswordServiceResponse> cb) {
			m_OnGotChatPassword += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveAuthListener( UnityAction<AuthServiceResponse> cb) {
			m_OnAuth -= cb;
		}

		/// <summary>
		/// called when our network authorization response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnAuth(AuthServiceResponse response) {
			if ( m_OnAuth != null ) {
				m_OnAuth(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddAuthListener( UnityAction<AuthServiceResponse> cb) {
			m_OnAuth += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveTeldetorAuthListener( UnityAction<TeldetorAuthServiceResponse> cb) {
			m_OnTeldetorAuth -= cb;
		}

		/// <summary>
		/// called when our web service authorization response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnTeldetorAuth(TeldetorAuthServiceResponse response) {
			if ( m_OnTeldetorAuth != null ) {
				m_OnTeldetorAuth(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddTeldetorAuthListener( UnityAction<TeldetorAuthServiceResponse> cb) {
			m_OnTeldetorAuth += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveSyncListener( UnityAction cb) {
			m_OnSync -= cb;
		}

		/// <summary>
		/// called when our network sync response arrives
		/// </summary>
		public void OnSync() {
			if ( m_OnSync != null ) {
				m_OnSync();
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddSyncListener( UnityAction cb) {
			m_OnSync += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveWrongContextListener( UnityAction cb) {
			m_OnWrongContext -= cb;
		}

		/// <summary>
		/// called when a wrong context message arrive
		/// </summary>
		public void OnWrongContext() {
			if ( m_OnWrongContext != null ) {
				m_OnWrongContext();
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddWrongContextListener( UnityAction cb) {
			m_OnWrongContext += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveBindListener( UnityAction<BindNetworkServiceResponse> cb) {
			m_OnBoundNetwork -= cb;
		}

		/// <summary>
		/// called when our bind network response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnBound(BindNetworkServiceResponse response) {
			if ( m_OnBoundNetwork != null ) {
				m_OnBoundNetwork(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddBindListener( UnityAction<BindNetworkServiceResponse> cb) {
			m_OnBoundNetwork += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveUnbindListener( UnityAction<UnbindNetworkServiceResponse> cb) {
			m_OnUnboundNetwork -= cb;
		}

		/// <summary>
		/// called when our unbind network response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnUnbound(UnbindNetworkServiceResponse response) {
			if ( m_OnUnboundNetwork != null ) {
				m_OnUnboundNetwork(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddUnbindListener( UnityAction<UnbindNetworkServiceResponse> cb) {
			m_OnUnboundNetwork += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveResolveListener( UnityAction<ResolveServiceResponse> cb) {
			m_OnResolveNetwork -= cb;
		}

		public void OnResolve(ResolveServiceResponse response) {
			if ( m_OnResolveNetwork != null ) {
				m_OnResolveNetwork(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddResolveListener( UnityAction<ResolveServiceResponse> cb) {
			m_OnResolveNetwork += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveLoadAccListener( UnityAction<LoadAccServiceResponse> cb) {
			m_OnLoadAcc -= cb;
		}

		public void OnLoadAcc(LoadAccServiceResponse response) {
			if ( m_OnLoadAcc != null ) {
				m_OnLoadAcc(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddLoadAccListener( UnityAction<LoadAccServiceResponse> cb) {
			m_OnLoadAcc += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveReloadAccListener( UnityAction<ReloadAccServiceResponse> cb) {
			m_OnReloadAcc -= cb;
		}

		public void OnReloadAcc(ReloadAccServiceResponse response) {
			if ( m_OnReloadAcc != null ) {
				m_OnReloadAcc(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddReloadAccListener( UnityAction<ReloadAccServiceResponse> cb) {
			m_OnReloadAcc += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveCheckAccListener( UnityAction<CheckAccServiceResponse> cb) {
			m_OnCheckAcc -= cb;
		}

		public void OnAccChecked(CheckAccServiceResponse response) {
			if ( m_OnCheckAcc != null ) {
				m_OnCheckAcc(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddCheckAccListener( UnityAction<CheckAccServiceResponse> cb) {
			m_OnCheckAcc += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveCodeRedeemListener( UnityAction<RedeemCodeServiceResponse> cb) {
			m_OnCodeRedeemed -= cb;
		}

		public void OnCodeRedeemed(RedeemCodeServiceResponse response) {
			if ( m_OnCodeRedeemed != null ) {
				m_OnCodeRedeemed(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddCodeRedeemListener( UnityAction<RedeemCodeServiceResponse> cb) {
			m_OnCodeRedeemed += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveReferralsInfoListener( UnityAction<ReferralsInfoServiceResponse> cb) {
			m_OnReferralsInfo -= cb;
		}

		/// <summary>
		/// called when the referrals info response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnReferralsInfo( ReferralsInfoServiceResponse response) {
			if ( m_OnReferralsInfo != null ) {
				m_OnReferralsInfo(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddReferralsInfoListener( UnityAction<ReferralsInfoServiceResponse> cb) {
			m_OnReferralsInfo += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveRedeemReferralsRewardListener( UnityAction<RedeemReferralRewardServiceResponse> cb) {
			m_OnRedeemReferralsReward -= cb;
		}

		/// <summary>
		/// called when the redeem referral reward response arrives
		/// </summary>
		/// <param name="response"></param>
		public void OnRedeemReferralsReward( RedeemReferralRewardServiceResponse response) {
			if ( m_OnRedeemReferralsReward != null ) {
				m_OnRedeemReferralsReward(response);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddRedeemReferralsRewardListener( UnityAction<RedeemReferralRewardServiceResponse> cb) {
			m_OnRedeemReferralsReward += cb;
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddSyncAccDeltaListener( UnityAction<SyncAccDeltaServiceResponse> cb) {
			m_OnSyncAccDelta += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveSyncAccDeltaListener( UnityAction<SyncAccDeltaServiceResponse> cb) {
			m_OnSyncAccDelta -= cb;
		}

		public void OnSyncAccDelta(SyncAccDeltaServiceResponse response) {
			if ( m_OnSyncAccDelta != null )
				m_OnSyncAccDelta(response);
		}

        /// <summary>
        /// Removes a callback
        /// </summary>
        public void RemoveCodeRedeemSuccessfullyListener(UnityAction<string, List<ShopParameters.Product>, PlayerInfo> cb)
        {
            m_OnCodeRedeemedSuccessfully -= cb;
        }

        public void OnCodeRedeemedSuccessfully(string code, List<ShopParameters.Product> products, PlayerInfo info)
        {
            if (m_OnCodeRedeemedSuccessfully != null)
            {
                m_OnCodeRedeemedSuccessfully(code, products, info);
            }
        }

        /// <summary>
        /// Adds a callback
        /// </summary>
        public void AddCodeRedeemSuccessfullyListener(UnityAction<string, List<ShopParameters.Product>, PlayerInfo> cb)
        {
            m_OnCodeRedeemedSuccessfully += cb;
        }

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveUpdateAvailableListener( UnityAction<bool> cb) {
			m_UpdateAvailable -= cb;
		}

		/// <summary>
		/// called when an update arrives and we know wether it is comptaible
		/// with our version
		/// </summary>
		/// <param name="compatible"></param>
		public void OnUpdateAvailable(bool compatible ) {
			if ( m_UpdateAvailable != null ) {
				m_UpdateAvailable(compatible);
			}
		}
         
		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddUpdateAvailableListener( UnityAction<bool> cb) {
			m_UpdateAvailable += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveContextUpdateListener( UnityAction<long> cb) {
			m_OnContextUpdated -= cb;
		}

		/// <summary>
		/// Called when a context update arrive
		/// </summary>
		/// <param name="ctx"> our new context id </param>
		public void OnContextUpdated(long ctx) {
			if ( m_OnContextUpdated != null ) {
				m_OnContextUpdated(ctx);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddContextUpdateListener( UnityAction<long> cb) {
			m_OnContextUpdated += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveVersionCheckListener( UnityAction<VersionState> cb) {
			m_OnVersionChecked -= cb;
		}

		/// <summary>
		/// Called when a the version is checked with success or failure
		/// </summary>
		/// <param name="state"> the result of the version check </param>
		public void OnVersionChecked( VersionState state ) {
			if ( m_OnVersionChecked != null ) {
				m_OnVersionChecked(state);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddVersionCheckedListener( UnityAction<VersionState> cb) {
			m_OnVersionChecked += cb;
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddListLoadedListener( UnityAction<ListType, object> cb) {
			m_OnListLoaded += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveListLoadedListener( UnityAction<ListType, object> cb) {
			m_OnListLoaded -= cb;
		}

		/// <summary>
		/// Called when a language has been switched
		/// </summary>
		/// <param name="lng"> our new language </param>
		public void OnLanguageChanged(MonoBehaviour script, SystemLanguage lng ) {
			if (m_LanguageChanged != null) {
				m_LanguageChanged(script, lng);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddLanguageChangedListener( UnityAction<MonoBehaviour, SystemLanguage> cb) {
			m_LanguageChanged += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveLanguageChangedListener( UnityAction<MonoBehaviour, SystemLanguage> cb) {
			m_LanguageChanged -= cb;
		}

		/// <summary>
		/// Called when the firebase analytics have been initialized
		/// </summary>
		public void OnFirebaseInitialized() {
			if (m_OnFirebaseInitialized != null) {
				m_OnFirebaseInitialized();
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddFirebaseInitializedListener( UnityAction cb) {
			m_OnFirebaseInitialized += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveFirebaseInitializedListener( UnityAction cb) {
			m_OnFirebaseInitialized -= cb;
		}

		/// <summary>
		/// Called when a dynamic link has been received
		/// </summary>
		public void OnDynamicLinkReceived(string url) {
			if (m_OnDynamicLinkReceived != null) {
				m_OnDynamicLinkReceived(url);
			}
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddDynamicLinkReceivedListener( UnityAction<string> cb) {
			m_OnDynamicLinkReceived += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveDynamicLinkReceivedListener( UnityAction<string> cb) {
			m_OnDynamicLinkReceived -= cb;
		}

		/// <summary>
		/// Called when a stat has changed
		/// </summary>
		public void OnStatChanged(string key1, string key2, int value ) {
			if (m_StatChanged2 != null)
				m_StatChanged2(key1, key2, value);
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddStatChangedListener( UnityAction<string, string, int> cb) {
			m_StatChanged2 += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveStatChangedListener( UnityAction<string, string, int> cb) {
			m_StatChanged2 -= cb;
		}

		/// <summary>
		/// Called when a stat has changed
		/// </summary>
		public void OnStatChanged(string key, int value ) {
			if (m_StatChanged1 != null )
				m_StatChanged1(key, value);
		}

		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddStatChangedListener( UnityAction<string, int> cb ) {
			m_StatChanged1 += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveStatChangedListener( UnityAction<string, int> cb) {
			m_StatChanged1 -= cb;
		}


		// ==============================================
		// EVENTS FOR MONSTERS
		// ==============================================
		
		/// <summary>
		/// called when a monster update is required
		/// </summary>
		/// <param name="info"></param>
		public void MonstersUpdate(PlayerInfo info) {
			if ( m_OnMonsterUpdate != null ) {
				m_OnMonsterUpdate(info);
			}
		}
		
		/// <summary>
		/// Adds a callback
		/// </summary>
		public void AddMonsterUpdateListener( OnMonsterUpdate cb) {
			m_OnMonsterUpdate += cb;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		public void RemoveMonsterUpdateListener( OnMonsterUpdate cb) {
			m_OnMonsterUpdate -= cb;
		}

		// ==============================================
		// GAMEMODE EVENTS
		// ==============================================
		
		public void AddGameModeChangeListener( UnityAction<GameManager.GameMode> listener ) {
			m_OnGameModeChangeClbck += listener;
		}
		
		public void RemoveGameModeChangeListener( UnityAction<GameManager.GameMode> listener ) {
			m_OnGameModeChangeClbck -= listener;
		}
		
		public void OnGameModeChange( GameManager.GameMode newGameMode ) {
			if ( m_OnGameModeChangeClbck != null ) m_OnGameModeChangeClbck(newGameMode);
		}
		
		
		public void AddMatchOverListener( MatchOver listener ) {
			m_MatchOver += listener;
		}
		
		public void RemoveMatchOverListener( MatchOver listener ) {
			m_MatchOver -= listener;
		}
		
		public void OnMatchOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info, DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed ) {
			if ( m_MatchOver != null ) m_MatchOver(victoryTeam, myTeam, mode, level, info, drop, gesturesDrawn, duration, gaveUp, currXSpeed);
		}
		
		
		public void AddDungeonEnterListener( DungeonEnter listener ) {
			m_DungeonEnter += listener;
		}
		
		public void RemoveDungeonEnterListener( DungeonEnter listener ) {
			m_DungeonEnter -= listener;
		}
		
		public void OnDungeonEnter(DungeonsManager.DungeonLevel level, PlayerInfo info) {
			if ( m_DungeonEnter != null ) m_DungeonEnter(level, info);
		}

		// ==============================================
		// ARENA
		// ==============================================
		
		public void AddArenaEnterListener( UnityAction<PlayerInfo> listener ) {
			m_OnArenaStarted += listener;
		}
		
		public void RemoveArenaEnterListener( UnityAction<PlayerInfo> listener ) {
			m_OnArenaStarted -= listener;
		}
		
		public void OnArenaEnter(PlayerInfo info) {
			if ( m_OnArenaStarted != null ) m_OnArenaStarted(info);
		}
		
		public void AddArenaOverListener( ArenaOver listener ) {
			m_OnArenaOver += listener;
		}
		
		public void RemoveArenaOverListener( ArenaOver listener ) {
			m_OnArenaOver -= listener;
		}
		
		public void OnArenaOver(int victoryTeam, PlayerInfo info, bool gaveUp, int duration, int currXSpeed) {
			if ( m_OnArenaOver != null ) m_OnArenaOver(victoryTeam, info, gaveUp, duration, currXSpeed);
		}
		
		
		
		// ==============================================
		// FAQ - ALL HEROES - INVITE FRIEND
		// ==============================================
		
		public void AddOpenFAQListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenFAQ += listener;
		}
		
		public void RemoveOpenFAQListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenFAQ -= listener;
		}
		
		public void OnOpenFAQ( PlayerInfo info ) {
			if ( m_OnOpenFAQ != null ) m_OnOpenFAQ(info);
		}
		
		
		
		public void AddOpenAllHeroesListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenAllHeroes += listener;
		}
		
		public void RemoveOpenAllHeroesListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenAllHeroes -= listener;
		}
		
		public void OnOpenAllHeroes( PlayerInfo info ) {
			if ( m_OnOpenAllHeroes != null ) m_OnOpenAllHeroes(info);
		}
		
		
		public void AddOpenInviteFriendListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenInviteFriend += listener;
		}
		
		public void RemoveOpenInviteFriendListener( UnityAction<PlayerInfo> listener ) {
			m_OnOpenInviteFriend -= listener;
		}
		
		public void OnOpenInviteFriend( PlayerInfo info ) {
			if ( m_OnOpenInviteFriend != null ) m_OnOpenInviteFriend(info);
		}
		
		
		
		// ==============================================
		// DAY CHANGE EVENTS
		// ==============================================
		
		/// <summary>
		/// Adds a callback
		/// </summary>
		/// <param name="listener"></param>
		public void AddDayChangedListener(  UnityAction<int> listener ) {
			m_DayChanged += listener;
		}

		/// <summary>
		/// Removes a callback
		/// </summary>
		/// <param name="listener"></param>
		public void RemoveDayChangedListener( UnityAction<int> listener ) {
			m_DayChanged -= listener;
		}

		/// <summary>
		/// Broadcasts a day change
		/// </summary>
		/// <param name="day"> new day </param>
		public void OnDayChanged( int day ) {
			if ( m_DayChanged != null ) m_DayChanged(day);
		}



		// ==============================================
		// FIRST COMPLETE
		// ==============================================
		public void AddStoryCompleteTheFirstTimeListener( UnityAction<DungeonsManager.DungeonLevel> listener ) {
			m_StoryCompleteTheFirstTime += listener;
		}
		
		public void RemoveStoryCompleteTheFirstTimeListener( UnityAction<DungeonsManager.DungeonLevel> listener ) {
			m_StoryCompleteTheFirstTime -= listener;
		}
		
		public void OnStoryCompleteTheFirstTime( DungeonsManager.DungeonLevel level ) {
			if ( m_StoryCompleteTheFirstTime != null ) m_StoryCompleteTheFirstTime(level);
		}


	}
}
