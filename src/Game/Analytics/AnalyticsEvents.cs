using System;
using System.Collections.Generic;

using Game.Main;
using Game.Events;
using UnityEngine;

using static BasicParams;
using Game.Network.HeroMasters.HMFirebase;

using Game.Utils;

using System.Globalization;
using Newtonsoft.Json;
using UnityEngine.Analytics;

namespace Game.Analytics
{
    public class AnalyticsEvents
    {
        private readonly EventManager m_EventManager;
        public static AnalyticsEvents m_Instance;
        private Infinario.Infinario m_Infinario;

        const string PROJECT_TOKEN = "YOUR_INFINARIO_PROJECT_TOKEN";
        string m_LastPlayerId;


        Dictionary<string, object> m_D;

        private const float MaxSessionDelay = 120;

        #region Global params and init

        public AnalyticsEvents(EventManager ev)
        {
            m_EventManager = ev;
            m_Instance = this;
            m_Infinario = Infinario.Infinario.GetInstance();
            m_Infinario.Initialize(PROJECT_TOKEN, CurrentBundleVersion.version);
            m_Infinario.TrackSessionStart();

            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

            InitSubs();
        }

        public static bool IsFireBaseAnalEnable()
        {
            return true;
        }

        void InitSubs()
        {
            m_EventManager.AddNewScrollMonsterWasSummonedListener(OnMonsterSummoned);
            m_EventManager.AddQuestClaimedListener(OnQuestClaimed);
            m_EventManager.AddScoreEventRewardWasClaimedListener(ScoreEventRewardWasClaimed);
            m_EventManager.AddMonsterEvolvedListener(OnMonsterEvolved);
            m_EventManager.AddMatchOverListener(OnMatchOver);
            m_EventManager.AddPlayerLevelUpListener(OnLevelUp);
            m_EventManager.AddCodeRedeemSuccessfullyListener(OnCodeRedeemed);
            m_EventManager.AddProductWasBoughtListener(OnProductWasBought);
            m_EventManager.AddProductWasBought2Listener(OnProductWasBought2);
            m_EventManager.AddPurhaseFailedValidationListener(OnPurchaseValidationFailed);
            m_EventManager.AddPurhaseValidatedListener(OnPurchaseValidated);
            m_EventManager.AddMonsterAwakeListener(OnMosterAwaked);
            m_EventManager.AddPlayerOnLoginResourcesEventRewardClaimedListener(PlayerOnLoginResourcesEventRewardClaimed);
            m_EventManager.AddPlayerOnLoginItemsEventRewardClaimedListener(OnPlayerLoginItemsEventRewardClaimed);
            m_EventManager.AddPlayerNameChangedListener(PlayerNameWasChanged);
            m_EventManager.AddSocialNetworkConnectedListener(OnSocialNetworkConnected);
            m_EventManager.AddRuneWasUpgradedListener(OnRuneWasUpgraded);
            m_EventManager.AddArenaOverListener(OnArenaOver);

            m_EventManager.AddOpenFAQListener(OpenFAQ);
            m_EventManager.AddOpenAllHeroesListener(OpenAllHeroes);
            m_EventManager.AddOpenInviteFriendListener(OpenInviteFriend);
        }

        public void OnArenaOver(int teamWon, PlayerInfo pInfo, bool gaveUp, int duration, int currXSpeed)
        {
            var result = gaveUp ? (int)TimeStamps.Result.GaveUp : teamWon == 0 ? (int)TimeStamps.Result.Victory : (int)TimeStamps.Result.Defeat;

            SendEvent("OnArenaOver", new Dictionary<string, object>{
                    {"result",     result},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"arenaEnergyLeft", pInfo.GetResources(PlayerInfo.ResourceType.ArenaEnergy)},
                    { "arenaPoints", pInfo.GetResources(PlayerInfo.ResourceType.ArenaPoints)},
                    {"arenaRating", pInfo.GetResources(PlayerInfo.ResourceType.ArenaRating)},
                    {"duration",    duration},
                    {"currXSpeed",    currXSpeed},
                });
        }

        public void OnRuneWasUpgraded(PlayerInfo pInfo, MyMonster monster, Rune rune)
        {
            if (rune.Level % 3 == 0)
            {
                SendEvent("RuneWasUpgraded", new Dictionary<string, object>{
                    {"runeLevel",    rune.Level},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                });
            }
        }

        public void OnSocialNetworkConnected(PlayerInfo pInfo, Game.Network.HeroMasters.BindNetworkServiceResponse response)
        {
            SendEvent("SocialNetworkConnected", new Dictionary<string, object>{
                    {"social",    response.Network.ToStringCached()},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            });
        }

        public void PlayerNameWasChanged(PlayerInfo pInfo)
        {
            SendEvent("ChangeName", new Dictionary<string, object>{
                    {"playerName",    pInfo.PlayerName},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            });
        }

        private void OnPlayerLoginItemsEventRewardClaimed(PlayerInfo pInfo, OnLoginItemsEvent ev)
        {
            var res = new Dictionary<string, object>{
                    {"eventName",    ev.EventName},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            };

            if (ev.Info.Parent != null) res.Add("parentName", ev.Info.Parent.EventName);

            SendEvent("OnLoginItems", res);
        }

        public void PlayerOnLoginResourcesEventRewardClaimed(PlayerInfo pInfo, OnLoginResourcesEvent ev)
        {
            var res = new Dictionary<string, object>{
                    {"eventName",    ev.EventName},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            };

            if (ev.Info.Parent != null) res.Add("parentName", ev.Info.Parent.EventName);

            SendEvent("OnLoginResources", res);
        }

        public void SendTutorialEvent(string eventName)
        {
            SendEvent("Tut2_" + eventName);
        }

        void OnMosterAwaked(MyMonster monster)
        {
            var playerInfo = monster.GetPlayerInfo();
            SendEvent("Awake", new Dictionary<string, object>{
                    {"creatureName",    monster.GetName()},
                    {"creatureGrade",    monster.m_Grade},
                    {"FireEssence",     playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Fire)},
                    {"WaterEssence",    playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Water)},
                    {"EarthEssence",    playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Earth)},
                    {"AirEssence",      playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Air)},
                    {"DarkEssence",     playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Dark)},
                    {"LightEssence",    playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Light)},
                    {"MagicEssence",    playerInfo.GetResources(PlayerInfo.ResourceType.Elem_Magic)},
                    {"myLevel",    playerInfo.m_PlayerLevel},
                    {"сrystalsLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            });
        }

        private void OnCodeRedeemed(string code, List<ShopParameters.Product> products, PlayerInfo pInfo)
        {
            SendEvent("Promocode", new Dictionary<string, object>{
                    {"code",    code},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
            });
        }

        void SendPurchaseEvent(string name, string bundleId, PlayerInfo pInfo)
        {
            SendEvent(name, new Dictionary<string, object>{
                    {"inappId",     bundleId},
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    { "arenaEnergyLeft", pInfo.GetResources(PlayerInfo.ResourceType.ArenaEnergy)},
                    { "arenaPoints", pInfo.GetResources(PlayerInfo.ResourceType.ArenaPoints)},
                    {"arenaRating", pInfo.GetResources(PlayerInfo.ResourceType.ArenaRating)},
            });
        }

        void OnProductWasBought(ShopParameters.BundleInApps p, PlayerInfo pInfo)
        {
            if (pInfo == null) return;
            SendPurchaseEvent("Buy", p.m_ProductBundleId, pInfo);
        }

        void OnProductWasBought2(ShopParameters.Bundle p, PlayerInfo pInfo)
        {
            if (pInfo == null) return;
            var eventName = "Buy2";

            var bundleInGameRes = p as ShopParameters.BundleInGameResources;
            if (bundleInGameRes != null && bundleInGameRes.m_Price.m_Resourses.Count > 0
                && bundleInGameRes.m_Price.m_Resourses[0].m_Type == PlayerInfo.ResourceType.ArenaPoints)
            {
                eventName = "BuyArena";
            }

            SendPurchaseEvent(eventName, p.m_ProductBundleId, pInfo);
        }

        void OnPurchaseValidationFailed(ShopParameters.BundleInApps p, PlayerInfo pInfo, string err)
        {
            if (pInfo == null) return;
            SendEvent("BuyFailed", new Dictionary<string, object>{
                    {"inappId",     p.m_ProductBundleId},
                    {"error" ,      err},
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"arenaEnergyLeft", pInfo.GetResources(PlayerInfo.ResourceType.ArenaEnergy)},
                    {"arenaPoints", pInfo.GetResources(PlayerInfo.ResourceType.ArenaPoints)},
            });
        }

        void OnPurchaseValidated(ShopParameters.BundleInApps p, PlayerInfo pInfo)
        {
            if (pInfo == null) return;
            SendEvent("BuyConfirmed", new Dictionary<string, object>{
                    {"inappId",     p.m_ProductBundleId},
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
            });

            var p2 = new Dictionary<string, string>
            {
                { "af_currency", "USD" },
                { "af_revenue", p.m_USDPrice.ToString(CultureInfo.InvariantCulture) },
                { "af_quantity", "1" }
            };

            AppsFlyer.trackRichEvent("af_purchase", p2);
        }

        void OnLevelUp(PlayerInfo pInfo, int deltaValue, int timeSec)
        {
            SendEvent("NewLevel", new Dictionary<string, object>{
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"spendTime",   timeSec},
                    {"crystalLeft",  pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft",    pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            });
        }

        void OnMatchOver(int victoryTeam, int myTeam, GameManager.GameMode mode, DungeonsManager.DungeonLevel level, PlayerInfo info,
            DungeonsManager.DungeonLevel.LevelDrop drop, int gesturesDrawn, int duration, bool gaveUp, int currXSpeed)
        {
            if (info == null)
            {
                Debug.LogError("OnMonsterEvolved: player info is null");
                return;
            }

            if (mode == GameManager.GameMode.BossFight)
            {
                if (GameManager.IsItAFightWithEvee(level))
                {
                    return;
                }

                //Level complete

                var result = gaveUp ? (int)TimeStamps.Result.GaveUp
                    : myTeam == victoryTeam ? (int)TimeStamps.Result.Victory : (int)TimeStamps.Result.Defeat;

                var p = new Dictionary<string, object>{
                    {"myLevel",     info.m_PlayerLevel},
                    {"StoryName",   level.m_DungeonDifficulty.m_Dungeon.m_DungeonName},
                    {"difficultyLevel",     (int)level.m_DungeonDifficulty.m_Difficulty},
                    {"StoryLevel",   level.m_LevelOrder},
                    {"EnergyLeft",  info.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"result",  result},
                    {"duration",    duration},
                    {"currXSpeed",    currXSpeed},
                };

                if (drop != null)
                {
                    drop.AddDropForAnalytics(p);
                }

                SendEvent("LevelComplete", p);
            }
        }

        void OnMonsterEvolved(MyMonster monster)
        {
            var playerInfo = monster.GetPlayerInfo();
            if (playerInfo == null)
            {
                Debug.LogError("OnMonsterEvolved: player info is null");
                return;
            }

            SendEvent("Evolve", new Dictionary<string, object>{
                    {"myLevel",     playerInfo.m_PlayerLevel},
                    {"creatureName",    monster.GetName()},
                    {"creatureGrade",    monster.m_Grade},
                    {"creatureLeft",    playerInfo.GetAllMonsters().Count},
                    {"crystalLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                });
        }

        void OnMonsterPowerUp(MyMonster monster, int lvlBefore, int count)
        {
            var playerInfo = monster.GetPlayerInfo();
            if (playerInfo == null)
            {
                Debug.LogError("OnMonsterPowerUp: player info is null");
                return;
            }

            SendEvent("PowerUp", new Dictionary<string, object>{
                    {"myLevel",     playerInfo.m_PlayerLevel},
                    {"creatureName",    monster.GetName()},
                    {"creatureGrade",    monster.m_Grade},
                    {"creatureLevelbefore",    lvlBefore},
                    {"creatureLevelafter",    monster.m_Level},
                    {"creaturesCount",    count},
                    {"creatureLeft",    playerInfo.GetAllMonsters().Count},
                    {"crystalLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Gems)},
            });
        }

        void OnMonsterSummoned(List<MyMonster> monsters, SummonClass.Summon summon)
        {
            var playerInfo = monsters[0].GetPlayerInfo();
            if (playerInfo == null)
            {
                Debug.LogError("OnMonsterSummoned: player info is null");
                return;
            }

            var expense = summon.m_Price;
            var usedScroll = PlayerInfo.ResourceType.Gems;

            for (int i = 0; i < expense.m_Resourses.Count; i++)
            {
                if (PlayerInfo.IsScroll(expense.m_Resourses[i].m_Type))
                {
                    usedScroll = expense.m_Resourses[i].m_Type;
                    break;
                }
            }

            for (int i = 0; i < monsters.Count; i++)
            {
                var monster = monsters[i];

                SendEvent("Summon", new Dictionary<string, object>{
                    {"myLevel",     playerInfo.m_PlayerLevel},
                    {"scrollName",      summon.m_Name},
                    {"creatureGrade",    monster.m_Grade},
                    {"monsterName",    monster.GetName()},
                    {"scrollLeft",    usedScroll != PlayerInfo.ResourceType.Count ? playerInfo.GetResources(usedScroll) : -1},
                    {"crystalLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", playerInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                });
            }
        }

        void OnQuestCompleted(QuestsManager.QuestBase q)
        {
            SendEvent("QuestComplete", new Dictionary<string, object>{{"q_Id", q.m_QuestId}});
        }

        void OnQuestClaimed(QuestsManager.QuestBase q, PlayerInfo pInfo)
        {
            SendEvent("QuestClaimed", new Dictionary<string, object>{
                    {"QuestId",     q.m_QuestId},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"q_type", q.m_QuestType.ToString()},

            });
        }
        public void CheaterGems(PlayerInfo pInfo, int gemsCount)
        {
            SendEvent("CheaterGems", new Dictionary<string, object>{
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"gemsLeft",    gemsCount},
            });
        }

        public void CheaterMagic(PlayerInfo pInfo, int magicCount)
        {
            SendEvent("CheaterMagic", new Dictionary<string, object>{
                    {"myLevel",     pInfo.m_PlayerLevel},
                    {"сrystalsLeft",    magicCount},
            });
        }

        void ScoreEventRewardWasClaimed(PlayerInfo pInfo, ScoresEvent ev, int index)
        {
            SendEvent("ScoreEventClaimed", new Dictionary<string, object>{
                    {"eventName",     ev.EventName},
                    {"myLevel",    pInfo.m_PlayerLevel},
                    {"сrystalsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Magic)},
                    {"gemsLeft", pInfo.GetResources(PlayerInfo.ResourceType.Gems)},
                    {"energyLeft", pInfo.GetResources(PlayerInfo.ResourceType.Energy)},
                    {"index", index},
            });
        }

        public void FriendsWereInvited(int count)
        {
            SendEvent("FriendsInvited", new Dictionary<string, object>{
            {"count", count},
            });
        }

        public void PlanetWasSelected(int planetNum, int difficulty, int close)
        {
            SendEvent("PlanetWasSelected", new Dictionary<string, object>{
                {"Planet", planetNum},
                {"Difficulty", difficulty},
                {"Close", close}
            });
        }

        public void OpenFAQ(PlayerInfo pInfo)
        {
            SendEvent("OpenFAQ", new Dictionary<string, object>{
                {"myLevel", pInfo.m_PlayerLevel},
            });

        }
        public void OpenAllHeroes(PlayerInfo pInfo)
        {
            SendEvent("OpenAllHeroes", new Dictionary<string, object>{
                {"myLevel", pInfo.m_PlayerLevel},
            });
        }
        public void OpenInviteFriend(PlayerInfo pInfo)
        {
            SendEvent("OpenInviteFriend", new Dictionary<string, object>{
                {"myLevel", pInfo.m_PlayerLevel},
            });
        }

        #endregion

        #region Live ops

        public void IdentityPlayer(string id, Dictionary<string, object> d = null)
        {
            if (!string.IsNullOrEmpty(id))
            {
                UnityEngine.Analytics.Analytics.SetUserId(id);
            }

            if (FireBaseManager.Instance.IsInitialized())
            {
                Firebase.Analytics.FirebaseAnalytics.SetUserId(id);
                var em = PlayerPrefsHelper.GetTeldetorEmail();
                if (!String.IsNullOrEmpty(em))
                {
                    Firebase.Analytics.FirebaseAnalytics.SetUserProperty("email", em);
                }
            }

            if (d != null) m_D = d;

            if (m_D == null) m_D = new Dictionary<string, object>();

            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(m_LastPlayerId)) return;

            if (!string.IsNullOrEmpty(id)) m_LastPlayerId = id;

            var email = PlayerPrefsHelper.GetTeldetorEmail();
            if (!String.IsNullOrEmpty(email) && !m_D.ContainsKey("email")) m_D.Add("email", email);

            if (m_D == null) m_Infinario.Identify(m_LastPlayerId);
            else
            {
                m_Infinario.Identify(m_LastPlayerId, m_D);
                m_Infinario.Update(m_D);
            }
        }

        public void OnApplicationPaused(bool paused)
        {
            m_Infinario.SessionStatus(paused);
        }

        void SendEvent(string name, Dictionary<string, object> p)
        {
            var platform = Game.Utils.AssetBundles.Utility.GetPlatformNameForAssets();
            p.Add("platform", platform);
            p.Add("version", CurrentBundleVersion.version);
            m_Infinario.Track(name, p);
            UnityEngine.Analytics.Analytics.CustomEvent(name, p);

            if (FireBaseManager.Instance.IsInitialized())
            {
                var pars = new Firebase.Analytics.Parameter[p.Count];
                var i = 0;
                foreach (var kvp in p)
                {
                    pars[i++] = new Firebase.Analytics.Parameter(kvp.Key, kvp.Value.ToString());
                }

                Firebase.Analytics.FirebaseAnalytics.LogEvent(name, pars);
            }
        }

        void SendEvent(string name)
        {
            SendEvent(name, new Dictionary<string, object>());
        }

        public void SendCustomEvent(string eventName)
        {
            SendEvent(eventName);
        }

        bool _wrongAcc;
        public void SendWrongAccEvent(string saveId, string prefsId)
        {
            if (_wrongAcc) return;
            _wrongAcc = true;
            SendEvent("WrongAcc", new Dictionary<string, object>() { { "saveId", saveId }, { "prefsId", prefsId } });
        }

        #endregion
    }
}
