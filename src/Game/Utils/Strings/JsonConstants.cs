/*
 * Holds the string keys used to read and write JSON fields for game data, player data and network
 * messages as named constants, so every reader and writer spells a key the same way. The key that
 * appears in the data is each constant's value, not its C# name, and the two often differ in
 * length, spelling or case. Because these are const, C# copies each value into every place that
 * uses it at compile time. A changed value therefore only takes effect in code that is compiled
 * again.
 */
namespace Game.Utils.Strings
{
    /// <summary>
    /// The class has only const members, so callers write JsonConstants.Name without creating an
    /// instance, and nothing here runs at run time beyond the literal values themselves.
    /// </summary>
    public class JsonConstants
    {
        /// <summary>
        /// Values are compared character for character, so "childs" and every other key must stay
        /// exactly as the stored data spells it, even where the spelling looks irregular.
        /// </summary>
        public const string Childs="childs";
        public const string Params="params";
        public const string Version="version";
        public const string Context="context";
        public const string AssetInfo="assetInfo";
        public const string DamageCalculator="damageCalculator";
        public const string BuffType="buffType";
        public const string Buff="buff";
        public const string Name="name";
        public const string StepsCount="stepsCount";
        public const string Steps="steps";
        public const string Times="times";
        public const string Referrals="referrals";
        /// <summary>
        /// Name and value differ here: PlayerSteps writes the one-letter key "s", so data keyed
        /// "playerSteps" would not be found through this constant.
        /// </summary>
        public const string PlayerSteps="s";
        public const string Players="players";
        public const string Step="step";
        public const string Value="value";
        public const string HiddenValue="hiddenValue";
        public const string Duration="duration";
        public const string InitDuration="initDuration";
        public const string CrushingHit="crushingHit";
        public const string ColorsByElement="colorsByElement";
        public const string ColorsByQuality="colorsByQuality";
        public const string Relations="relations";
        public const string Relation="relation";
        public const string GlancingHit="glancingHit";
        public const string ArmorClass="armorClass";
        /// <summary>
        /// These three keys share one prefix and end in a, b and c. ExpA to ExpC below follow the
        /// same pattern with a different prefix, so the two sets are distinct keys and cannot stand
        /// in for each other.
        /// </summary>
        public const string ArmorA="arm_a";
        public const string ArmorB="arm_b";
        public const string ArmorC="arm_c";
        public const string WaitingClass="waitingClass";
        public const string WalkingTimeBetweenWaves="walkingTimeBetweenWaves";
        public const string Chance="chance";
        public const string DamageScale="damageScale";
        public const string Color="color";
        public const string Grade="grade";
        public const string Level="level";
        public const string Planet="planet";
        /// <summary>
        /// PlanetLevel is the short key "pl_l", not Level ("level") two lines above, so using Level
        /// here would look up a different field.
        /// </summary>
        public const string PlanetLevel="pl_l";
        public const string LevelUpTime="levelupTime";
        public const string ResourcesCount="resourcesCount";
        /// <summary>
        /// The data spells this key "extentionsBought", so the value has to stay as written or
        /// existing data stops matching.
        /// </summary>
        public const string ExtentionsBought="extentionsBought";
        public const string SavedDropChances="savedDropChances";
        public const string Drop="drop";
        public const string Items="items";
        public const string Experience="experience";
        public const string InstanceId="instanceId";
        public const string Monsters="monsters";
        public const string PlayerInfoData="playerInfoData";
        public const string MonstersData="monstersData";
        public const string Statistics="statistics";
        public const string MonsterQuality="monsterQuality";
        public const string LastEnergyTime="lastEnergyTime";
        public const string LastArenaEnergyTime="lastArenaEnergyTime";

        /// <summary>
        /// AwakenedChance ("awakenedChance") and AwakeChance ("awakeChance", further down) are
        /// different keys despite the similar names. SummonChances2 and SummonChances3 are separate
        /// keys with their own values, not positions in one list.
        /// </summary>
        public const string AwakenedChance="awakenedChance";
        public const string SummonChances="summonChances";
        public const string SummonChances2="summonChances2";
        public const string SummonChances3="summonChances3";
        /// <summary>
        /// ElementsDrop writes "elements", not "elementsDrop".
        /// </summary>
        public const string ElementsDrop="elements";

        /// <summary>
        /// Activate and Deactivate start with a capital letter while ActivatedMonsters does not.
        /// Case is part of the key, so "activate" would not match "Activate".
        /// </summary>
        public const string Activate="Activate";
        public const string ActivatedMonsters="activatedMonsters";
        public const string Deactivate="Deactivate";

        public const string Awake="awake";
        public const string NextPrev="nextPrev";
        public const string MaxMin="maxMin";
        public const string MaxLevel="maxLevel";
        /// <summary>
        /// MonstersToEvolve is also capitalised in the data, unlike the camelCase keys around it.
        /// </summary>
        public const string MonstersToEvolve="MonstersToEvolve";

        public const string ExpA="exp_a";
        public const string ExpB="exp_b";
        public const string ExpC="exp_c";
        public const string ExpMonMin="exp_mon_min";
        public const string ExpMonMax="exp_mon_max";
        public const string ExpKillMin="exp_kill_min";
        public const string ExpKillMax="exp_kill_max";

        /// <summary>
        /// PowerUp is stored all lowercase as "powerup", with no capital U.
        /// </summary>
        public const string PowerUp="powerup";
        public const string Evolve="evolve";

        /// <summary>
        /// The price and time keys below use short snake_case values such as "p_s_elem" and
        /// "time_upt". The constant name is their only long form, so both sides of an exchange must
        /// use the same short value.
        /// </summary>
        public const string Price_Stone_Element="p_s_elem";
        public const string Price_Stone_Magic="p_s_magic";

        public const string Time_Registration="time_reg";
        public const string Time_Update="time_upt";
        public const string Time_Mistake="time_msk";
        public const string Time_Update_Max="time_upt_max";

        public const string Common="common";

        /// <summary>
        /// These keys are spelled out in full, unlike the short snake_case group above, and two of
        /// them differ only by the "arena" prefix.
        /// </summary>
        public const string EnergyDefaultRecoverTime="energyDefaultRecoverTime";
        public const string ArenaEnergyDefaultRecoverTime="arenaEnergyDefaultRecoverTime";
        public const string CriticalRateIncreaseOfAdvantage="criticalRateIncreaseOfAdvantage";
        public const string DamageChangeOfDisadvantage="damageChangeOfDisadvantage";
        public const string MinimumResistance="minimumResistance";

        /// <summary>
        /// SlotsPerPurchase keeps a capital S in its value, while Default and HeroSlots are
        /// camelCase like most keys here.
        /// </summary>
        public const string Default="default";
        
        public const string SlotsPerPurchase="SlotsPerPurchase";
        
        public const string HeroSlots="heroSlots";
                
        /// <summary>
        /// Id is the bare "id". QuestId, ParentQuestId, EventId, ItemId and others each add their
        /// own prefix, so each identifier is a separate key.
        /// </summary>
        public const string Id = "id";
        
        public const string ParentQuestId = "parentQuestId";
        public const string QuestId="questId";
        public const string OriginalPrice="originalPrice";
        public const string AlternativePrice="alternativePrice";
        
        /// <summary>
        /// ResourceType, Resources and ResourceAmount share a stem but are three separate keys.
        /// InGame writes "ingame", all lowercase.
        /// </summary>
        public const string ResourceType="resourceType";
        public const string Resources="resources";
        public const string Rewards="rewards";
        public const string Special="special";
        public const string InGame="ingame";
        public const string Inapps="inapps";
        public const string Products="products";
        public const string FullProduct="fullProduct";
        public const string BundleId="bundleId";
        /// <summary>
        /// PriceUSD keeps the uppercase letters inside the value: "priceUSD".
        /// </summary>
        public const string PriceUSD="priceUSD";
        public const string ResourceAmount="resourceAmount";
        public const string Characteristic="characteristic";
        
        /// <summary>
        /// The dungeon-related keys that follow include both Difficulty ("difficulty") and
        /// DungeonDifficulty ("dungeonDifficulty"), which are separate fields.
        /// </summary>
        public const string Probability="probability";
        public const string Dungeons="dungeons";
        public const string Story="story";
        public const string DungeonName="dungeonName";
        public const string EventName="eventName";
        public const string ActiveEvent="activeEvent";
        public const string ActiveEvents="activeEvents";
        public const string IconName="iconName";
        public const string Difficulty="difficulty";
        public const string DungeonDifficulty="dungeonDifficulty";
        public const string Levels="levels";
        public const string DifScale="difScale";
        public const string ExpScale="expScale";
        public const string LevelName="levelName";
        public const string CameraNumber="cameraNumber";
        public const string EnemyRespawnNumber="enemyRespawnNumber";
        public const string Price="price";
        public const string Waves="waves";
        public const string GeneralQuality="generalQuality";
        public const string Tasks="tasks";
        public const string PlayerLevel="playerLevel";
        /// <summary>
        /// PlayerGeneralInfo maps to "general" while PlayerLevel maps to "playerLevel", so the
        /// constant names do not predict the values.
        /// </summary>
        public const string PlayerGeneralInfo="general";
        public const string Reward="reward";
        public const string QuestListType="questListType";
        public const string TaskType="taskType";
        public const string ElementType="elementType";
        public const string Quests="quests";
        public const string Count="count";
        public const string Idle="idle";
        /// <summary>
        /// LoginDay and EnergyFromSpeed use snake_case values ("login_day", "energy_speed") among
        /// camelCase neighbours. MaxHP, Increases, Decreases, All and AndSelf are capitalised in
        /// the data.
        /// </summary>
        public const string LoginDay="login_day";
        public const string Tutorial="tutorial";
        public const string Evee="evee";
        public const string EnergyFromSpeed="energy_speed";
        public const string TargetsCount="targetsCount";
        public const string MaxHP="MaxHP";
        public const string Increases="Increases";
        public const string Decreases="Decreases";
        public const string All="All";
        public const string AndSelf="AndSelf";
        
        /// <summary>
        /// Five thresholds share the minLevelFor prefix, with one key per feature name.
        /// </summary>
        public const string MinLevelForDungeon="minLevelForDungeon";
        public const string MinLevelForArena="minLevelForArena";
        public const string MinLevelForBosses="minLevelForBosses";
        public const string MinLevelForAutoBattle="minLevelForAutoBattle";
        public const string MinLevelForEvents="minLevelForEvents";
        
        public const string ExperienceForBattles="experienceForBattles";
        public const string TutorialData="tutorialData";
        public const string InitialResources="initialResources";
        /// <summary>
        /// This is the longest key in the class and is stored exactly as the constant's value.
        /// </summary>
        public const string PlayerExperienceForTheFirstLevels = "playerExperienceForTheFirstLevels";
        
        public const string SummonClass="summonClass";
        public const string Summons="summons";
        public const string AwakeChance="awakeChance";
        public const string Show="show";
        public const string Enable="enable";
        /// <summary>
        /// NeedSaveToHistory is stored as "saveToHistory", without the "need" part of its name.
        /// </summary>
        public const string NeedSaveToHistory="saveToHistory";
        
        /// <summary>
        /// Scroll is capitalised in the data, as Rune is below. Average, DropMin and DropMax are
        /// camelCase.
        /// </summary>
        public const string Scroll="Scroll";
        public const string DropType="dropType";
        public const string Weight="weight";
        public const string Average = "average";
        public const string DropMin = "dropMin";
        public const string DropMax = "dropMax";
        
        /// <summary>
        /// Three separate keys; GradeProbability and QualityProbability differ only by their first
        /// word.
        /// </summary>
        public const string PerStageIncrease="perStageIncrease";
        public const string GradeProbability="gradeProbability";
        public const string QualityProbability="qualityProbability";

        /// <summary>
        /// Slot ("slot") and CharacteristicBySlot ("characteristicBySlot") further down are
        /// different keys.
        /// </summary>
        public const string Rarity="rarity";
        public const string Slot="slot";
        public const string MainStat="mainStat";
        public const string PrefixStat="prefixStat";
        public const string Substats="substats";
        public const string RuneType="runeType";
        
        /// <summary>
        /// TalksBefore and TalksAfter are singular snake_case in the data ("talk_before",
        /// "talk_after"). Runes ("runes") and Rune ("Rune") differ in both number and case.
        /// </summary>
        public const string TalksBefore="talk_before"; 
        public const string TalksAfter="talk_after"; 
        public const string Runes="runes";  
        public const string Rune="Rune";
        public const string ActiveRunes="activeRunes";
        public const string CharacteristicBySlot="characteristicBySlot";
        
        /// <summary>
        /// ExtraBonusNumber and NumberOfExtraBonuses use the same words in a different order and
        /// are two distinct keys.
        /// </summary>
        public const string ExtraBonusNumber="extraBonusNumber"; 
        public const string NumberOfExtraBonuses="numberOfExtraBonuses";
        public const string ExtraBonusPerLevel="extraBonusPerLevel";
        public const string BonusPerLevel="bonusPerLevel";
        public const string RuneCharacteristics="runeCharacteristics";
        public const string RunePrefixChance="runePrefixChance";
        public const string RuneBonus="runeBonus";
        public const string LvlUpPrice="lvlUpPrice";
        public const string LvlUpsInfo="lvlUpsInfo";

        /// <summary>
        /// The time-window keys come in From/To pairs at three levels (time, hour, minute), plus
        /// DateFrom and DateTo below.
        /// </summary>
        public const string TimeFrom="timeFrom";
        public const string TimeTo="timeTo";
        public const string HourFrom="hourFrom";
        public const string HourTo="hourTo";
        public const string MinuteFrom="minuteFrom";
        public const string MinuteTo="minuteTo";
        public const string EventTimePeriod="eventTimePeriod";
        public const string DateFrom="dateFrom";
        public const string DateTo="dateTo";
        public const string MonthDay="monthDay";
        public const string Day="day";
        public const string Progress="progress";
        public const string CurrentDay="currentDay";
        public const string WeekDay="weekDay";
        /// <summary>
        /// The GameEvent keys share the gameEvent prefix, while ComplexEventType uses its own
        /// prefix.
        /// </summary>
        public const string GameEventPeriodicity="gameEventPeriodicity";
        public const string FromNow="fromNow";
        public const string Days="days";
        public const string GameEventType="gameEventType";
        public const string GameEventTiming="gameEventTiming";
        public const string GameEventVisibility="gameEventVisibility";
        public const string ComplexEventType="complexEventType";
        public const string Claimed="claimed";
        public const string IsFolder="isFolder";
        public const string Events="events";
        public const string Arena="arena";
        public const string EventsHistory="eventsHistory";
        
        /// <summary>
        /// EventId, Daily and ResMultiplier are spelled out in camelCase, unlike the two short rune
        /// keys that follow.
        /// </summary>
        public const string EventId = "eventId";
        public const string Daily = "daily";
        public const string ResMultiplier = "resMultiplier";

        /// <summary>
        /// Two-letter values that differ only in their last letter, so swapping the constants would
        /// read one field's data as the other's.
        /// </summary>
        public const string RuneInt="ri";
        public const string RuneLong="rl";

        /// <summary>
        /// TakeOffRunePrice and TakeOffPrice are distinct keys. The four Selling keys share one
        /// prefix and differ only in the word before Koef or Price.
        /// </summary>
        public const string TakeOffRunePrice="takeOffRunePrice";
        public const string TakeOffPrice="takeOffPrice";
        public const string SellingRuneStatsKoef="sellingRuneStatsKoef";
        public const string SellingRuneStarsKoef="sellingRuneStarsKoef";
        public const string SellingRuneTypeKoef="sellingRuneTypeKoef";
        public const string SellingRuneBasePrice="sellingRuneBasePrice";
        
        /// <summary>
        /// Network ("network"), NetworkId ("networkId") and Networks ("networks") below are three
        /// separate keys.
        /// </summary>
        public const string Guid="guid";
        public const string Command="command";
        public const string Inviter="inviter";
        public const string Code="code";
        public const string Network="network";       
        public const string NetworkId="networkId";    
        public const string TeldetorId="teldetorId";
        public const string Secret="secret";
        public const string Check="check";
        public const string Email="email";
        public const string Game="game";
        public const string Networks="networks";
        public const string Profile="profile";
        public const string TeldetorInfo="teldetorInfo";
        public const string HmInfo="hmInfo";
        public const string Status="status";
        public const string State="state";
        public const string Error="error";
        /// <summary>
        /// RequestId is shortened to "reqId" in the data.
        /// </summary>
        public const string RequestId="reqId";        
        public const string ItemId="itemId";
        public const string Receipt="receipt";
        public const string Store="store";
        public const string DeviceId="deviceId";
        public const string PlayerId="playerId";
        public const string Key="key";
        public const string Data="data";
        public const string Login="login";
        public const string Token="token";
        public const string ChatPassword="chatPassword";
        public const string Description = "description";
        public const string ChangeName = "changeName";
        /// <summary>
        /// The points keys that follow (MaxPoints, PointsPerQuest, DailyPointsMax, NeededPoints,
        /// TodayPoints, TotalPoints) are all different fields despite their overlapping names.
        /// </summary>
        public const string Boss="boss";
        public const string Scale="scale";
        public const string MaxPoints="maxPoints";
        public const string PointsPerQuest="pointsPerQuest";
        public const string DailyPointsMax="dailyPointsMax";
        public const string NeededPoints="neededPoints";
        public const string TodayPoints="todayPoints";
        public const string TotalPoints="totalPoints";
        
        /// <summary>
        /// X and Y are single-letter keys, and Blocks writes the singular "block".
        /// </summary>
        public const string X="x";
        public const string Y="y";
        public const string Blocks="block";
        
        /// <summary>
        /// These six values are PascalCase, unlike most keys here. The three Runes...Chances keys
        /// differ only by their middle letter (Q, G or U).
        /// </summary>
        public const string ResourcesChances="ResourcesChances";
        public const string MonsterChance="MonsterChance";
        public const string RunesQChances="RunesQChances";
        public const string RunesGChances="RunesGChances";
        public const string RunesUChances="RunesUChances";
        public const string RuneChance="RuneChance";

        /// <summary>
        /// AccessToken ("accessToken") is a separate key from Token ("token") above.
        /// </summary>
        public const string AccessToken="accessToken";
    }
}
