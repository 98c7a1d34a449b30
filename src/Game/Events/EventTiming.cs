/*
 * Base for event schedules read from JSON. It holds the periodicity, an optional duration in days
 * and the FromNow flag. By default the event always counts as running, and its start and end are
 * both the current time. Subclasses override IsGoingOn and the start and end times.
 */
using System;
using System.ComponentModel;
using Game.Utils;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Events
{
	[Serializable]
	public abstract class EventTiming
	{
		public const string DEF_DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";
		
		protected EventTiming()
		{
		}
		
		
		/// <summary>
		/// A missing "gameEventPeriodicity" is populated as Daily, and the value is read and
		/// written as the enum name.
		/// </summary>
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		[DefaultValue(GameEventPeriodicity.Daily)]
		[JsonProperty("gameEventPeriodicity", DefaultValueHandling = DefaultValueHandling.Populate)]
		public GameEventPeriodicity Timing { get; protected set; }

		/// <summary>
		/// If "days" is absent, Days is filled with -1, which HasDaysDuration treats as no
		/// duration.
		/// </summary>
		[JsonProperty("days", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(-1)]
		public float Days { get; protected set; }
		
		[JsonProperty("fromNow", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(false)]
		public bool FromNow { get; protected set; }

		/// <summary>
		/// The 0.001 tolerance is there because Days is a float; for example, 2.5 counts as a
		/// duration and -1 does not.
		/// </summary>
		public bool HasDaysDuration() { return Math.Abs(Days - (-1)) > 0.001f; }

		public virtual bool IsGoingOn()
		{
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("Event with periodicity {0}", Timing.ToString());
		}

		public virtual DateTime GetEventStartTime()
		{
			return IxvotraTime.GetTimeNow();
		}
		
		public virtual DateTime GetEventEndTime()
		{
			return IxvotraTime.GetTimeNow();
		}
	}
	
}
