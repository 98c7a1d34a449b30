/*
 * Builds an in-memory tree of game events from JSON. The GameEventInfo constructor reads the
 * shared fields, turns the periodicity into the matching EventTiming subclass and sets itself as
 * the parent of the child events it is given. Subclasses add the payload for each event kind and
 * extend Print for debug logging. Complex events hold child events, and Parent points back up the
 * tree. Whether an event counts as running depends on its Enable flag and its timing.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Utils;
using Game.Utils.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using DorsaLor.Utilities;

namespace Game.Events
{
	public abstract class GameEventInfo
	{
		public string m_IconName, m_Description;

		public GameEventInfo(JObject pms, GameEventType gameEventType, List<GameEventInfo> events)
		{
			var visibilityName = pms.Get<string>("gameEventVisibility");
			var periodicityName = pms.Get<string>("gameEventPeriodicity");

			var visibility = visibilityName.ParseEnum<GameEventVisibility>();
			var periodicity = periodicityName.ParseEnum<GameEventPeriodicity>();
			// The timing is deserialized from the same JObject, so timing fields sit beside the
			// event fields in one JSON object.
			var timing = ParseTiming(periodicity, pms);

			var name = pms.Get<string>("name");
			// Optional fields: the icon and description default to null, enable defaults to true
			// when absent, and saveToHistory defaults to false.
			var iconName = pms.Has("iconName") ? pms.Get<string>("iconName") : null;
			var desc = pms.Has("description") ? pms.Get<string>("description") : null;
			var enable = !pms.Has("enable") || pms.Get<bool>("enable");
			var saveToHistory = pms.Has("saveToHistory") && pms.Get<bool>("saveToHistory");

			Timing = timing;
			GameEventType = gameEventType;
			EventName = name;
			GameEventVisibility = visibility;

			Events = events;

			Enable = enable;
			NeedSaveToHistory = saveToHistory;

			
			// Children are built before their parent and passed in, so their Parent link can only
			// be set here; a null list leaves Events null.
			if (events != null)
			{
				for (int i = 0; i < events.Count; i++)
				{
					events[i].SetParent(this);
				}
			}

			m_IconName = iconName;
			m_Description = desc;
		}

		public bool Enable { get; private set; }
		
		public bool NeedSaveToHistory { get; private set; }
		
		/// <summary>
		/// Ignoring Parent keeps JSON serialization from following child-to-parent links back up
		/// the tree.
		/// </summary>
		[JsonIgnore]
		public GameEventInfo Parent { get; private set; }
		
		public EventTiming Timing { get; private set; }
		
		public GameEventType GameEventType { get; private set; }
		
		public GameEventVisibility GameEventVisibility { get; private set; }
		
		public string EventName { get; private set; }

		/// <summary>
		/// The icon is taken from the gesture icon database, and a null name gives a null sprite;
		/// SpecialOfferEventInfo overrides this to use the resource icon database.
		/// </summary>
		public virtual Sprite GetIconSprite() { return m_IconName != null ? GesturesIconDataBase.Instance.GetGestureSprite(m_IconName) : null; }

		public List<GameEventInfo> Events { get; private set; }

		/// <summary>
		/// The only way to replace the schedule after construction.
		/// </summary>
		public void UpdateTiming(EventTiming timing)
		{
			Timing = timing;
		}
		
		/// <summary>
		/// Maps each periodicity to its concrete timing class; any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static EventTiming ParseTiming(GameEventPeriodicity eventPeriodicity, JObject pms)
		{
			switch (eventPeriodicity)
			{
				case GameEventPeriodicity.Daily:
					return pms.ToObject<DailyEventTiming>();
				case GameEventPeriodicity.Weekly:
					return pms.ToObject<WeeklyEventTiming>();
				case GameEventPeriodicity.Monthly:
					return pms.ToObject<MonthlyEventTiming>();
				case GameEventPeriodicity.OneTime:
					return pms.ToObject<OneTimeEventTiming>();
				default:
					throw new System.ArgumentOutOfRangeException("eventPeriodicity", eventPeriodicity, null);
			}
		}
		
		internal void SetParent(GameEventInfo parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// A disabled event never counts as running, whatever its timing says; child events are not
		/// consulted.
		/// </summary>
		public virtual bool IsGoingOn()
		{
			return Enable && Timing.IsGoingOn();
		}
		
		/// <summary>
		/// Logs one warning line for this event; only events of type Complex then log their
		/// children recursively.
		/// </summary>
		public virtual void Print()
		{
			Debug.LogWarningFormat(
				"GameEventInfo: {0} {1} with visibility {2} of type {3} and timing [{4}] has {5} events, {6} going on, parent: {7}",
				Enable ? "enabled" : "disabled",
			    EventName, GameEventVisibility.ToStringCached(), GameEventType.ToStringCached(), Timing.ToString(),
			    Events != null ? Events.Count.ToString() : "null",
                IsGoingOn() ? "is" : "isn't",
			    Parent!= null ? Parent.GameEventType.ToStringCached() : " null"
				);

			if (GameEventType == GameEventType.Complex)
			{
				foreach (var gameEventInfo in Events)
				{
					gameEventInfo.Print();
				}
			}
		}
	}

	/// <summary>
	/// Always typed Complex; the caller supplies the sub-type and the daily flag.
	/// </summary>
	public class ComplexEventInfo : GameEventInfo
	{
		public ComplexEventInfo(bool isDaily, JObject pms, ComplexEventType cType, List<GameEventInfo> events) 
			: base(pms, GameEventType.Complex, events)
		{
			ComplexEventType = cType;
			IsDaily = isDaily;
		}

		public ComplexEventType ComplexEventType { get; private set; }

		public bool IsDaily { get; private set; }
	}

	/// <summary>
	/// Score event with optional daily and overall point caps plus reward tiers. It requires
	/// "image" in the JSON, while "icon" is optional.
	/// </summary>
	public class ScoresEventInfo : ComplexEventInfo
	{
		public string m_ImageName, m_ScoresIconName;
		
		public ScoresEventInfo(int dailyMax, int max, List<Reward> rewards, bool isDaily, JObject pms, List<GameEventInfo> events) 
			: base(isDaily, pms, ComplexEventType.ScoresEvent, events)
		{
			DailyPointsMax = dailyMax;
			MaxPoints = max;
			Rewards = rewards;

			m_ImageName = pms.Get<string>("image");
			m_ScoresIconName = pms.Has("icon") ? pms.Get<string>("icon") : null;
		}

		public int DailyPointsMax { get; private set; }
		
		public int MaxPoints { get; private set; }
		
		public List<Reward> Rewards { get; private set; }

		/// <summary>
		/// A cap of -1 means no limit: with DailyPointsMax -1, HasDailyLimit returns false.
		/// </summary>
		public bool HasDailyLimit() { return DailyPointsMax != -1; }

		public bool HasMaxLimit() { return MaxPoints != -1; }

		public int GetMaxLimit() { return MaxPoints; }

		public int GetDailyLimit() { return DailyPointsMax; }
		
		/// <summary>
		/// One reward tier: a points threshold paired with resources and items.
		/// </summary>
		public class Reward
		{
			public Reward(int neededPoints, BasicParams.Price resources, List<BasicParams.Item> items)
			{
				Resources = resources;
				NeededPoints = neededPoints;
				Items = items;
			}

			public int NeededPoints { get; private set; }
			public BasicParams.Price Resources { get; private set; }
			public List<BasicParams.Item> Items { get; private set; }
		}
	}

	/// <summary>
	/// Grants a resource price on login; Print lists each entry as "type =&gt; amount".
	/// </summary>
	public class OnLoginResourcesEventInfo : GameEventInfo
	{
		public OnLoginResourcesEventInfo(JObject pms, BasicParams.Price resources, List<GameEventInfo> events) 
			: base(pms, GameEventType.OnLoginResources, events)
		{
			Resources = resources;
		}

		public BasicParams.Price Resources { get; private set; }

		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("OnLoginResourcesEventInfo: resources {0}", string.Join(", ", Resources.m_Resourses.Select(res => res.m_Type + " => " + res.m_Amount).ToArray()));
		}
	}
	
	/// <summary>
	/// Carries a list of items for login; Print lists the item types.
	/// </summary>
	public class OnLoginItemsEventInfo : GameEventInfo
	{
		public OnLoginItemsEventInfo(JObject pms, List<BasicParams.Item> items, List<GameEventInfo> events) 
			: base(pms, GameEventType.OnLoginItems, events)
		{
			Items = items;
		}

		public List<BasicParams.Item> Items { get; private set; }
		
		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("OnLoginItemsEventInfo: resources {0}", string.Join(", ", Items.Select(res => res.m_ItemType.ToString()).ToArray()));
		}
	}

	/// <summary>
	/// Resource multipliers keyed by ResourceType cast to int.
	/// </summary>
	public class MultiplierEventInfo : GameEventInfo
	{
		public readonly Dictionary<int, float> m_Multipliers;

		public MultiplierEventInfo(JObject pms, Dictionary<int, float> multipliers, List<GameEventInfo> events) 
			: base(pms, GameEventType.Multiplier, events)
		{
			m_Multipliers = multipliers;
		}

		public bool HasMultiplier(PlayerInfo.ResourceType type) { return m_Multipliers.ContainsKey((int) type); }

		/// <summary>
		/// Throws ArgumentOutOfRangeException for a type with no entry, so call HasMultiplier first
		/// when unsure.
		/// </summary>
		public float GetMultiplier(PlayerInfo.ResourceType type)
		{
			float multiplier;
			if (m_Multipliers.TryGetValue((int) type, out multiplier) == false)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			return multiplier;
		}

		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("MultiplierEventInfo: {0}", string.Join(", ", m_Multipliers.Select(kvp => ((PlayerInfo.ResourceType) kvp.Key).ToStringCached() + " => " + kvp.Value).ToArray()));
		}
	}

	/// <summary>
	/// A null or empty dungeon list sets All, meaning every dungeon.
	/// </summary>
	public class FreeDungeonEnterEventInfo : GameEventInfo
	{
		public FreeDungeonEnterEventInfo(JObject pms, List<string> dungeons, List<GameEventInfo> events) 
			: base(pms, GameEventType.FreeDungeonEnter, events)
		{
			Dungeons = dungeons;
			if (Dungeons == null || Dungeons.Count == 0)
			{
				All = true;
			}
		}
		
		public bool All { get; private set; }
		
		public List<string> Dungeons { get; private set; }
		
		public override void Print()
		{
			base.Print();
			
			// With All set, the list is not joined, so an empty list never reaches Aggregate,
			// which throws on an empty sequence.
			Debug.LogWarningFormat("FreeDungeonEnterEventInfo: for dungeons {0}", All ? "all" : Dungeons.Aggregate((i, j) => i + ", " + j));
		}
	}
	
	/// <summary>
	/// Lists product names; its icon comes from the resource icon database.
	/// </summary>
	public class SpecialOfferEventInfo : GameEventInfo
	{
		public SpecialOfferEventInfo(JObject pms, List<string> products, List<GameEventInfo> events) 
			: base(pms, GameEventType.SpecialOffer, events)
		{
			Products = products;
		}

		public List<string> Products { get; private set; }
	
		public override Sprite GetIconSprite() { return m_IconName != null ? ResourceIconDataBase.Instance.GetIcon(m_IconName) : null; }
	}

	/// <summary>
	/// Names the dungeons the event opens; Print joins them with commas.
	/// </summary>
	public class OpenedDungeonEventInfo : GameEventInfo
	{
		public OpenedDungeonEventInfo(JObject pms, List<string> dungeons, List<GameEventInfo> events) 
			: base(pms, GameEventType.OpenedDungeon, events)
		{
			Dungeons = dungeons;
		}
		
		public List<string> Dungeons { get; private set; }
		
		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("OpenedDungeonEventInfo: for dungeons {0}", Dungeons.Aggregate((i, j) => i + ", " + j));
		}
	}

	/// <summary>
	/// Links the event to a quest by id.
	/// </summary>
	public class PointsDependedQuestEventInfo : GameEventInfo
	{
		public PointsDependedQuestEventInfo(JObject pms, int questId, List<GameEventInfo> events) 
			: base(pms, GameEventType.PointsDependedQuestEvent, events)
		{
			QuestId = questId;
		}
		
		public int QuestId { get; private set; }
		
		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("QuestEventInfo: {0}", QuestId);
		}
	}

	/// <summary>
	/// Links the event to a quest by id.
	/// </summary>
	public class PointsRewardedQuestEventInfo : GameEventInfo
	{
		public PointsRewardedQuestEventInfo(JObject pms, int questId, List<GameEventInfo> events) 
			: base(pms, GameEventType.PointsRewardedQuestEvent, events)
		{
			QuestId = questId;
		}
		
		public int QuestId { get; private set; }
		
		public override void Print()
		{
			base.Print();
			
			Debug.LogWarningFormat("QuestEventInfo: {0}", QuestId);
		}
	}
}
