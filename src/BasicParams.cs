/*
 * Holds the game's global balance data in static fields and exposes it through static getters used
 * by combat, summoning, shop, rune and tutorial code. InitParams fills almost all of these fields
 * at once from a BasicParamsMeta, so it must run before the getters are used. The exception is the
 * grades data, which AddGradesInfo sets separately. Combat damage goes through
 * TryToChangeDamageWithRelations, which combines the element relation, glancing, critical and
 * crushing rolls and ArmorClass into one rescaled damage value plus action flags. Nested types
 * model prices, reward items, scroll summons, hero slot extensions, referral steps and rune
 * tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Game;
using Game.Models;
using Game.Utils;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using FENNOVO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Main;
using static DungeonsManager;

public class BasicParams
{
	/// <summary>
	/// Indexed by (int)ElementType. InitParams replaces this array with the one from the meta, so
	/// the initial six default colours are only placeholders.
	/// </summary>
	private static Color[] m_ColorsByElement = new Color[6];
	/// <summary>
	/// Stays a six-slot array. InitParams copies each element colour into it with alpha forced to
	/// 0.1, giving a faint variant of the same hue.
	/// </summary>
	private static Color[] m_ColorsByElement2 = new Color[6];
	private static Color[] m_ColorsByQuality = new Color[5];

	/// <summary>
	/// Jagged table indexed [attacker element][target element]. InitParams assigns it whole from
	/// the meta; AddAdvantage can also edit it in place.
	/// </summary>
	private static Relation[][] m_Relation;

	/// <summary>
	/// Set only through AddGradesInfo, independently of InitParams, and stays null until then.
	/// </summary>
	private static Game.Models.GradesMeta m_GradesMeta;


	public static void AddGradesInfo(Game.Models.GradesMeta meta)
	{
		m_GradesMeta = meta;
	}

	public static Game.Models.GradesMeta GetGradesInfo()
	{
		return m_GradesMeta;
	}

	#region Классы параметров
	private static HitParams m_CrushingHit;

	private static HitParams m_GlancingHit;

	public static GameConstants m_GameConstants;

	private static WaitingClass m_WaitingClass;

	public static SummonClass m_SummonClass;

	private static HeroSlots m_HeroSlots;

	private static ArmorClass m_ArmorClass;

	[Serializable]
	public class HitParams
	{
		[JsonProperty("chance")]
		private int m_Chance;

		[JsonProperty("damageScale")]
		private int m_DamageScale;

		public HitParams(int chance, int damageScale)
		{
			this.m_Chance = chance;

			this.m_DamageScale = damageScale;
		}

		/// <summary>
		/// Starts from the configured chance only when useDefaultValue is set, otherwise from 0,
		/// then adds the monster's extra stat as a rounded percentage. The damage scale is added
		/// only if the total is positive and the roll passes. Example: chance 20 plus a stat worth
		/// 5 gives 25; on success a damageScale of 30 raises dm from 1.0 to 1.3. The return value
		/// tells the caller whether the hit type happened.
		/// </summary>
		public bool TryToChangeDamageMultiplier(ref float dm, bool useDefaultValue, MonsterOnTheField mf, MonsterOnTheField.AdditionalStats stat)
		{
			int num = useDefaultValue ? m_Chance : 0;

			num += HelpMethods.RoundPercentage(mf.GetAdditionalStat(stat));

			if (num > 0 && HelpMethods.CheckProbability(num))
			{
				dm += (float)this.m_DamageScale * 0.01f;

				return true;
			}

			return false;
		}
	}

	[Serializable]
	public class ArmorClass
	{
		[JsonProperty("arm_a")]
		private float A;

		[JsonProperty("arm_b")]
		private float B;

		[JsonProperty("arm_c")]
		private float C;

		public ArmorClass(float a, float b, float c)
		{
			this.A = a;

			this.B = b;

			this.C = c;
		}

		/// <summary>
		/// Returns a multiplier rather than a subtracted amount, and it shrinks as defense grows.
		/// Example: A=1000, B=1000, C=1 and defense 500 give 1000/1500 ≈ 0.667. If B + C*defense
		/// reaches 0, float division yields infinity instead of throwing.
		/// </summary>
		public float CalculateDamageReductionFromDefense(int defense)
		{
			return this.A / (this.B + this.C * (float)defense);
		}
	}

	[Serializable]
	public class GameConstants
	{
		[JsonProperty("energyDefaultRecoverTime")]
		public int m_EnergyDefaultRecoverTime;

		[JsonProperty("arenaEnergyDefaultRecoverTime")]
		public int m_ArenaEnergyDefaultRecoverTime;

		[JsonProperty("criticalRateIncreaseOfAdvantage")]
		public int CriticalRateIncreaseOfAdvantage;

		[JsonProperty("damageChangeOfDisadvantage")]
		public int DamageChangeOfDisadvantage;

		[JsonProperty("minimumResistance")]
		public int MinimumResistance;

		[JsonProperty("energy_speed")]
		public float EnergyKoeffFromSpeed;
		[JsonProperty("Sc_Buff_ATK")]
		public float m_Buff_ATK_Scale;
		[JsonProperty("Sc_Buff_DEF")]
		public float m_Buff_DEF_Scale;
		[JsonProperty("Sc_Buff_SPD")]
		public float m_Buff_SPD_Scale;
		[JsonProperty("Sc_Buff_CRIR")]
		public float m_Buff_CRIR_Scale;
		[JsonProperty("Sc_Buff_CRI_Resist")]
		public float m_Buff_m_Buff_CRI_Resist_Scale;
		[JsonProperty("Sc_Buff_Heal")]
		public float m_Buff_Heal_Scale;
		[JsonProperty("Sc_Buff_Reflect")]
		public float m_Buff_Reflect_Scale;
		[JsonProperty("Sc_Buff_DMG")]
		public float m_Buff_DMG_Scale;
		[JsonProperty("Sc_Buff_Weak")]
		public float m_Buff_Weak_Scale;
		[JsonProperty("Sc_Buff_Crush")]
		public float m_Buff_Crush_Scale;
		[JsonProperty("Sc_DMG_Attack")] 
		public float m_DMG_Attack;
		[JsonProperty("Sc_DMG_Super")] 
		public float m_DMG_Super;
		[JsonProperty("Sc_DMG_In")] 
		public float m_DMG_In;
		[JsonProperty("Sc_DMG_Out")] 
		public float m_DMG_Out; 
		[JsonProperty("speed_scale")]
		public float m_SpeedScale;
		[JsonProperty("energy_scale")]
		public float m_EnergyScale;
		[JsonProperty("defeat_exp_scale")]
		public float m_DefeatExpScale;
		[JsonProperty("energy_base")]
		public int m_EnergyBase;
		[JsonProperty("energy_per_level")]
		public int m_EnergyPerLevel;
		[JsonProperty("max_arena_energy")]
		public int m_MaxArenaEnergy;
		[JsonProperty("discord")] 
		public string m_DiscordLink;
		[JsonProperty("heal_wave")]
		public float m_Heal_After_Wave;
		[JsonProperty("damage_energy")]
		public float m_DamageEnergyRestore;
		[JsonProperty("changeName")]
		public int m_ChangeNamePrice;
		[JsonProperty("arena_win")]
		public int m_ArenaWinPoints;
		[JsonProperty("arena_lose")]
		public int m_ArenaLosePoints;
		[JsonProperty("arena_draw")]
		public int m_ArenaDrawPoints;
		[JsonProperty("matchtime")]
		public int m_MatchTime;
		[JsonProperty("rating_win")]
		public int m_ArenaWinRating;
		[JsonProperty("rating_lose")]
		public int m_ArenaLoseRating;
	}

	[Serializable]
	public class WaitingClass
	{
		[JsonProperty("walkingTimeBetweenWaves")]
		public float m_WalkingTimeBetweenWaves = 1f;
	}

	public class DoublePrice
	{
		public Price m_OriginalPrice;
		public Price m_AlternativePrice;

		public DoublePrice(Price original, Price alt)
		{
			m_OriginalPrice = original;
			m_AlternativePrice = alt;
		}
	}

	[Serializable]
	public class Item
	{
		[JsonProperty("dropType")]
		[JsonConverter(typeof(StringEnumConverter))]
		[DefaultValue(DropInLevel.DropType.Resource)]
		public DropInLevel.DropType m_ItemType;

		/// <summary>
		/// The base does nothing, so a plain Item with only a drop type gives no reward. Subclasses
		/// call it first and then grant their own content.
		/// </summary>
		public virtual void GiveToPlayer(PlayerInfo playerInfo)
		{
		}
	}

	[Serializable]
	public class ItemEvent : Item
	{
		[JsonProperty("eventName")]
		public string m_EventName;

		public override void GiveToPlayer(PlayerInfo playerInfo)
		{
			base.GiveToPlayer(playerInfo);

			playerInfo.StartLocalEvent(m_EventName);
		}
	}

	[Serializable]
	public class ItemRunes : Item
	{
		[JsonProperty("runeType")]
		public RuneType m_RuneType;

		[JsonProperty("gradeProbability", DefaultValueHandling = DefaultValueHandling.Ignore)]
		[JsonConverter(typeof(Game.Utils.Json.Converters.StringToArrayConverter<float>), ',')]
		[DefaultValue(null)]
		public float[] m_GradeProbability;

		[JsonProperty("qualityProbability", DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		[JsonConverter(typeof(Game.Utils.Json.Converters.StringToArrayConverter<float>), ',')]
		public float[] m_QualityProbability;

		[JsonProperty("count")]
		public int m_Count;

		/// <summary>
		/// Grade and quality are rolled once through the player's SavedDropChances, so every rune
		/// in this batch shares them. Only the slot varies between runes, and the type varies only
		/// when it is random.
		/// </summary>
		public override void GiveToPlayer(PlayerInfo playerInfo)
		{
			base.GiveToPlayer(playerInfo);

			SavedDropChances chance = playerInfo.m_SavedDropChances;

			int grade = chance.GetRandomRuneGrade(m_GradeProbability);
			int quality = chance.GetRandomRuneQuality(m_QualityProbability);

			// A stored type of 0 means any type. Random.Range with int bounds excludes the upper
			// bound, so the pick is one of the values 1 to 10.
			RuneType type = m_RuneType == 0 ? (RuneType)UnityEngine.Random.Range(1, 11) : m_RuneType;

			// Acts as a bag of the six slot numbers. Runes take distinct slots until all six are
			// used, and then the bag refills. Example: a count of 8 gives six different slots
			// followed by two more from a fresh bag.
			List<int> slots = new List<int>();

			for (int i = 0; i < m_Count; i++)
			{
				if (slots.Count == 0)
				{
					for (int q = 1; q <= 6; q++)
					{
						slots.Add(q);
					}
				}
				// With one slot left the index is plainly 0, so no random call is made.
				int rand = slots.Count == 1 ? 0 : UnityEngine.Random.Range(0, slots.Count);
				int sl = slots[rand];
				slots.RemoveAt(rand);

				Rune rune = Rune.GenerateRune((GeneralQuality)quality, grade, sl, type);

				playerInfo.AddRuneFromOutside(rune);
			}
		}


	}

	[Serializable]
	public class Price
	{
		[Serializable]
		public class OneResource
		{
			[JsonProperty("resourceType")]
			[JsonConverter(typeof(StringEnumConverter))]
			public PlayerInfo.ResourceType m_Type;

			/// <summary>
			/// The amount lives in a ProtectedInt. JSON reads and writes it through the m_Amount
			/// property, which carries the resourceAmount name.
			/// </summary>
			private Game.Utils.Types.ProtectedInt _Amount = new Game.Utils.Types.ProtectedInt(0);

			public OneResource(PlayerInfo.ResourceType type, int amount)
			{
				m_Type = type;
				m_Amount = amount;
			}

			[JsonProperty("resourceAmount")]
			public int m_Amount
			{
				get
				{
					return _Amount.Value;
				}
				set
				{
					_Amount.Value = value;
				}
			}

			public void Print()
			{
				Debug.Log(m_Type.ToString() + " > " + m_Amount);
			}

			public string GetStringAmount()
			{
				return m_Amount.ToString();
			}
		}

		[JsonProperty("resources")]
		public List<OneResource> m_Resourses = new List<OneResource>();

		/// <summary>
		/// Created on first access and then shared by every caller.
		/// </summary>
		private static Price _ZeroPrice;

		public static Price ZeroPrice 
		{
			get
			{
				if (_ZeroPrice == null)
				{
					_ZeroPrice = new Price(PlayerInfo.ResourceType.Magic, 0);
				}

				return _ZeroPrice;
			}
		}

		private static Price _ZeroEnergyPrice;

		public static Price ZeroEnergyPrice
		{
			get
			{
				if (_ZeroEnergyPrice == null)
				{
					_ZeroEnergyPrice = new Price(PlayerInfo.ResourceType.Energy, 0);
				}

				return _ZeroEnergyPrice;
			}
		}

		public Price()
		{
		}

		public Price(List<OneResource> resources)
		{
			m_Resourses = resources;
		}

		public Price(PlayerInfo.ResourceType type, int amount)
		{
			OneResource one = new OneResource(type, amount);
			m_Resourses.Add(one);
		}

		/// <summary>
		/// Merges amounts by type, so a Price holds at most one entry per type when built only
		/// through this method. Example: adding 50 Gems to a price with 20 Gems gives a single 70
		/// Gems entry, while an unseen type is appended.
		/// </summary>
		public void AddResourses(PlayerInfo.ResourceType type, int amount)
		{
			for (int i = 0; i < m_Resourses.Count; i++)
			{
				if (m_Resourses[i].m_Type == type)
				{
					m_Resourses[i].m_Amount += amount;
					return;
				}
			}
			m_Resourses.Add(new OneResource(type, amount));
		}

		public void AddResourse(OneResource res)
		{
			AddResourses(res.m_Type, res.m_Amount);
		}

		/// <summary>
		/// Goes through AddResourse for each entry, so types shared with the other price are summed
		/// rather than duplicated. The other price is not changed.
		/// </summary>
		public void AddPrice(Price price)
		{
			for (int i = 0; i < price.m_Resourses.Count; i++)
			{
				AddResourse(price.m_Resourses[i]);
			}
		}

		/// <summary>
		/// Zeroes every amount but keeps the entries and their types, unlike ClearResources, which
		/// empties the list.
		/// </summary>
		public void ClearPricesAmount()
		{
			for (int i = 0; i < m_Resourses.Count; i++)
			{
				m_Resourses[i].m_Amount = 0;
			}
		}

		public void ClearResources()
		{
			m_Resourses.Clear();
		}

		public bool HasResourceType(PlayerInfo.ResourceType type)
		{
			for (int i = 0; i < m_Resourses.Count; i++)
			{
				if (m_Resourses[i].m_Type == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first entry whose type the UI can show (Magic, Gems or Energy), in list
		/// order, or null when there is none.
		/// </summary>
		public OneResource GiveUIPrice()
		{
			for (int i = 0; i < m_Resourses.Count; i++)
			{
				if (isResourceAllowedInUI(m_Resourses[i]))
				{
					return m_Resourses[i];
				}
			}

			return null;
		}

		private bool isResourceAllowedInUI(OneResource resource)
		{
			switch (resource.m_Type)
			{
				case PlayerInfo.ResourceType.Magic:
				case PlayerInfo.ResourceType.Gems:
				case PlayerInfo.ResourceType.Energy:
					return true;
			}

			return false;
		}
	}

	public class SummonClass
	{
		public List<Summon> m_Summons = new List<Summon>();

		public SummonClass(List<Summon> smns)
		{
			m_Summons = smns;
		}

		/// <summary>
		/// Searches summons in list order and returns the first whose price contains the requested
		/// scroll type. The "as" cast gives null if that summon is not a ScrollSummon, and null is
		/// also returned when no summon matches.
		/// </summary>
		public ScrollSummon GetScrollSummon(PlayerInfo.ResourceType scrollType)
		{
			for (int i = 0; i < m_Summons.Count; i++)
			{
				List<Price.OneResource> resources = m_Summons[i].m_Price.m_Resourses;

				for (int q = 0; q < resources.Count; q++)
				{
					if (PlayerInfo.IsScroll(resources[q].m_Type) && scrollType == resources[q].m_Type)
					{
						return m_Summons[i] as ScrollSummon;
					}
				}
			}

			return null;
		}

		public class Summon
		{
			public string m_Name;
			public Price m_Price;
			public bool m_Enable = true;
			public bool m_ShowIfNoResources = true;

			public Summon(string name, Price price, bool show, bool enable)
			{
				m_Name = name;
				m_Price = price;
				m_ShowIfNoResources = show;
				m_Enable = enable;
			}

			/// <summary>
			/// The base shows the entry only according to its flag. ScrollSummon adds a check on
			/// the player's resources.
			/// </summary>
			public virtual bool CanShowInStore(PlayerInfo info)
			{
				return m_ShowIfNoResources;
			}

			public virtual MyMonster PerformSummon(PlayerInfo info)
			{
				return null;
			}

			public virtual void ApplyUIImage(Image image)
			{

			}

			public virtual void UpdateCurrentResources(GUIScrollInfo info, PlayerInfo pInfo)
			{
			}

			/// <summary>
			/// Both calls are virtual, so an override of either method also takes effect when this
			/// base routine runs.
			/// </summary>
			public virtual void LocalizeAndPutText(GUIScrollInfo info, PlayerInfo pInfo)
			{
				UpdateCurrentResources(info, pInfo);
				ApplyUIImage(info.m_Image);
			}

			public virtual int GetMinGrade()
			{
				return 0;
			}

			/// <summary>
			/// Reports how many of the first scroll-type resource in the price the player owns. It
			/// returns 0 when the price contains no scroll.
			/// </summary>
			public int GetAmountForNotification(PlayerInfo info)
			{
				for (int i = 0; i < m_Price.m_Resourses.Count; i++)
				{
					if (PlayerInfo.IsScroll(m_Price.m_Resourses[i].m_Type))
					{
						return info.GetResources(m_Price.m_Resourses[i].m_Type);
					}
				}

				return 0;
			}
		}

		public class ScrollSummon : Summon
		{
			public byte[] m_ElementType;

			public Color m_Color;

			/// <summary>
			/// Index i stands for grade i+1 in GetMinGrade and in the range text built by
			/// LocalizeAndPutText.
			/// </summary>
			public float[] m_SummonChances = new float[6];

			private float m_AwakeChance;

			public ScrollSummon(string name, Price price, byte[] elemType, Color color, float awakeChance, float[] sumChanges, bool show, bool enable)
				: base(name, price, show, enable)
			{
				m_ElementType = elemType;

				m_AwakeChance = awakeChance;

				m_SummonChances = sumChanges;

				m_Color = color;
			}

			/// <summary>
			/// Returns the 1-based position of the first chance above 0.001. Example: chances {0,
			/// 0, 0.4, 0.6} give 3. With no such chance it falls back to 0 from the base.
			/// </summary>
			public override int GetMinGrade()
			{
				for (int i = 0; i < m_SummonChances.Length; i++)
				{
					if (m_SummonChances[i] > 0.001f)
					{
						return i + 1;
					}
				}

				return base.GetMinGrade();
			}

			/// <summary>
			/// When the flag alone does not allow showing, the entry is shown only if the player
			/// has enough of the first scroll resource in the price. A price without any scroll
			/// type is always shown.
			/// </summary>
			public override bool CanShowInStore(PlayerInfo info)
			{
				if (base.CanShowInStore(info))
				{
					return true;
				}

				for (int i = 0; i < m_Price.m_Resourses.Count; i++)
				{
					if (PlayerInfo.IsScroll(m_Price.m_Resourses[i].m_Type))
					{
						return info.IsResourcesEnough(m_Price.m_Resourses[i], 1);
					}
				}

				return true;
			}

			/// <summary>
			/// The grade is rolled from m_SummonChances through the player's SavedDropChances.
			/// Quality may be raised by the awakening roll. An active tutorial can replace the
			/// random monster.
			/// </summary>
			public override MyMonster PerformSummon(PlayerInfo info)
			{
				base.PerformSummon(info);

				SavedDropChances chance = info.m_SavedDropChances;

				int monsterGrade = chance.GetRandomSummon(m_SummonChances);

				GeneralQuality quality = GeneralQuality.Common;

				// The awakening step runs only when this summon's own awakening chance exceeds
				// 0.01. Below that, quality stays Common and the stored chance is left alone.
				if (m_AwakeChance > 0.01f)
				{
					// The player's stored chance builds up across summons. Example: stored 40 plus
					// this summon's 30 gives 70. A roll at or below 70 makes the result Epic and
					// stores -30; a miss stores 70, so the next attempt starts higher.
					float curAwakenChance = chance.GetAwakenedChance() + m_AwakeChance;

					if (HelpMethods.GetRandom() <= curAwakenChance)
					{
						quality = GeneralQuality.Epic;

						curAwakenChance -= 100;
					}
					chance.SetAwakenedChance(curAwakenChance);
				}

				Monster resultMonster = null;

				// The tutorial's monster takes priority. The random pick happens only when there
				// is no tutorial or it returns no monster.
				if (info.m_TutorialNew != null)
				{
					resultMonster = info.m_TutorialNew.GetMonsterForSummon();
				}

				if (resultMonster == null)
				{
					// Passes the rolled grade plus one and the allowed element list to the monster
					// lookup.
					resultMonster = MonstersManager.GetRandomMonster(monsterGrade + 1, m_ElementType);
				}

				MyMonster myMonster = null;

				// If neither source yields a monster, the method returns null and nothing is
				// summoned.
				if (resultMonster != null)
				{
					myMonster = MyMonster.SummonMonster(resultMonster, info.RequestInstanceId(), quality, info);
				}

				return myMonster;
			}

			/// <summary>
			/// The material is cleared before the sprite is set. The icon is the first scroll-type
			/// resource's icon, or else the first resource's icon; an empty price leaves the sprite
			/// unchanged.
			/// </summary>
			public override void ApplyUIImage(Image image)
			{
				base.ApplyUIImage(image);
				image.material = null;

				for (int i = 0; i < m_Price.m_Resourses.Count; i++)
				{
					if (PlayerInfo.IsScroll(m_Price.m_Resourses[i].m_Type))
					{
						image.sprite = ResourceIconDataBase.Instance.GetResourceIcon(m_Price.m_Resourses[i].m_Type);

						return;
					}
				}


				if (m_Price.m_Resourses.Count > 0)
				{
					image.sprite = ResourceIconDataBase.Instance.GetResourceIcon(m_Price.m_Resourses[0].m_Type);
				}
			}

			/// <summary>
			/// Shows the player's count of the same resource that ApplyUIImage picks, along with
			/// whether one summon's worth is affordable. An empty price updates nothing.
			/// </summary>
			public override void UpdateCurrentResources(GUIScrollInfo info, PlayerInfo pInfo)
			{
				base.UpdateCurrentResources(info, pInfo);

				for (int i = 0; i < m_Price.m_Resourses.Count; i++)
				{
					if (PlayerInfo.IsScroll(m_Price.m_Resourses[i].m_Type))
					{
						info.UpdateCurrentResources(pInfo.GetResources(m_Price.m_Resourses[i].m_Type).ToString(), pInfo.IsResourcesEnough(m_Price.m_Resourses[i], 1));

						return;
					}
				}

				if (m_Price.m_Resourses.Count > 0)
				{
					info.UpdateCurrentResources(pInfo.GetResources(m_Price.m_Resourses[0].m_Type).ToString(), pInfo.IsResourcesEnough(m_Price.m_Resourses[0], 1));
				}
			}

			public override void LocalizeAndPutText(GUIScrollInfo info, PlayerInfo pInfo)
			{
				base.LocalizeAndPutText(info, pInfo);

				// These start values are replaced by the first chance above 0.01. If no chance
				// passes, the text becomes "100-1".
				int minGrade = 99;
				int maxGrade = 0;

				for (int i = 0; i < m_SummonChances.Length; i++)
				{
					if (m_SummonChances[i] > 0.01f)
					{
						if (i > maxGrade)
						{
							maxGrade = i;
						}
						if (i < minGrade)
						{
							minGrade = i;
						}
					}
				}

				// Positions are shifted to 1-based grades. Example: positive chances at indexes 2
				// to 4 give "3-5".
				string gradeStr = (minGrade + 1) + "-" + (maxGrade + 1);
				string type = null;

				for (int i = 0; i < m_Price.m_Resourses.Count; i++)
				{
					if (PlayerInfo.IsScroll(m_Price.m_Resourses[i].m_Type))
					{
						type = LocalizeHelper.LocalizeString("Scrolls");

						break;
					}
				}

				// Without a scroll in the price, the loop overwrites the label on each pass, so
				// the localized name of the last resource is the one used.
				if (type == null)
				{
					for (int i = 0; i < m_Price.m_Resourses.Count; i++)
					{
						type = LocalizeHelper.LocalizeResources(m_Price.m_Resourses[i].m_Type);
					}
				}

				info.PutMainData(m_Name, gradeStr, type);
			}
		}
	}

	/// <summary>
	/// Read from JSON through HeroSlotsConverter rather than through attributes on its fields.
	/// </summary>
	[JsonConverter(typeof(HeroSlotsConverter))]
	public class HeroSlots
	{
		public HeroSlotsParams m_Params;

		public List<DoublePrice> m_PricingPerSize = new List<DoublePrice>();

		public HeroSlots(HeroSlotsParams pms, List<DoublePrice> list)
		{
			m_Params = pms;
			m_PricingPerSize = list;
		}

		/// <summary>
		/// The extension count is clamped to the last list entry, so counts past the end reuse the
		/// final price. An empty list makes the index -1, and the list indexer throws.
		/// </summary>
		public DoublePrice GetPriceForExtentionPrivate(int extentions)
		{
			return m_PricingPerSize[Mathf.Min(extentions, m_PricingPerSize.Count - 1)];
		}

		/// <summary>
		/// More extensions can be bought while the count of bought extensions is below the number
		/// of price entries.
		/// </summary>
		public bool CanPurchaseMoreExtensionsPrivate(int extentions)
		{
			return extentions < m_PricingPerSize.Count;
		}

		/// <summary>
		/// Example: a default of 20 slots and 5 slots per purchase give 20 + 5*3 = 35 slots after
		/// three extensions.
		/// </summary>
		public int GetSlotsForExtentionsPrivate(int extentions)
		{
			return m_Params.m_Default + m_Params.m_SlotsPerPurchase * extentions;
		}

		[Serializable]
		public class HeroSlotsParams
		{
			[JsonProperty("default")]
			public int m_Default;

			[JsonProperty("SlotsPerPurchase")]
			public int m_SlotsPerPurchase;
		}
	}

	public class ReferralsInfo
	{
		private readonly List<StepInfo> m_ReferallsInfo;
		public ReferralsInfo(List<StepInfo> info)
		{
			m_ReferallsInfo = info;
		}

		/// <summary>
		/// Steps are 1-based. Step 1 reads element 0, and step 0 throws.
		/// </summary>
		public StepInfo GetStepInfo(int step)
		{
			return m_ReferallsInfo[step - 1];
		}

		public int GetStepsCount()
		{
			return m_ReferallsInfo.Count;
		}

		public class StepInfo
		{
			public StepInfo(int step, int level, int count, int times, List<Price.OneResource> reward)
			{
				Count = count;
				Level = level;
				Times = times;
				Step = step;
				Reward = reward;
			}

			public int Count { get; private set; }
			public int Level { get; private set; }
			public int Times { get; private set; }
			public int Step { get; private set; }
			public List<Price.OneResource> Reward { get; private set; }
		}
	}

	public class RunesInfo
	{
		public class RuneCharacteristicExtraBonusRange
		{
			public float m_From;
			public float m_To;
			private float step;

			public RuneCharacteristicExtraBonusRange(float from, float to)
			{
				m_From = from;
				m_To = to;

				// The range is split into 15 equal parts, so a hidden value of 0 maps to m_From
				// and 15 maps to m_To. Example: from 2 to 5 gives a step of 0.2, and a hidden
				// value of 5 maps to 3.
				step = (m_To - m_From) / 15f;
			}

			public float GetRealValueForHiddenValue(int hidden)
			{
				return m_From + hidden * step;
			}
		}

		public class RuneCharacteristicBonusInfo
		{
			public float m_Base;
			public float m_EachLevel;
			public float m_Max;

			public RuneCharacteristicBonusInfo(float b, float eachLevel, float max)
			{
				m_Base = b;
				m_EachLevel = eachLevel;
				m_Max = max;
			}
		}

		[Serializable]
		public class RunesBasicInfo
		{
			[JsonProperty("runePrefixChance")]
			public float m_RunePrefixChance;
			[JsonProperty("takeOffRunePrice")]
			private int m_TakeOffPriceHidden;
			[JsonProperty("sellingRuneStarsKoef")]
			public float m_SellingRuneStarskoef;
			[JsonProperty("sellingRuneStatsKoef")]
			public float m_SellingRuneStatskoef;
			[JsonProperty("sellingRuneTypeKoef")]
			public float m_SellingRuneTypekoef;
			[JsonProperty("sellingRuneBasePrice")]
			public float m_SellingRuneBasePrice;
		}

		public class LevelUpsInfo
		{
			public class LevelUpInfo
			{
				public LevelUpInfo(GeneralQuality q, int level, float chance, Dictionary<int, Price> price)
				{
					Rarity = q;
					Level = level;
					Chance = chance;

					m_Price = price;
				}

				public GeneralQuality Rarity { get; private set; }
				public int Level { get; private set; }
				public float Chance { get; private set; }

				private Dictionary<int, Price> m_Price;

				/// <summary>
				/// Unlike most lookups here, a missing grade throws an ArgumentException with
				/// rarity and level in the message instead of returning null.
				/// </summary>
				public Price GetPrice(int grade)
				{
					Price price;
					if(m_Price.TryGetValue(grade, out price))
					{
						return price;
					}

					throw new ArgumentException(string.Format("No price for {0} grade of {1} rune of {2} level", grade, Rarity.ToStringCached(), Level));
				}
			}

			private readonly Dictionary<int, LevelUpInfo> m_Info;
			public LevelUpsInfo(Dictionary<int, LevelUpInfo> info)
			{
				m_Info = info;
			}

			/// <summary>
			/// Equals the number of configured levels, which matches the highest level only if keys
			/// run without gaps.
			/// </summary>
			public int GetMaxLevel()
			{
				return m_Info.Count;
			}

			/// <summary>
			/// Returns null for a level with no entry, for example one past GetMaxLevel.
			/// </summary>
			public LevelUpInfo GetLevelUpInfo(int level)
			{
				LevelUpInfo lvlUp;
				if (m_Info.TryGetValue(level, out lvlUp))
				{
					return lvlUp;
				}

				return null;
			}
		}

		private readonly Dictionary<int, List<Rune.RuneCharacteristic>> m_CharacteristicsBySlot;
		private readonly Dictionary<int, Dictionary<int, RuneCharacteristicExtraBonusRange>> m_ExtraBonusPerLevel;
		private readonly Dictionary<int, Dictionary<int, RuneCharacteristicBonusInfo>> m_BonusPerLevel;
		private readonly Dictionary<int, int> m_ExtraBonusNumberByQuality;
		private readonly LevelUpsInfo m_LevelUpsInfo;
		private readonly RunesBasicInfo m_RunesBasicInfo;
		private readonly Dictionary<int, Price> m_TakeOffPrice;

		public RunesInfo(RunesBasicInfo basic, 
			Dictionary<int, List<Rune.RuneCharacteristic>> characteristicsBySlot, 
			Dictionary<int, Dictionary<int, RuneCharacteristicExtraBonusRange>> extraBonusPerLevel, 
			Dictionary<int, Dictionary<int, RuneCharacteristicBonusInfo>> bonusPerLevel, 
			Dictionary<int, int> extraBonusNumberByQuality,
			LevelUpsInfo lvlUpsInfo, 
			Dictionary<int, Price> takeOffPrice)
		{
			m_RunesBasicInfo = basic;
			m_CharacteristicsBySlot = characteristicsBySlot;
			m_ExtraBonusPerLevel = extraBonusPerLevel;
			m_BonusPerLevel = bonusPerLevel;
			m_ExtraBonusNumberByQuality = extraBonusNumberByQuality;
			m_LevelUpsInfo = lvlUpsInfo;
			m_TakeOffPrice = takeOffPrice;
		}

		public RunesBasicInfo GetRunesBasicInfo()
		{
			return m_RunesBasicInfo;
		}

		/// <summary>
		/// Returns null when the slot has no configured characteristics.
		/// </summary>
		public List<Rune.RuneCharacteristic> GetCharacteristics(int slot)
		{
			List<Rune.RuneCharacteristic> chs;
			m_CharacteristicsBySlot.TryGetValue(slot, out chs);

			return chs;
		}

		/// <summary>
		/// Two-level lookup by grade and then by characteristic. A missing key at either level
		/// gives null.
		/// </summary>
		public RuneCharacteristicExtraBonusRange GetExtraBonusRange(int grade, Rune.RuneCharacteristic ch)
		{
			Dictionary<int, RuneCharacteristicExtraBonusRange> levels;
			m_ExtraBonusPerLevel.TryGetValue(grade, out levels);

			if (levels == null)
			{
				return null;
			}

			RuneCharacteristicExtraBonusRange ran;
			levels.TryGetValue((int)ch, out ran);
			return ran;
		}

		public Price GetTakeOffPrice(int grade)
		{
			Price price;
			if(m_TakeOffPrice.TryGetValue(grade, out price))
			{
				return price;
			}

			return null;
		}

		/// <summary>
		/// Throws an ArgumentException when the quality is missing, so callers get no default
		/// count.
		/// </summary>
		public int GetExtraBonusesNumber(GeneralQuality quality)
		{
			int number;
			if (m_ExtraBonusNumberByQuality.TryGetValue((int)quality, out number))
			{
				return number;
			}

			throw new ArgumentException(string.Format("No extra bonus number for rarity {0}", quality.ToStringCached()));
		}

		/// <summary>
		/// Same two-level lookup as GetExtraBonusRange, and it returns null when either key is
		/// missing.
		/// </summary>
		public RuneCharacteristicBonusInfo GetBonusInfo(int grade, Rune.RuneCharacteristic ch)
		{
			Dictionary<int, RuneCharacteristicBonusInfo> levels;
			m_BonusPerLevel.TryGetValue(grade, out levels);

			if (levels == null)
			{
				return null;
			}

			RuneCharacteristicBonusInfo bon;
			levels.TryGetValue((int)ch, out bon);
			return bon;
		}

		public LevelUpsInfo GetLevelUpsInfo()
		{
			return m_LevelUpsInfo;
		}
	}
	#endregion

	#region Перечисление соц. сетей
	public enum SocialNetwork
	{
		email,
		facebook,
		twitter,
		discord,
		youtube,
		twitch,
		mixer,
		vk,
		instagram,
		forum,
		gpg,
		gamecenter_ios,
		steam,
		count,
		none
	}
	#endregion

	#region Отношение между элементами (Элемент - какие элементы Сильные / слабые)
	public enum Relation
	{
		Neutral,
		Advantage,
		Disadvantage
	}

	/// <summary>
	/// Writes both directions at once, so the relation table stays mirrored: if parent has
	/// Advantage over target, target has Disadvantage against parent.
	/// </summary>
	private static void AddAdvantage(ElementType parent, ElementType target)
	{
		m_Relation[(int)parent][(int)target] = Relation.Advantage;

		m_Relation[(int)target][(int)parent] = Relation.Disadvantage;
	}

	public static Relation GetRelation(ElementType parent, ElementType target)
	{
		return m_Relation[(int)parent][(int)target];
	}

	/// <summary>
	/// Looks up each monster's element from its params and then reads the element table.
	/// </summary>
	public static Relation GetRelation(MyMonster parent, MyMonster target)
	{
		return GetRelation(parent.m_Monster.m_Params.Params.ElementType, target.m_Monster.m_Params.Params.ElementType);
	}
	#endregion

	#region Эффекты от отношений между элементами
	/// <summary>
	/// Subtracts the attacker's accuracy from the target's resistance, but never lets the threshold
	/// drop below the configured minimum resistance.
	/// </summary>
	public static bool CanApplyEffect(MonsterOnTheField parent, MonsterOnTheField target)
	{
		int num = Mathf.Max(m_GameConstants.MinimumResistance, target.GetEffectResistance() - parent.GetEffectAccurancy()); //Узнаю сопротивление эффектам у цели и вычитаю сколько процентов можно нас...

		int random = HelpMethods.GetRandom();

		// Example: resistance 50, accuracy 30 and a minimum of 15 give a threshold of 20, and the
		// effect applies when the random value is 20 or more. If accuracy exceeds resistance, the
		// minimum still leaves a chance to resist.
		return random >= num;
	}

	/// <summary>
	/// The rolls run in a fixed order and exclude one another. A glancing hit skips the critical
	/// and crushing checks, and a critical hit skips the crushing check. Defense reduction always
	/// applies last. The result is written back through the damage argument, and the returned value
	/// holds the flags of what happened.
	/// </summary>
	public static int TryToChangeDamageWithRelations(ref int damage, MonsterOnTheField parent, MonsterOnTheField target)
	{
		int flags = 0;

		Relation relation = GetRelation(parent.m_MyMonster, target.m_MyMonster);

		float multiplier = 1.0f;

		// A disadvantaged attacker gets the configured percentage added to the multiplier. The
		// sign of that constant decides whether damage goes up or down.
		if (relation == Relation.Disadvantage)
		{
			multiplier += m_GameConstants.DamageChangeOfDisadvantage * 0.01f;
		}
		// The base glancing chance applies only under Disadvantage. In other cases, only the
		// attacker's own glancing stat can trigger it.
		if (m_GlancingHit.TryToChangeDamageMultiplier(ref multiplier, (relation == Relation.Disadvantage), parent, MonsterOnTheField.AdditionalStats.GlancingHit))
		{
			flags |= BuffBase.GetFlag(ActionFlags.Glancing);
		}
		else
		{
			// The attacker's critical rate minus the target's critical resistance, plus the
			// configured bonus under Advantage.
			int criticalRate = parent.GetCriticalRate() - target.GetCritResist();
			if (relation == Relation.Advantage)
			{
				criticalRate += m_GameConstants.CriticalRateIncreaseOfAdvantage;
			}
			// A critical hit adds the attacker's critical damage as a percentage, for example 50
			// adds 0.5 to the multiplier. If there is no critical hit, the crushing roll follows,
			// with its base chance applied only under Advantage.
			if (HelpMethods.CheckProbability(criticalRate))
			{
				flags |= BuffBase.GetFlag(ActionFlags.Critical);
				multiplier += parent.GetCriticalDamage() * 0.01f;
			}
			else if (m_CrushingHit.TryToChangeDamageMultiplier(ref multiplier, (relation == Relation.Advantage), parent, MonsterOnTheField.AdditionalStats.CrushingHit))
			{
				flags |= BuffBase.GetFlag(ActionFlags.Crushing);
			}
		}
		// Example: damage 1000 with a multiplier of 1.5 and a reduction of 0.667 gives
		// Round(1000.5), about 1000.
		float defenseReduction = m_ArmorClass.CalculateDamageReductionFromDefense(target.GetDefense());
		damage = HelpMethods.Round(damage * multiplier * defenseReduction);
		return flags;
	}

	public static bool CanApplyEffects(int flag)
	{
		return (flag & 8) == 0;
	}
	#endregion

	#region Цвета для элементов
	public static Color GetColorFromElement(ElementType type)
	{
		return m_ColorsByElement[(int)type];
	}

	public static Color GetColorFromElement2(ElementType type)
	{
		return m_ColorsByElement2[(int)type];
	}
	#endregion

	#region Цвета для качества
	public static Color GetColorFromQuality(GeneralQuality type)
	{
		return m_ColorsByQuality[(int)type];
	}
	#endregion

	#region Слоты героев
	public static BasicParams.DoublePrice GetPriceForExtention(int extentions)
	{
		return m_HeroSlots.GetPriceForExtentionPrivate(extentions);
	}

	public static bool CanPurchaseMoreExtensions(int extentions)
	{
		return m_HeroSlots.CanPurchaseMoreExtensionsPrivate(extentions);
	}

	public static int GetSlotsForExtentions(int extentions)
	{
		return m_HeroSlots.GetSlotsForExtentionsPrivate(extentions);
	}

	public static int GetSlotsPerExtention()
	{
		return m_HeroSlots.m_Params.m_SlotsPerPurchase;
	}
	#endregion

	#region Ресурсы для элементов
	/// <summary>
	/// Any element not listed, including values added later, maps to Elem_Magic.
	/// </summary>
	public static PlayerInfo.ResourceType GetResourceForElement(ElementType type)
	{
		switch (type)
		{
			case ElementType.Fire:
				return PlayerInfo.ResourceType.Elem_Fire;

			case ElementType.Air:
				return PlayerInfo.ResourceType.Elem_Air;

			case ElementType.Earth:
				return PlayerInfo.ResourceType.Elem_Earth;

			case ElementType.Water:
				return PlayerInfo.ResourceType.Elem_Water;

			case ElementType.Light:
				return PlayerInfo.ResourceType.Elem_Light;

			case ElementType.Dark:
				return PlayerInfo.ResourceType.Elem_Dark;

			default:
				return PlayerInfo.ResourceType.Elem_Magic;
		}
	}
	#endregion

	#region Время перехода между волнами
	public static float GetWalkingTimeBetweenWaves()
	{
		return m_WaitingClass.m_WalkingTimeBetweenWaves;
	}
	#endregion

	#region Опыт игрока по уровням
	/// <summary>
	/// While the tutorial table has at least curLevel entries, the value comes from the table, and
	/// levels 0 and 1 both read entry 0. Above that, the formula value is used with the level
	/// capped at 40, so every level past 40 needs the same experience.
	/// </summary>
	public static int GetExperienceTheNextPlayerLevel(int curLevel)
	{
		if (m_TutorialData.m_PlayerExperienceForTheFirstLevels.Length >= curLevel)
		{
			return m_TutorialData.m_PlayerExperienceForTheFirstLevels[Mathf.Max(curLevel - 1, 0)];
		}

		int maxlevel = 40;
		return HelpMethods.Round(MonstersManager.GetExpForThePlayerNextLevel(Mathf.Min(curLevel, maxlevel)));
	}
	#endregion

	#region Скины локации
	private static List<string> m_AllSkins;

	/// <summary>
	/// Skins repeat in a cycle of the four names that InitParams adds. Example: levels 1 and 5 both
	/// give "SandObstacles". The level must be at least 1, because C# % keeps a negative sign and
	/// the index would be negative.
	/// </summary>
	public static string GetSkinForLevel(int level)
	{
		return m_AllSkins[(level - 1) % m_AllSkins.Count];
	}
	#endregion

	#region Обучение/история (Спавн монстров/отдача монстров/расположение монстров)
	public static TutorialData m_TutorialData;

	public class TutorialData
	{
		public List<DungeonWave> m_TutorialWaves;

		public int[] m_InitialResources;

		public int m_MinLevelForDungeon;

		public int m_MinLevelForArena;

		public int m_MinLevelForAutoBattle;

		public int m_MinLevelForEvents;

		public int[] m_PlayerExperienceForTheFirstLevels;

		public int m_ExperienceForBattles;

		public string m_SummonedMonster;

		public string m_SummonedMonster2;

		public int m_MinLevelForBosses = 10;

		public string GetPowerUpMonster()
		{
			return m_SummonedMonster;
		}

		/// <summary>
		/// Wave 0 holds the player's starting monsters, so GetTutorialWave(0) returns the same
		/// wave.
		/// </summary>
		public DungeonWave GetMyInitialMonsters()
		{
			return m_TutorialWaves[0];
		}

		public DungeonWave GetTutorialWave(int waveNumber)
		{
			return m_TutorialWaves[waveNumber];
		}
	} 
	#endregion

	#region Рефералы и параметры рун
	private static ReferralsInfo m_ReferralsInfo;

	public static ReferralsInfo GetReferralsInfo()
	{
		return m_ReferralsInfo;
	}

	private static RunesInfo m_RunesInfo;

	public static RunesInfo GetRunesInfo()
	{
		return m_RunesInfo;
	}
	#endregion

	/// <summary>
	/// Replaces all shared balance data at once. Calling it again swaps every table for the new
	/// meta's, except the grades data set by AddGradesInfo.
	/// </summary>
	public static void InitParams(BasicParamsMeta meta)
	{
		m_Relation = meta.Relations;
		m_ColorsByElement = meta.ColorsByElement;
		// Walks the meta's colour array, so that array's length decides how many of the six
		// faint-colour slots get filled.
		for (int i = 0; i < m_ColorsByElement.Length; i++)
		{
			m_ColorsByElement2[i] = m_ColorsByElement[i];
			m_ColorsByElement2[i].a = 0.1f;
		}

		m_ColorsByQuality = meta.ColorsByQuality;
		m_CrushingHit = meta.CrushingHit;
		m_GlancingHit = meta.GlancingHit;
		m_ArmorClass = meta.ArmorClass;
		m_WaitingClass = meta.WaitingClass;
		m_GameConstants = meta.GameConstants;
		m_HeroSlots = meta.HeroSlots;	
		m_TutorialData = meta.TutorialData;
		m_SummonClass = meta.SummonClass;
		m_RunesInfo = meta.RunesInfo;
		m_ReferralsInfo = meta.ReferralsInfo;

		// A new list is built on each call, so repeated initialisation does not grow the skin
		// cycle.
		m_AllSkins = new List<string>();
		m_AllSkins.Add("SandObstacles");
		m_AllSkins.Add("Obstacles");
		m_AllSkins.Add("ChristmasObstacles");
		m_AllSkins.Add("HalloweenObstacles");

        // Runs last, after every rune table and constant above has been assigned.
        Rune.PrepareRuneSets();
	}
}
