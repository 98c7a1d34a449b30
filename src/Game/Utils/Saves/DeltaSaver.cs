/*
 * Collects the player's changes since the last sync as a JSON delta and persists that pending
 * state through PlayerPrefsHelper, encoded with JsonFileSaver.EncStr, so it can be restored on the
 * next start. The constructor restores both the current and the previous delta from storage, then
 * subscribes handlers to the EventManager. Each handler writes into the current DeltaData, which
 * is keyed by block name and then by operation ("upsert" or "delete"). GetDelta hands the current
 * delta out as a JObject, moves it into the old slot and starts a new one. GetOldDelta,
 * ClearOldDelta and Clear then read back or drop that old delta.
 */
using System;
using System.Collections.Generic;
using Game.Main;
using Game.Network;
using Game.Utils.Json;
using UnityEngine;
using SimpleJSON;
using static Game.Utils.Saves.SaveData;
using UnityEngine.Events;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Game.Utils.Saves
{
    /// <summary>
    /// Holds two deltas: the one still being filled by event handlers, and the one last taken by
    /// GetDelta, which stays stored until ClearOldDelta or Clear drops it.
    /// </summary>
    public class DeltaSaver
    {
        //********************************* DATA *********************************

        internal class DeltaData
        {
            /// <summary>
            /// Pending operations for one block, keyed by an operation name. An upsert entry is a
            /// JObject or JArray, depending on the handler that writes it. A delete entry is a
            /// JArray of ids.
            /// </summary>
            internal class BlockData
            {
                /// <summary>
                /// Operation key for values that should be inserted or overwritten.
                /// </summary>
                public static string OPERATION_UPSERT = "upsert";
                /// <summary>
                /// Operation key for ids that should be removed. Only the monsters block writes it.
                /// </summary>
                public static string OPERATION_DELETE = "delete";
                
                /// <summary>
                /// JsonProperty makes this internal field serialize under "data". A block therefore
                /// looks like {"data":{"upsert":...,"delete":[...]}}.
                /// </summary>
                [JsonProperty("data")]
                // block : operation, data
                internal Dictionary<string, JToken> m_Data = new Dictionary<string, JToken>();
            }

            // block : BlockData
            [JsonProperty("data")]
            internal Dictionary<string, BlockData> m_Data = new Dictionary<string, BlockData>(8);

            /// <summary>
            /// Returns the block with this name, creating and registering an empty one on first
            /// use. Handlers can write into it without checking whether it exists.
            /// </summary>
            public BlockData GetBlock(string block)
            {
                if (!m_Data.TryGetValue(block, out BlockData data))
                {
                    data = new BlockData();
                    m_Data[block] = data;
                }

                return data;
            }

            /// <summary>
            /// Produces the JSON string that gets encoded and stored. Init deserializes the same
            /// shape back into a DeltaData.
            /// </summary>
            public string Serialize()
            {
                return JsonConvert.SerializeObject(this);
            }

            /// <summary>
            /// Produces the same shape as Serialize, but as a JObject. For example
            /// {"data":{"monsters":{"data":{"upsert":{"17":{...}}}}}}.
            /// </summary>
            public JObject ToObject()
            {
                return JObject.FromObject(this);
            }
        }

        /// <summary>
        /// Block names used as top-level keys of DeltaData.m_Data.
        /// </summary>
        public static class Block
        {
            public const string Statistics = "stat";
            public const string Monsters = "monsters";
            public const string PlayerInfoDataGeneral = "playerInfoGeneral";
            public const string PlayerInfoDataRunes = "playerInfoRunes";
            public const string PlayerInfoDataEvents = "playerInfoEvents";
            public const string PlayerInfoDataQuests = "playerInfoQuests";
        }

        //********************************* DATA *********************************

        EventManager m_EventManager;

        /// <summary>
        /// Delta currently being filled by the event handlers. It is never null after Init(false)
        /// completes.
        /// </summary>
        DeltaData m_DeltaData;
        /// <summary>
        /// Delta taken by the last GetDelta call. It is null when there is none, or after
        /// ClearOldDelta or Clear.
        /// </summary>
        DeltaData m_OldDeltaData;

        /// <summary>
        /// Restores both deltas from storage and subscribes all handlers. Each construction adds
        /// another set of subscriptions.
        /// </summary>
        public DeltaSaver(EventManager em)
        {
            m_EventManager = em;
            Init(false);
        }
        /// <summary>
        /// Takes the pending changes as JObject. The current delta then becomes the old delta and a
        /// fresh, empty one replaces it. Both are written to storage, so the delta that was handed
        /// out survives a restart until ClearOldDelta or Clear is called.
        /// </summary>
        public JObject GetDelta()
        {
            // The snapshot is built before the swap, so the caller gets the changes made up to
            // now.
            JObject obj = m_DeltaData.ToObject();

            m_OldDeltaData = m_DeltaData;
            m_DeltaData = new DeltaData();
            PlayerPrefsHelper.SetBlocksToSave(JsonFileSaver.EncStr(m_DeltaData.Serialize()));
            PlayerPrefsHelper.SetOldBlocksToSave(m_OldDeltaData == null ? null : JsonFileSaver.EncStr(m_OldDeltaData.Serialize()));

            return obj;
        }
        /// <summary>
        /// Discards both deltas and stores an empty current delta with no old one.
        /// </summary>
        public void Clear()
        {
            m_OldDeltaData = null;
            PlayerPrefsHelper.SetOldBlocksToSave(null);

            m_DeltaData = new DeltaData();
            PlayerPrefsHelper.SetBlocksToSave(JsonFileSaver.EncStr(m_DeltaData.Serialize()));
        }
        /// <summary>
        /// Drops only the old delta. The current one is stored again so both storage keys stay in
        /// step.
        /// </summary>
        public void ClearOldDelta()
        {
            m_OldDeltaData = null;
            PlayerPrefsHelper.SetOldBlocksToSave(null);

            PlayerPrefsHelper.SetBlocksToSave(JsonFileSaver.EncStr(m_DeltaData.Serialize()));
        }
        /// <summary>
        /// Stores both deltas first, then returns the old delta as a JObject, or null if none is
        /// held.
        /// </summary>
        public JObject GetOldDelta()
        {
            PlayerPrefsHelper.SetBlocksToSave(JsonFileSaver.EncStr(m_DeltaData.Serialize()));
            PlayerPrefsHelper.SetOldBlocksToSave(m_OldDeltaData == null ? null : JsonFileSaver.EncStr(m_OldDeltaData.Serialize()));

            if (m_OldDeltaData == null) return null;

            JObject obj = m_OldDeltaData.ToObject();
            return obj;
        }
        /// <summary>
        /// Writes the in-memory deltas to storage without reloading or resubscribing.
        /// </summary>
        public void SaveDeltas()
        {
            Init(true);
        }

        /// <summary>
        /// When pause is true, it writes both deltas to storage. When pause is false, it reads both
        /// back from storage and then subscribes the handlers.
        /// </summary>
        private void Init(bool pause)
        {
            if (pause)
            {
                PlayerPrefsHelper.SetBlocksToSave(JsonFileSaver.EncStr(m_DeltaData.Serialize()));
                PlayerPrefsHelper.SetOldBlocksToSave(m_OldDeltaData == null ? null : JsonFileSaver.EncStr(m_OldDeltaData.Serialize()));
            }
            else
            {
                string decodedDeltas = null;
                string encodedDeltas = PlayerPrefsHelper.GetBlocksToSave();
                // An empty or missing stored value gives an empty current delta.
                if (string.IsNullOrEmpty(encodedDeltas))
                {
                    m_DeltaData = new DeltaData();
                }
                else
                {
                    try
                    {
                        decodedDeltas = JsonFileSaver.DecStr(encodedDeltas);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Init1: " + e.StackTrace + " => " + encodedDeltas);
                    }
                }
                m_DeltaData = decodedDeltas == null ? new DeltaData() : JsonConvert.DeserializeObject<DeltaData>(decodedDeltas);

                string decodedOldDeltas = null;
                string encodedOldDeltas = PlayerPrefsHelper.GetOldBlocksToSave();

                try
                {
                    // An old delta exists only if its stored string is non-empty and decodes.
                    // Otherwise m_OldDeltaData ends up null.
                    decodedOldDeltas = !string.IsNullOrEmpty(encodedOldDeltas) ? JsonFileSaver.DecStr(encodedOldDeltas) : null;
                }
                catch (Exception e)
                {
                    Debug.LogError("Init2: " + e.StackTrace + " => " + encodedOldDeltas);
                }

                m_OldDeltaData = decodedOldDeltas == null ? null : JsonConvert.DeserializeObject<DeltaData>(decodedOldDeltas);
            }

            // Subscribing only on the load path keeps SaveDeltas from adding duplicate listeners.
            if (!pause) InitSubs();
        }

        public void Print()
        {
            Debug.LogWarning("m_DeltaData: " + m_DeltaData.Serialize());
            if(m_OldDeltaData != null)
            {
                Debug.LogWarning("m_OldDeltaData " + m_OldDeltaData.Serialize());
            }
        }
        /// <summary>
        /// Routes every tracked game event to a handler that records the affected state in the
        /// current delta. The many monster events share OnMonsterChanged, and the quest events
        /// share OnQuestsChanged.
        /// </summary>
        private void InitSubs()
        {
            m_EventManager.AddNewMonsterWasSummonedListener(OnMonstersSummoned);
            m_EventManager.AddMonsterEvolvedListener(OnMonsterChanged);
            m_EventManager.AddMonsterPowerUpListener(OnMonsterChanged);
            m_EventManager.AddMonstersWereRemovedListener(OnMonstersRemoved); // deleting
            m_EventManager.AddMyMonsterStatsChangedListener(OnMonsterChanged);
            m_EventManager.AddMonsterAwakeListener(OnMonsterChanged);
            m_EventManager.AddMyMonsterQualityChangedListener(OnMonsterChanged);
            m_EventManager.AddMyMonsterLevelChangedListener(OnMonsterChanged);
            m_EventManager.AddMyMonsterGradeChangedListener(OnMonsterChanged);
            m_EventManager.AddMyMonsterExpChangedListener(OnMonsterChanged);

            // Both stat listener signatures are registered: a flat key, and a key pair that is
            // stored nested.
            m_EventManager.AddStatChangedListener(OnStatChanged1);
            m_EventManager.AddStatChangedListener(OnStatChanged2);

            m_EventManager.AddRuneWasUpgradedListener(OnRunesChanged);
            m_EventManager.AddRuneWasAddedListener(OnRunesChanged2);
            m_EventManager.AddRuneWasSoldListener(OnRunesChanged2);
            m_EventManager.AddRunePutOnListener(OnPutOnRune);
            m_EventManager.AddRuneTakenOffListener(OnTakeOfRune);


            m_EventManager.AddPlayerGameEventsChangedListener(OnEventsChanged);


            m_EventManager.AddQuestCompletedListener(OnQuestsChanged);
            m_EventManager.AddQuestActivatedListener(OnQuestsChanged);
            m_EventManager.AddQuestClaimedListener(OnQuestsChanged);
            m_EventManager.AddQuestResettedListener(OnQuestsChanged);
            m_EventManager.AddQuestUnlockListener(OnQuestsChanged);
            m_EventManager.AddTaskProgressListener(OnTaskChanged);
            m_EventManager.AddPlayerLevelUpListener(OnPlayerLevelUp);
            m_EventManager.AddContextUpdateListener(OnContextChanged);

            m_EventManager.AddMyMonsterActivatedListener(OnActivateMonstersChanged);
            m_EventManager.AddMyMonsterDeactivatedListener(OnActivateMonstersChanged);

            m_EventManager.AddResourcesChangedListener(OnResourcesChanged);

            m_EventManager.AddRegisteredListener(OnRegistered);
            m_EventManager.AddLastEnergyTimeChangedListener(OnLastEnergyTimeChanged);
            m_EventManager.AddExtentionsBoughtListener(OnExtentionsBought);
            m_EventManager.AddPlayerNameChangedListener(OnNameChanged);
            m_EventManager.AddRegistrationTimeChangedListener(OnRegistrationTimeChanged);
            m_EventManager.AddLastUpdateTimeChangedListener(OnLastUpdateTimeChanged);
            m_EventManager.AddAccumulatedTimeMistakeChangedListener(OnAccumulatedTimeMistakeChanged);

            // chances
            m_EventManager.AddResourcesChancesChangedListener(OnResourcesChancesChanged);
            m_EventManager.AddAwakenedChanceChangedListener(OnAwakenedChanceChanged);
            m_EventManager.AddMonsterChanceChangedListener(OnMonsterChanceChanged);
            m_EventManager.AddRuneChanceChangedListener(OnRuneChanceChanged);
            m_EventManager.AddRuneGradeChancesChangedListener(OnRuneGradeChancesChanged);
            m_EventManager.AddRuneQualityChancesChangedListener(OnRuneQualityChancesChanged);
            m_EventManager.AddRuneUpgradeChancesChangedListener(OnUpgradeChancesChanged);
            m_EventManager.AddSummonChances1ChangedListener(OnSummonChances1Changed);
            m_EventManager.AddSummonChances2ChangedListener(OnSummonChances2Changed);
            m_EventManager.AddSummonChances3ChangedListener(OnSummonChances3Changed);
        }

        /// <summary>
        /// Handlers that use GetGeneralPlayerBlock() write single fields into the playerInfoGeneral
        /// upsert object. A later change to the same field overwrites the earlier one.
        /// </summary>
        private void OnContextChanged(long ctx)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["context"] = ctx;
        }

        private void OnUpgradeChancesChanged(float[] chances)
        {
            // Writes into the "savedDropChances" object nested inside the general upsert object,
            // not into the top level.
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            // The float array is copied element by element into a JArray. For example, [0.5, 0.25]
            // is stored as "RunesUChances":[0.5,0.25].
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["RunesUChances"] = chancesOutput;
        }
        private void OnRuneQualityChancesChanged(float[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["RunesQChances"] = chancesOutput;
        }

        private void OnRuneGradeChancesChanged(float[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["RunesGChances"] = chancesOutput;
        }


        private void OnSummonChances1Changed(float[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["summonChances"] = chancesOutput;
        }
        private void OnSummonChances2Changed(float[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["summonChances2"] = chancesOutput;
        }
        private void OnSummonChances3Changed(float[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["summonChances3"] = chancesOutput;
        }

        /// <summary>
        /// Single chance values go under "savedDropChances" as plain numbers, not arrays.
        /// </summary>
        private void OnAwakenedChanceChanged(float chance)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            toSave["awakenedChance"] = chance;
        }
        private void OnMonsterChanceChanged(float chance)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            toSave["MonsterChance"] = chance;
        }
        private void OnRuneChanceChanged(float chance)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            toSave["RuneChance"] = chance;
        }
        /// <summary>
        /// The same copy pattern as the float arrays, but for int values, under "ResourcesChances".
        /// </summary>
        private void OnResourcesChancesChanged(int[] chances)
        {
            JObject toSave = GetGeneralPlayerBlock("savedDropChances");
            JArray chancesOutput = new JArray();
            for (int i = 0; i < chances.Length; i++)
            {
                chancesOutput.Add(chances[i]);
            }
            toSave["ResourcesChances"] = chancesOutput;
        }

        private void OnLastUpdateTimeChanged(long time)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["time_upt"] = time;
        }

        private void OnAccumulatedTimeMistakeChanged(long time)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["time_msk"] = time;
        }

        private void OnRegistrationTimeChanged(long time)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["time_reg"] = time;
        }

        private void OnNameChanged(PlayerInfo info)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["name"] = info.PlayerName;
        }

        private void OnExtentionsBought(int ext)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["extentionsBought"] = ext;
        }

        private void OnLastEnergyTimeChanged(long time)
        {
            JObject toSave = GetGeneralPlayerBlock();
            toSave["lastEnergyTime"] = time;
        }

        private void OnRegistered(RegistrationServiceResponse response)
        {
            // A response with a non-zero Error records nothing. Only a successful registration
            // stores "login".
            if (response.Error != 0) return;
            JObject toSave = GetGeneralPlayerBlock();
            toSave["login"] = response.Id;
        }

        private void OnResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            JObject toSave = GetGeneralPlayerBlock();
            // The whole resource list from GetRealResources is stored on every change. The type
            // and deltaValue arguments are not used.
            toSave["resourcesCount"] = JArray.FromObject(pInfo.GetRealResources());
        }

        /// <summary>
        /// The monster's own entry is recorded first. Then the full list of activated monsters
        /// replaces "activatedMonsters".
        /// </summary>
        private void OnActivateMonstersChanged(MyMonster monster)
        {
            OnMonsterChanged(monster);

            JObject toSave = GetGeneralPlayerBlock();
            toSave["activatedMonsters"] = JArray.FromObject(monster.GetPlayerInfo().GetActivatedMonsters());
        }

        /// <summary>
        /// Returns the JObject stored under key inside the general upsert object, creating an empty
        /// one if it is absent. The cast expects any existing value under key to be a JObject.
        /// </summary>
        JObject GetGeneralPlayerBlock(string key)
        {
            JObject toSave = GetGeneralPlayerBlock();

            if(toSave.TryGetValue(key,out JToken output))
            {
                return (JObject)output;
            }
            else
            {
                output = new JObject();
                toSave[key] = output;
                return (JObject)output;
            }
        }
        /// <summary>
        /// Lazily creates the playerInfoGeneral block and its upsert JObject. The same object is
        /// returned each time until GetDelta swaps in a new delta.
        /// </summary>
        JObject GetGeneralPlayerBlock()
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.PlayerInfoDataGeneral);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                toSave = new JObject();
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, toSave);
            }
            return (JObject)toSave;
        }
        private void OnPlayerLevelUp(PlayerInfo pInfo, int deltaValue, int timeSec)
        {
            JObject toSave = GetGeneralPlayerBlock();
            // Level and level-up time are written together, so one level-up always carries both
            // fields.
            toSave["level"] = pInfo.m_PlayerLevel;
            toSave["levelupTime"] = pInfo.GetLastLevelUpTime();
        }

        /// <summary>
        /// The quests block holds one full snapshot from GetSaveData, not individual changes. The
        /// first change adds the snapshot and each later change replaces it with a fresh one.
        /// </summary>
        private void OnQuestsChanged(PlayerInfo info)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.PlayerInfoDataQuests);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, JObject.FromObject(info.m_PlayerQuests.GetSaveData()));
            }
            else
            {
                opsInfo.m_Data[DeltaData.BlockData.OPERATION_UPSERT] = JObject.FromObject(info.m_PlayerQuests.GetSaveData());
            }
        }

        /// <summary>
        /// Task progress and the quest-specific events only adapt their signatures; each one stores
        /// the complete quest snapshot.
        /// </summary>
        void OnTaskChanged(QuestsManager.TaskBase t, PlayerInfo playerInfo)
        {
            OnQuestsChanged(playerInfo);
        }
        void OnQuestsChanged(QuestsManager.QuestBase q, PlayerInfo playerInfo)
        {
            OnQuestsChanged(playerInfo);
        }
        /// <summary>
        /// Like the quests block, the events block's upsert is a full JArray of GetEventsToSave,
        /// rebuilt on every change.
        /// </summary>
        private void OnEventsChanged(PlayerInfo info)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.PlayerInfoDataEvents);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, JArray.FromObject(info.GetPlayerActiveEvents().GetEventsToSave()));
            }
            else
            {
                opsInfo.m_Data[DeltaData.BlockData.OPERATION_UPSERT] = JArray.FromObject(info.GetPlayerActiveEvents().GetEventsToSave());
            }
        }

        /// <summary>
        /// The runes block's upsert is the full GetAllRunes list, serialized again on every rune
        /// change. The rune argument is not used.
        /// </summary>
        private void OnRunesChanged2(PlayerInfo info, Rune rune)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.PlayerInfoDataRunes);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, JArray.FromObject(info.GetAllRunes()));
            }
            else
            {
                opsInfo.m_Data[DeltaData.BlockData.OPERATION_UPSERT] = JArray.FromObject(info.GetAllRunes());
            }
        }
        private void OnRunesChanged(PlayerInfo info, MyMonster monster, Rune rune)
        {
            OnRunesChanged2(info, rune);
        }
        /// <summary>
        /// Taking a rune off changes both the monster and the rune list, so both are recorded.
        /// </summary>
        void OnTakeOfRune(PlayerInfo info, MyMonster m, Rune rune)
        {
            OnMonsterChanged(m);
            OnRunesChanged(info, m, rune);
        }
        void OnPutOnRune(PlayerInfo info, MyMonster m, Rune rune)
        {
            OnMonsterChanged(m);
            OnRunesChanged(info, m, rune);
        }

        /// <summary>
        /// Statistics are stored flat in the stat upsert object. For example, ("wins", 4) gives
        /// {"wins":4}, and a later ("wins", 5) overwrites it.
        /// </summary>
        private void OnStatChanged1(string key, int val)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.Statistics);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                toSave = new JObject();
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, toSave);
            }
            else
            {
                toSave = (JObject)toSave;
            }
            toSave[key] = val;
        }

        /// <summary>
        /// Two-level statistics are nested. For example, ("kills", "boss", 3) gives
        /// {"kills":{"boss":3}}, and another key2 under "kills" is added beside "boss".
        /// </summary>
        private void OnStatChanged2(string key1, string key2, int val)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.Statistics);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toSave))
            {
                toSave = new JObject();
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, toSave);
            }
            else
            {
                toSave = (JObject)toSave;
            }
            // The nested object is created only when key1 is absent, so existing key2 entries are
            // kept.
            if(toSave[key1] == null)
            {
                toSave[key1] = new JObject();
            }

            toSave[key1][key2] = val;
        }

        /// <summary>
        /// Each removed monster is handled separately, so every id goes into the delete list.
        /// </summary>
        private void OnMonstersRemoved(List<MyMonster> monsters)
        {
            for(int i = 0; i<monsters.Count;i++)
            {
                OnMonsterRemoved(monsters[i]);
            }
        }
        /// <summary>
        /// Appends the monster's instance id to the delete array. A second removal of the same id
        /// appends it again.
        /// </summary>
        private void OnMonsterRemoved(MyMonster monster)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.Monsters);
            if(!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_DELETE,out JToken toDelete))
            {
                toDelete = new JArray();
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_DELETE, toDelete);
            }
            ((JArray)toDelete).Add(monster.m_InstanceId);

            //remove from upserts
            if (opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toUpsert))
            {
                JObject toUps = (JObject)toUpsert;
                toUps.Remove(monster.m_InstanceId.ToString());
            }
        }

        /// <summary>
        /// Adapts events that also pass a delta value, which is not used.
        /// </summary>
        private void OnMonsterChanged(MyMonster monster, int deltaValue)
        {
            OnMonsterChanged(monster);
        }

        /// <summary>
        /// Monster upserts are keyed by instance id as a string, so repeated changes to one monster
        /// keep only its latest save data. If the monster changes again after being removed, a new
        /// upsert entry is added while its id stays in the delete array.
        /// </summary>
        private void OnMonsterChanged(MyMonster monster)
        {
            DeltaData.BlockData opsInfo = m_DeltaData.GetBlock(Block.Monsters);
            if (!opsInfo.m_Data.TryGetValue(DeltaData.BlockData.OPERATION_UPSERT, out JToken toUpsert))
            {
                toUpsert = new JObject();
                opsInfo.m_Data.Add(DeltaData.BlockData.OPERATION_UPSERT, toUpsert);
            }

            //while saving only this block there is sometimes a case when monsters were accesed by index
            //so don't forget to remove the update block if there is delete block to it
            ((JObject)toUpsert)[monster.m_InstanceId.ToString()] = JObject.FromObject(MonstersSaveData.MonstersSaveDataBuilder.GetSaveData(monster));
        }

        /// <summary>
        /// Summoned monsters are recorded the same way as changed ones: each gets an upsert entry.
        /// </summary>
        private void OnMonstersSummoned(List<MyMonster> monsters)
        {
            for (int i = 0; i < monsters.Count; i++)
            {
                OnMonsterChanged(monsters[i]);
            }
        }

        

    }
}
