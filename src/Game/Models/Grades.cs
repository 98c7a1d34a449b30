/*
 * Models for grade and monster tuning data, filled by Newtonsoft.Json from JSON. Json.NET writes
 * the private setters through their JsonProperty names, and the parameterless constructors let it
 * create the objects. GradesLevelsInfo and GradesKoeffsInfo wrap dictionaries with int keys and
 * return null for a missing key. GradeMobTypeKoeffsInfo returns 0 instead. The enum keys (MobType,
 * Characteristic) are stored as their integer values and cast back only for lookup and logging.
 * MonsterMeta.Update and MonsterParams.Update copy one loaded instance's values into another, and
 * each Print method writes the loaded values to the Unity log.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Models {
	[System.Serializable]
	public class GradesGeneralInfo {
		/// <summary>
		/// Json.NET uses this empty constructor and then sets each JsonProperty-mapped property
		/// through its private setter.
		/// </summary>
		public GradesGeneralInfo() {
		}

		[JsonProperty("awakening")]
		public int Awakening { get; private set; }

		[JsonProperty("totalBase")]
		public int TotalBase { get; private set; }

		[JsonProperty("totalNatGrade")]
		public int TotalNatGrade { get; private set; }

		[JsonProperty("hpKoef")]
		public int HpKoef { get; private set; }

		/// <summary>
		/// The es_* values are read as floats, so fractional values in the JSON keep their
		/// precision.
		/// </summary>
		[JsonProperty("es_default")]
		public float ExperienceScale_Default { get; private set; }

		[JsonProperty("es_idle")]
		public float ExperienceScale_Idle { get; private set; }

		[JsonProperty("es_offline")]
		public float ExperienceScale_Offline { get; private set; }

		[JsonProperty("es_boss")]
		public float ExperienceScale_Boss { get; private set; }

		[JsonProperty("es_global")]
		public float ExperienceScale_Global { get; private set; }

		[JsonProperty("es_player")]
		public float ExperienceScale_Player { get; private set; }

		[JsonProperty("es_powerup")]
		public float ExperienceScale_PowerUp { get; private set; }

		[JsonProperty("es_story")]
		public float ExperienceScale_Story { get; private set; }

		[JsonProperty("max_offline")]
		public int MaxOfflineMatches { get; private set; }

		[JsonProperty("offlineMatchDuration")]
		public int OfflineMatchDuration { get; private set; }

		[JsonProperty("magic_min")]
		public float Magic_Min { get; private set; }

		[JsonProperty("magic_max")]
		public float Magic_Max { get; private set; }

		[JsonProperty("exp_a")]
		public float Exp_A { get; private set; }

		[JsonProperty("exp_b")]
		public float Exp_B { get; private set; }

		[JsonProperty("exp_c")]
		public float Exp_C { get; private set; }

		/// <summary>
		/// Logs at warning level, so the dump shows up even when only warnings and errors are kept.
		/// </summary>
		public void Print() {
			Debug.LogWarning("Awakening: " + Awakening);
			Debug.LogWarning("TotalBase: " + TotalBase);
			Debug.LogWarning("TotalNatGrade: " + TotalNatGrade);
			Debug.LogWarning("HpKoef: " + HpKoef);

			Debug.LogWarning("Experience scales: " +  ExperienceScale_Default + "; " + 
												 ExperienceScale_Idle + "; " + 
												 ExperienceScale_Offline + "; " + 
												 ExperienceScale_Boss + "; " + 
												 ExperienceScale_Global + "; " +
			                                     ExperienceScale_Player + "; " +
			                                     ExperienceScale_PowerUp);


			Debug.LogWarning("Earn magic: [" + Magic_Min + ";" + Magic_Max + "]");
		}
	}

	[System.Serializable]
	public class GradesLevelsInfo {
		/// <summary>
		/// Stores the given dictionary reference as is, so later changes to that dictionary show
		/// through Levels.
		/// </summary>
		public GradesLevelsInfo(Dictionary<int, GradeLevelInfo> lvls) {
			Levels = lvls;
		}

		public Dictionary<int, GradeLevelInfo> Levels { get; private set; }

		/// <summary>
		/// Returns null for a level with no entry, so callers must check before reading fields,
		/// e.g. GetLevelInfo(7) is null unless key 7 was loaded.
		/// </summary>
		public GradeLevelInfo GetLevelInfo(int level) {
			GradeLevelInfo res;
			if (Levels.TryGetValue(level, out res)) {
				return res;
			}
			return null;
		}

		/// <summary>
		/// Prints each level between separator lines, calling the entry's own Print, which needs
		/// that entry's Awake array to be set.
		/// </summary>
		public void Print() {
			foreach (var kvp in Levels) {
				Debug.LogWarning("====="+kvp.Key+"=====");
				kvp.Value.Print();
				Debug.LogWarning("==========");
			}
		}
	}

	[System.Serializable]
	public class GradesKoeffsInfo {
		public GradesKoeffsInfo(Dictionary<int, GradeMobTypeKoeffsInfo> mb) {
			MobTypes = mb;
		}

		/// <summary>
		/// Keys are the integer values of MonstersManager.MobType; GetKoeffs and Print convert
		/// between the two.
		/// </summary>
		[JsonProperty("koeffs")]
		public Dictionary<int, GradeMobTypeKoeffsInfo> MobTypes { get; private set; }

		/// <summary>
		/// The enum is cast to int for the lookup, and a type with no entry yields null rather than
		/// an empty set of coefficients.
		/// </summary>
		public GradeMobTypeKoeffsInfo GetKoeffs(MonstersManager.MobType type) {
			GradeMobTypeKoeffsInfo res;
			if (MobTypes.TryGetValue((int)type, out res)) {
				return res;
			}
			return null;
		}

		public void Print() {
			foreach (var kvp in MobTypes) {
				Debug.LogWarning("====="+(MonstersManager.MobType)kvp.Key+"=====");
				kvp.Value.Print();
				Debug.LogWarning("==========");
			}
		}
	}

	/// <summary>
	/// Deserialization goes through GradeMobeTypeKoeffsConverter, which builds the dictionary
	/// handed to the constructor below.
	/// </summary>
	[System.Serializable]
	[JsonConverter(typeof(GradeMobeTypeKoeffsConverter))]
	public class GradeMobTypeKoeffsInfo {
		public GradeMobTypeKoeffsInfo(Dictionary<int, int> koeffs) {
			Koeffs = koeffs;
		}

		public Dictionary<int, int> Koeffs { get; private set; }

		/// <summary>
		/// A characteristic with no entry reads as 0, so a missing key and an explicit 0 look the
		/// same to callers.
		/// </summary>
		public int GetValue(MonstersManager.Characteristic ch) {
			int res;
			if (Koeffs.TryGetValue((int)ch, out res)) {
				return res;
			}
			return 0;
		}

		public void Print() {
			foreach (var kvp in Koeffs) {
				Debug.LogWarning(((MonstersManager.Characteristic) kvp.Key) + ": " + kvp.Value);
			}
		}
	}

	[System.Serializable]
	public class GradeLevelInfo {
		/// <summary>
		/// Per-awakening price entry; GradeLevelInfo holds these in an array read from "awake".
		/// </summary>
		[System.Serializable]
		public class GradeLevelAwakeInfo {
			public GradeLevelAwakeInfo() {
			}

			[JsonProperty("p_s_elem")]
			public int PriceStoneElement { get; private set; }

			[JsonProperty("p_s_magic")]
			public int PriceStoneMagic { get; private set; }

			public string MyToString() {
				return "{\"PriceStoneElement\": \"" + PriceStoneElement + " " + PriceStoneMagic + "\"}";
			}
		}

		public GradeLevelInfo() {
		}

		[JsonProperty("nextPrev")]
		public float NextPrev { get; private set; }

		[JsonProperty("maxMin")]
		public float MaxMin { get; private set; }

		[JsonProperty("maxLevel")]
		public int MaxLevel { get; private set; }

		[JsonProperty("MonstersToEvolve")]
		public int MonstersToEvolve { get; private set; }

		[JsonProperty("exp_a")]
		public float Exp_A { get; private set; }

		[JsonProperty("exp_b")]
		public float Exp_B { get; private set; }

		[JsonProperty("exp_c")]
		public float Exp_C { get; private set; }

		[JsonProperty("exp_mon_min")]
		public int Exp_For_PowerUp_Level_1 { get; private set; }

		[JsonProperty("exp_mon_max")]
		public int Exp_For_PowerUp_Level_Max { get; private set; }

		[JsonProperty("exp_kill_min")]
		public int Exp_For_Kill_Level_1 { get; private set; }

		[JsonProperty("exp_kill_max")]
		public int Exp_For_Kill_Level_Max { get; private set; }

		[JsonProperty("evolve")]
		public int Price_Evolve { get; private set; }

		[JsonProperty("powerup")]
		public int Price_PowerUp { get; private set; }

		/// <summary>
		/// Print walks this array by index, so it must be present in the JSON before Print is
		/// called.
		/// </summary>
		[JsonProperty("awake")]
		public GradeLevelAwakeInfo[] Awake { get; private set; }
		
		public void Print() {
			Debug.LogWarning("NextPrev: " + NextPrev);
			Debug.LogWarning("MaxMin: " + MaxMin);
			Debug.LogWarning("MaxLevel: " + MaxLevel);
			Debug.LogWarning("MonstersToEvolve: " + MonstersToEvolve);
			Debug.LogWarning("Experience: " + Exp_A + ";" + Exp_B + ";" + Exp_C);
			Debug.LogWarning("Monsters as material exp: " + Exp_For_PowerUp_Level_1 + ";" + Exp_For_PowerUp_Level_Max);
			Debug.LogWarning("Monsters kill exp: " + Exp_For_Kill_Level_1 + ";" + Exp_For_Kill_Level_Max);

			for (int i = 0; i < Awake.Length; i++) {
				Debug.LogWarning("Awake["+i+"]: " + Awake[i].MyToString());
			}
		}
	}

	[System.Serializable]
	public class MonsterMeta
	{
		public MonsterMeta () { }

		/// <summary>
		/// CharacteristicConverter turns the "koeffs" JSON into a dictionary keyed by the
		/// Characteristic enum's integer value.
		/// </summary>
		[JsonProperty("koeffs")]
		[JsonConverter(typeof(CharacteristicConverter))]
		public Dictionary<int, float> CharacteristicKoeff { get; private set; }

		[JsonProperty("params")]
		public MonsterParams Params { get; private set; }

		/// <summary>
		/// Replaces the coefficient dictionary reference but updates Params in place, so code
		/// holding this Params object sees the new values; this instance's Params must already be
		/// set.
		/// </summary>
		public void Update(MonsterMeta monster)
		{
			CharacteristicKoeff = monster.CharacteristicKoeff;
			Params.Update(monster.Params);
		}

		public void Print() {
			Debug.Log("=====");
			Params.Print();
			foreach (var kvp in CharacteristicKoeff) {
                Debug.Log("CharacteristicKoeff: " + kvp.Key + "[" + (MonstersManager.Characteristic)kvp.Key + "] => " + kvp.Value);
            }
			Debug.Log("=====");
		}
	}

	[System.Serializable]
	public class MonsterParams
	{
		/// <summary>
		/// With Populate, a missing "mobType" becomes Attack; StringEnumConverter reads the value
		/// as an enum name string.
		/// </summary>
		[JsonProperty("mobType", DefaultValueHandling = DefaultValueHandling.Populate)]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		[DefaultValue(MonstersManager.MobType.Attack)]
		public MonstersManager.MobType MobType;

		[JsonProperty("elementType", DefaultValueHandling = DefaultValueHandling.Populate)]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		[DefaultValue(global::ElementType.Fire)]
		public ElementType ElementType { get; private set; }

		[JsonProperty("name")]
		public string Name { get; private set; }

		[JsonProperty("awk_hp")]
		public int m_AwakenedHP { get; private set; }

		[JsonProperty("awk_atk")]
		public int m_AwakenedATK { get; private set; }

		[JsonProperty("awk_def")]
		public int m_AwakenedDEF { get; private set; }

		[JsonProperty("naturalGrade")]
		public int m_NaturalGrade { get; private set; }

		/// <summary>
		/// A missing "p_awake" gives 1, and a missing "drop" gives 0.
		/// </summary>
		[JsonProperty("p_awake", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1)]
		public int m_AwakePriceNumber { get; private set; }

		[JsonProperty("drop", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(0)]
		public int m_DropPlace{ get; private set; }
		
		[JsonProperty("assetFolder")]
		public string AssetFolder { get; private set; }

		[JsonProperty("assetName")]
		public string AssetName {get; private set; }

		/// <summary>
		/// StringToListSplitConverter turns the "attacks" JSON value into a string array.
		/// </summary>
		[JsonProperty("attacks")]
		[JsonConverter(typeof(StringToListSplitConverter))]
		public string[] Attacks { get; private set; }

		/// <summary>
		/// A missing "scale" gives 1.
		/// </summary>
		[JsonProperty("scale", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1)]
		public float m_Scale { get; private set; }

		/// <summary>
		/// Copies every JSON-mapped value from pms; the Attacks array is shared by reference, not
		/// copied.
		/// </summary>
		public void Update(MonsterParams pms){
			Name = pms.Name;
			ElementType = pms.ElementType;
			MobType = pms.MobType;
			AssetFolder = pms.AssetFolder;
			AssetName = pms.AssetName;
			m_AwakenedHP = pms.m_AwakenedHP;
			m_AwakenedATK = pms.m_AwakenedATK;
			m_AwakenedDEF = pms.m_AwakenedDEF;
			m_NaturalGrade = pms.m_NaturalGrade;
			m_AwakePriceNumber = pms.m_AwakePriceNumber;
			m_DropPlace = pms.m_DropPlace;
			Attacks = pms.Attacks;
			m_Scale = pms.m_Scale;
		}

		/// <summary>
		/// True only for a Material mob whose Name is exactly "Mascot_Light" (ordinal,
		/// case-sensitive comparison); every other combination returns false.
		/// </summary>
		public bool IsBorthAtMaxLevel() {
			return MobType == MonstersManager.MobType.Material && string.Equals(Name, "Mascot_Light");
		}

		public void Print() {
			Debug.Log("Name: " + Name);
			Debug.Log("AssetFolder: " + AssetFolder);
			Debug.Log("AssetName: " + AssetName);
			Debug.Log("MobType: " + MobType);
			Debug.Log("ElementType: " + ElementType);
		}
	}
}
