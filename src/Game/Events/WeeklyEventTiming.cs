/*
 * Weekly timing on WeekDay, numbered 1 for Sunday through 7 for Saturday, because DayOfWeek starts
 * at 0 on Sunday. IsGoingOn requires today to match as well as the time window. GetDate moves to
 * WeekDay in the current week, or a week later if that time has passed.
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
	public class WeeklyEventTiming : PeriodicEventTiming
	{
		public WeeklyEventTiming()
		{
		}
		
		[JsonProperty("weekDay", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1)]
		public int WeekDay { get; private set; }

		public override bool IsGoingOn()
		{
			if (base.IsGoingOn() == false)
			{
				return false;
			}
		
			var date = IxvotraTime.GetTimeNow();
			var day = (int) date.DayOfWeek + 1;
			return WeekDay == day;
		}
		
		protected override DateTime GetDate(int hour, int minute)
		{
			var now = IxvotraTime.GetTimeNow();
			var result = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);

			var weekDay = (int) now.DayOfWeek + 1;
			// Example: on a Thursday (5) with WeekDay 2, AddDays(-3) lands on the past Monday,
			// which is before now, so 7 days are added.
			result = result.AddDays(WeekDay - weekDay);
			if (result < now)
			{
				result = result.AddDays(7);
			}

			return result;
		}
		
		public override string ToString()
		{
			return base.ToString() + " " + string.Format(" on {0} day of each week", WeekDay);
		}
	}
}
