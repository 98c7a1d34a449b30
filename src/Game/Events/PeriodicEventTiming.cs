/*
 * Daily time window shared by the daily, weekly and monthly timings. The JSON field
 * "eventTimePeriod" defaults to DEF_PERIOD and is split after deserialization into start and end
 * hours and minutes. IsGoingOn checks the current clock time against that window, and subclasses
 * add their day check. Subclasses also supply GetDate, which turns the start and end into concrete
 * dates.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Game.Utils;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Events
{
	public abstract class PeriodicEventTiming : EventTiming
	{
		public const string DEF_PERIOD = "00:00-23:59";
		
		protected PeriodicEventTiming()
		{
		}

		
		/// <summary>
		/// JsonIgnore keeps these out of JSON, so they are set only by OnSerializedMethod from
		/// TimePeriod.
		/// </summary>
		[JsonProperty("hourFrom", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(0)]
		[JsonIgnore]
		public int HourFrom { get; private set; }
		
		[JsonProperty("hourTo", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(24)]
		[JsonIgnore]
		public int HourTo { get; private set; }
		
		
		[JsonProperty("minuteFrom", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(0)]
		[JsonIgnore]
		public int MinuteFrom { get; private set; }
		
		[JsonProperty("minuteTo", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(60)]
		[JsonIgnore]
		public int MinuteTo { get; private set; }

		[JsonProperty("eventTimePeriod", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(DEF_PERIOD)]
		public string TimePeriod { get; private set; }
		
		/// <summary>
		/// Runs after Newtonsoft has filled TimePeriod and expects "HH:mm-HH:mm": for example,
		/// "10:30-18:00" gives HourFrom 10, MinuteFrom 30, HourTo 18 and MinuteTo 0.
		/// </summary>
		[OnDeserialized]
		internal void OnSerializedMethod(StreamingContext context)
		{
			var periods = TimePeriod.Split('-');
			var start = periods[0].Split(':');
			var stop = periods[1].Split(':');

			HourFrom = int.Parse(start[0]);
			MinuteFrom = int.Parse(start[1]);
			
			HourTo = int.Parse(stop[0]);
			MinuteTo = int.Parse(stop[1]);
		}

		public override bool IsGoingOn()
		{
			if (base.IsGoingOn() == false)
			{
				return false;
			}
			
			var now = IxvotraTime.GetTimeNow();
			// Both ends are inclusive to the minute, and the window does not wrap past midnight:
			// "22:00-02:00" never matches, because no hour is both at least 22 and at most 2.
			return (now.Hour > HourFrom || (now.Hour == HourFrom && now.Minute >= MinuteFrom))
			       &&
			       (now.Hour < HourTo || (now.Hour == HourTo && now.Minute <= MinuteTo));
		}
		
		/// <summary>
		/// The base ignores its arguments and returns now; the concrete timings override it.
		/// </summary>
		protected virtual DateTime GetDate(int hour, int minute)
		{
			return IxvotraTime.GetTimeNow();
		}

		public override DateTime GetEventStartTime()
		{
			return GetDate(HourFrom, MinuteFrom);
		}

		public override DateTime GetEventEndTime()
		{
			return GetDate(HourTo, MinuteTo);
		}

		public override string ToString()
		{
			return base.ToString() + " " + string.Format(" and time period {0}", TimePeriod);
		}
	}
}
