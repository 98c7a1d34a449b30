/*
 * Builds a BasicParamsMeta from one JSON configuration tree. The input is read once as a JToken,
 * and then each named section is read by key lookup. Most sections keep an entry's own values
 * under "params" and its nested entries under "childs", keyed by enum names or numbers. Those keys
 * are turned into array, list or dictionary slots, so most collections come out ordered by key and
 * not by where they sit in the JSON. Only reading is implemented.
 */
#define ENABLE_LOG

using System;
using System.Collections.Generic;
using System.Globalization;
using static Game.Main.Rune;
using Game.Utils;
using Game.Utils.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FENNOVO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.Models
{
    public class BasicParamsConverter : JsonConverter
    {
        /// <summary>
        /// Serializing through this converter throws on any call, so it can only turn JSON into a
        /// BasicParamsMeta.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var result = new BasicParamsMeta();
           
            // Loading the whole input first lets the sections below be read in any order, whatever
            // their order in the JSON.
            var obj = serializer.Deserialize<JToken>(reader);

            var colorsByElementJson = obj.Get("colorsByElement").Get<JObject>("childs");
            // Slots are chosen by the ElementType value cast to int, so each element named as a
            // key must have a value from 0 to 5. An element with no key keeps the default Color,
            // which is all zero components.
            var colorsByElement = new Color[6];
            foreach (var pair in colorsByElementJson)
            {
                var elementString = pair.Key;
                var element = EnumHelper.ParseEnum<ElementType>(elementString);

                var hexColor = pair.Value.Get("params").Get<string>("color");
                var color = hexColor.FromHex();

                colorsByElement[(int)element] = color;
            }

            result.ColorsByElement = colorsByElement;

            var colorsByQualityJson = obj.Get("colorsByQuality").Get<JObject>("childs");
            // Same pattern as the element colors: each quality key must cast to an int from 0 to
            // 4, and unlisted qualities keep the default Color.
            var colorsByQuality = new Color[5];
            foreach (var pair in colorsByQualityJson)
            {
                var generalQualityString = pair.Key;
                var generalQuality= EnumHelper.ParseEnum<GeneralQuality>(generalQualityString);

                var hexColor = pair.Value.Get("params").Get<string>("color");
                var color = hexColor.FromHex();

                colorsByQuality[(int)generalQuality] = color;
            }

            result.ColorsByQuality = colorsByQuality;

            result.CrushingHit = obj.Get("crushingHit").Get("params").Value<JObject>().ToObject<BasicParams.HitParams>();

            result.GlancingHit = obj.Get("glancingHit").Get("params").Value<JObject>().ToObject<BasicParams.HitParams>();

            result.ArmorClass = obj.Get("armorClass").Get<JObject>("params").ToObject<BasicParams.ArmorClass>();

            result.WaitingClass = obj.Get("waitingClass").Get<JObject>("params").ToObject<BasicParams.WaitingClass>();

            result.GameConstants = obj.Get("common").Get<JObject>("params").ToObject<BasicParams.GameConstants>();

            // Unlike its neighbours, heroSlots is mapped from the section token itself and not
            // from its params object.
            result.HeroSlots = obj.Get("heroSlots").ToObject<BasicParams.HeroSlots>();

            var relationsJson = obj.Get("relations").Get<JObject>("childs");
            // Every row is created up front, so an element pair missing from the JSON reads as the
            // Relation value 0 instead of hitting a null row.
            var relations = new BasicParams.Relation[6][];
            for (int i = 0; i < relations.Length; i++)
            {
                relations[i] = new BasicParams.Relation[6];
            }

            foreach(var pair in relationsJson)
            {
                var element1String= pair.Key;
                var element1 = EnumHelper.ParseEnum<ElementType>(element1String);

                var childs = pair.Value.Get<JObject>("childs");
                // When an outer element has no childs object, its whole row keeps the default
                // relation.
                if (childs != null) {
                    foreach (var pair_2 in childs) {
                        var element2String = pair_2.Key;
                        var element2 = EnumHelper.ParseEnum<ElementType>(element2String);

                        var relationString = pair_2.Value.Get("params").Get<string>("relation");
                        var relation = EnumHelper.ParseEnum<BasicParams.Relation>(relationString);

                        // The outer key picks the row and the inner key picks the column, so the
                        // table is read as relations[first][second].
                        relations[(int)element1][(int)element2] = relation;
                    }
                }
            
            }
            
            result.Relations = relations;
            
            result.TutorialData = new BasicParams.TutorialData();
            var tutorialData = obj.Get<JObject>("tutorialData");
            // Scalar tutorial settings sit under params, while the experience, resource and wave
            // tables sit under childs.
            var tutorData = tutorialData.Get<JObject>("childs");
            var tutorialParameters = tutorialData.Get<JObject>("params");

            result.TutorialData.m_MinLevelForAutoBattle = tutorialParameters.Get<int>("minLevelForAutoBattle");
            result.TutorialData.m_MinLevelForEvents = tutorialParameters.Get<int>("minLevelForEvents");
            result.TutorialData.m_MinLevelForDungeon = tutorialParameters.Get<int>("minLevelForDungeon");
            result.TutorialData.m_MinLevelForArena = tutorialParameters.Get<int>("minLevelForArena");
            // minLevelForBosses is the only optional setting here. When it is absent, the field
            // keeps whatever TutorialData starts with.
            if(tutorialParameters.Has("minLevelForBosses"))
                result.TutorialData.m_MinLevelForBosses = tutorialParameters.Get<int>("minLevelForBosses");
            result.TutorialData.m_ExperienceForBattles = tutorialParameters.Get<int>("experienceForBattles");
            result.TutorialData.m_SummonedMonster = tutorialParameters.Get<string>("tut_sum_mon");
            result.TutorialData.m_SummonedMonster2 = tutorialParameters.Get<string>("tut_sum_mon2");

            var playerExperienceForTheFirstLevels = tutorData.Get("playerExperienceForTheFirstLevels").Get<JObject>("childs");
            // The array is sized by the number of entries, and the keys are used as 1-based
            // levels, so the keys must be exactly 1 to Count. For example, keys "1","2","3" fill
            // slots 0, 1 and 2. Keys "1","3" put index 2 outside a two-slot array and throw. A
            // non-numeric key leaves level at 0, which gives index -1 and also throws.
            var experiencesForFirstLevels = new int[playerExperienceForTheFirstLevels.Count];
            foreach (var pair in playerExperienceForTheFirstLevels)
            {
                var levelString = pair.Key;
                int.TryParse(levelString, out int level);

                var experience = pair.Value.Get("params").Get<int>("count");

                experiencesForFirstLevels[level - 1] = experience;
            }
            result.TutorialData.m_PlayerExperienceForTheFirstLevels = experiencesForFirstLevels;

            // Slots are chosen by the ResourceType value cast to int, so each resource named must
            // be below 25. Resources that are not listed start at 0.
            var initialResources = new int[25];

            var initialResourcesJson = tutorData.Get("initialResources").Get<JObject>("childs");
            foreach (var pair in initialResourcesJson)
            {
                var jobject = pair.Value.Get<JObject>("params");

                var resourceTypeString = jobject.Get<string>("resourceType");
                var resource = EnumHelper.ParseEnum<PlayerInfo.ResourceType>(resourceTypeString);

                var resourceAmount = jobject.Get<int>("resourceAmount");

                initialResources[(int)resource] = resourceAmount;
            }

            result.TutorialData.m_InitialResources = initialResources;

            var tutorialWavesJson = tutorData.Get("waves").Get<JObject>("childs");
            // The list is padded with nulls first, so waves can be written by their 1-based key in
            // any JSON order. The keys follow the same 1-to-Count rule as the experience table.
            var tutorialWaves = new List<DungeonsManager.DungeonWave>(tutorialWavesJson.Count);
            for(int i=0;i<tutorialWavesJson.Count;++i)
            {
                tutorialWaves.Add(null);
            }
            foreach (var pair1 in tutorialWavesJson)
            {
                var indexWaveString = pair1.Key;
                int.TryParse(indexWaveString, out int indexWave);

                var wave = new DungeonsManager.DungeonWave();

                // Monsters sit under the wave's childs.monsters.childs and go into a null-padded
                // list by their own 1-based keys.
                var monsters = pair1.Value.Get("childs").Get("monsters").Get<JObject>("childs");
                wave.m_DungeonMonsters = new List<DungeonsManager.DungeonMonster>(monsters.Count);
                for(int i=0;i< monsters.Count;++i)
                {
                    wave.m_DungeonMonsters.Add(null);
                }

                foreach (var pair2 in monsters)
                {
                    var monsterIndexString = pair2.Key;
                    int.TryParse(monsterIndexString, out int monsterIndex);

                    var monsterJson = pair2.Value.Get<JObject>("params");

                    var monster = new DungeonsManager.DungeonMonster
                    {
                        m_Name = monsterJson.Get<string>("name"),
                        m_Grade = monsterJson.Get<int>("grade"),
                        m_Level = monsterJson.Get<int>("level"),
                        m_Quality = EnumHelper.ParseEnum<GeneralQuality>(monsterJson.Get<string>("generalQuality"))
                    };

                    // For example, monster key "2" lands in slot 1. A key outside 1 to the monster
                    // count throws.
                    wave.m_DungeonMonsters[monsterIndex-1] = monster;
                }

                tutorialWaves[indexWave-1]=wave;
            }

            result.TutorialData.m_TutorialWaves = tutorialWaves;

            var summons = new List<BasicParams.SummonClass.Summon>();

            var summonsJson = obj.Get<JObject>("summonClass");
            var innerSummons = summonsJson.Get("childs").Get("summons").Get<JObject>("childs");

            foreach(var pair in innerSummons)
            {
                // Each summon keeps its price entries under childs.price.childs and its settings
                // under params.
                var priceJson = pair.Value.Get("childs").Get("price").Get<JObject>("childs");
                var price = new BasicParams.Price();
                foreach(var pair2 in priceJson)
                {
                    // Each price child's params object is mapped to one resource and added to this
                    // summon's price in JSON order.
                    price.AddResourse(pair2.Value.Get<JObject>("params").ToObject<BasicParams.Price.OneResource>());
                }

                var scrollSummonParameters = pair.Value.Get<JObject>("params");

                var name = scrollSummonParameters.Get<string>("name");
                // summonChances is parsed as comma-separated floats with the invariant culture, so
                // "0.5,0.25" reads as 0.5 and 0.25 on any device locale. An empty item makes
                // float.Parse throw.
                var ratingsString = scrollSummonParameters.Get<string>("summonChances").Split(',');
                var ratings = Array.ConvertAll(ratingsString, s => float.Parse(s, CultureInfo.InvariantCulture));
                var elementsString = scrollSummonParameters.Get<string>("elements").Split(',');
                // elements uses byte.Parse with the current culture, so each comma-separated item
                // must be a whole number from 0 to 255. The items are kept as raw bytes and are
                // not parsed as enum names.
                var elements =Array.ConvertAll(elementsString, byte.Parse);
                // Only the integer 1 counts as true for show and enable. Zero, 2 or any other
                // value reads as false.
                var show = scrollSummonParameters.Get<int>("show") == 1;
                var enableToBuy = scrollSummonParameters.Get<int>("enable") == 1;
                var colorString = scrollSummonParameters.Get<string>("color");
                // A null color string falls back to white instead of being passed to FromHex.
                Color color = colorString == null ? Color.white : colorString.FromHex();

                var scrollSummon = new BasicParams.SummonClass.ScrollSummon(name,price,elements,color,0f,ratings,show,enableToBuy);

                summons.Add(scrollSummon);
            }
            result.SummonClass = new BasicParams.SummonClass(summons);

            var runesInfoJson = obj.Get<JObject>("runes");
            // The basic rune settings under params are mapped as a whole, while the lookup tables
            // built below come from childs.
            var runesBasicInfoJson = runesInfoJson.Get<JObject>("params");
            var runesLogicInfoJson = runesInfoJson.Get<JObject>("childs");
            var runesBasicInfo = runesBasicInfoJson.ToObject<BasicParams.RunesInfo.RunesBasicInfo>();

            var runeCharacteristicsBySlotJson = runesLogicInfoJson.Get("characteristicBySlot").Get<JObject>("childs");
            var runeCharacteristicsBySlot = new Dictionary<int, List<RuneCharacteristic>>();
            foreach (var pair in runeCharacteristicsBySlotJson)
            {
                var slotIndexString = pair.Key;
                // int.Parse throws on a non-numeric slot key, where the tutorial tables used
                // TryParse.
                var slotIndex = int.Parse(slotIndexString);

                var runeCharacteristicsString = pair.Value.Get("params").Get<string>("runeCharacteristics");
                var runeCharacteristics = runeCharacteristicsString.Split(',');

                var list = new List<RuneCharacteristic>(runeCharacteristics.Length);
                for (int i = 0; i < runeCharacteristics.Length; i++)
                {
                    // Each comma-separated short code becomes one RuneCharacteristic, and the list
                    // keeps the order of the string.
                    list.Add(RuneCharacteristicHelper.FromShort(runeCharacteristics[i]));
                }

                runeCharacteristicsBySlot.Add(slotIndex, list);
            }  

            var extraBonusNumberJson = runesLogicInfoJson.Get("extraBonusNumber").Get<JObject>("childs");

            var extraBonusNumberByQuality = new Dictionary<int,int>();
            foreach (var pair in extraBonusNumberJson)
            {
                var qualityString = pair.Key;
                var quality = EnumHelper.ParseEnum<GeneralQuality>(qualityString);

                var extraBonusNumber = pair.Value.Get("params").Get<int>("numberOfExtraBonuses");

                // Extra-bonus counts are keyed by the quality cast to int, not by the enum itself.
                extraBonusNumberByQuality.Add((int)quality, extraBonusNumber);
            }

            var extraBonusPerLevelJson = runesLogicInfoJson.Get("extraBonusPerLevel").Get<JObject>("childs");
            // This is a nested lookup from rune level, then characteristic cast to int, to the
            // allowed range of the extra bonus.
            var extraBonusDataBylevels = new Dictionary<int, Dictionary<int, BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange>>();
            foreach (var pair in extraBonusPerLevelJson)
            {
                var levelString = pair.Key;
                var level = int.Parse(levelString);

                var bonusesDataByCharacteristics = new Dictionary<int, BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange>();

                var bonusesDataJson = pair.Value.Get<JObject>("childs");
                foreach (var pair2 in bonusesDataJson)
                {
                    var characteristicString = pair2.Key;
                    var characteristic = RuneCharacteristicHelper.FromShort(characteristicString);

                    var runeBonusString = pair2.Value.Get("params").Get<string>("runeBonus");
                    // runeBonus is a min-max pair joined by a hyphen. For example, "3-7" builds a
                    // range from 3 and 7. A string with no hyphen leaves one part, and reading
                    // runeBonus[1] throws.
                    var runeBonus = runeBonusString.Split('-');

                    bonusesDataByCharacteristics.Add((int)characteristic,
                        new BasicParams.RunesInfo.RuneCharacteristicExtraBonusRange(int.Parse(runeBonus[0]),
                            int.Parse(runeBonus[1])));
                }

                extraBonusDataBylevels.Add(level, bonusesDataByCharacteristics);
            }

            var bonusPerLevelJson = runesLogicInfoJson.Get("bonusPerLevel").Get<JObject>("childs");
            var bonusDataBylevels = new Dictionary<int, Dictionary<int, BasicParams.RunesInfo.RuneCharacteristicBonusInfo>>();
            foreach (var pair in bonusPerLevelJson)
            {
                var levelString = pair.Key;
                var level = int.Parse(levelString);

                var bonusesDataCharacteristics = new Dictionary<int, BasicParams.RunesInfo.RuneCharacteristicBonusInfo>();
                var bonusesDataJson = pair.Value.Get<JObject>("childs");
                foreach (var pair2 in bonusesDataJson)
                {
                    var characteristicString = pair2.Key;
                    var characteristic = RuneCharacteristicHelper.FromShort(characteristicString);

                    var runeBonusString = pair2.Value.Get("params").Get<string>("runeBonus");
                    // Bonus info is three floats separated by slashes and parsed with the
                    // invariant culture. For example, "1.5/2/0.25" passes 1.5, 2 and 0.25 in that
                    // order. Fewer than three parts throws.
                    var runeBonus = runeBonusString.Split('/');

                    bonusesDataCharacteristics.Add((int)characteristic,
                        new BasicParams.RunesInfo.RuneCharacteristicBonusInfo(float.Parse(runeBonus[0], CultureInfo.InvariantCulture),
                        float.Parse(runeBonus[1], CultureInfo.InvariantCulture),
                        float.Parse(runeBonus[2], CultureInfo.InvariantCulture)));
                }

                bonusDataBylevels.Add(level, bonusesDataCharacteristics);
            }

            // lvlUpsInfo is a JArray and not an object, so entries are keyed by their position:
            // the first element becomes index 0. Here the order of the JSON entries matters.
            var lvlUpsInfoJson = runesLogicInfoJson.Get("lvlUpsInfo").Get<JArray>("childs");
            var lvlUpsInfo = new Dictionary<int, BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo>();
            for (int i=0; i<lvlUpsInfoJson.Count;++i)
            {
                var index = i;
                var lvlUpInfoJson = lvlUpsInfoJson[i];
                var parameters =  lvlUpInfoJson.Get<JObject>("params");
                var quality = EnumHelper.ParseEnum<GeneralQuality>(parameters.Get<string>("generalQuality"));
                var chance = parameters.Get<float>("chance");

                // The 6 is only the starting capacity, and any number of level keys can be added.
                var price = new Dictionary<int, BasicParams.Price>(6);
                var priceChildsJson = lvlUpInfoJson.Get("childs").Get("price").Get<JObject>("childs");
                foreach (var pair in priceChildsJson)
                {
                    var levelString = pair.Key;
                    var level = int.Parse(levelString);

                    // Each level's price is a single amount of the Magic resource, keyed by the
                    // parsed level number.
                    var oneLevelPrice = new BasicParams.Price(PlayerInfo.ResourceType.Magic, pair.Value.Get("params").Get<int>("lvlUpPrice"));
                    price.Add(level, oneLevelPrice);
                }
                
                var lvlUpInfo = new BasicParams.RunesInfo.LevelUpsInfo.LevelUpInfo(quality, index, chance, price);
                lvlUpsInfo.Add(index, lvlUpInfo);
            }

            var takeOffPricesJson = runesLogicInfoJson.Get("takeOffPrice").Get<JObject>("childs");
            var takeOffPricesByGrade = new Dictionary<int, BasicParams.Price>();
            foreach (var pair in takeOffPricesJson)
            {
                var gradeString = pair.Key;
                var grade = int.Parse(gradeString);

                var parameters = pair.Value.Get<JObject>("params");
                var takeOffRunePrice = parameters.Get<int>("takeOffRunePrice");

                // Take-off prices are likewise one Magic amount each, keyed by grade.
                takeOffPricesByGrade.Add(grade, new BasicParams.Price(PlayerInfo.ResourceType.Magic, takeOffRunePrice));
            }

            result.RunesInfo = new BasicParams.RunesInfo(
                runesBasicInfo,
                runeCharacteristicsBySlot,
                extraBonusDataBylevels,
                bonusDataBylevels,extraBonusNumberByQuality,
                new BasicParams.RunesInfo.LevelUpsInfo(lvlUpsInfo),
                takeOffPricesByGrade);

            var referrals = new List<BasicParams.ReferralsInfo.StepInfo>();
            var referralsJson = obj.Get("referrals").Get<JObject>("childs");

            foreach (var pair in referralsJson)
            {
                var stepString = pair.Key;
                var step = int.Parse(stepString);

                var prizes = new List<BasicParams.Price.OneResource>();

                var parameters = pair.Value.Get<JObject>("params");
                var level = parameters.Get<int>("level");
                var count = parameters.Get<int>("count");
                var times = parameters.Get<int>("times");

                // A step's prize entries sit under childs.products.childs, and each params object
                // becomes one resource.
                var productsJson = pair.Value.Get<JObject>("childs").Get<JObject>("products").Get<JObject>("childs");
                foreach (var pair2 in productsJson)
                {
                    prizes.Add(pair2.Value.Get<JObject>("params").ToObject<BasicParams.Price.OneResource>());
                }
                referrals.Add(new BasicParams.ReferralsInfo.StepInfo(step, level,count,times, prizes));
            }

            // Steps are sorted numerically after parsing. For example, keys "10" and "2" end up as
            // steps 2 then 10, independent of JSON order.
            referrals.Sort((a, b) =>
            {
                if (a.Step > b.Step) return 1;
                if (a.Step < b.Step) return -1;
                return 0;
            });

            result.ReferralsInfo = new BasicParams.ReferralsInfo(referrals);

            return result;
        }

        /// <summary>
        /// This throws on any call, so Newtonsoft can only use the converter where it is chosen
        /// directly, such as through a JsonConverter attribute, and not when it is looked up in a
        /// serializer's Converters list.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
