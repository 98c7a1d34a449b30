/*
 * Monthly timing on day MonthDay, which defaults to 1. IsGoingOn also requires today's day of the
 * month to equal MonthDay. GetDate finds the next month whose length fits MonthDay and whose
 * occurrence has not yet passed.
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
	public class MonthlyEventTiming : PeriodicEventTiming
	{
		public MonthlyEventTiming()
		{
		}
		
		[JsonProperty("monthDay", DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1)]
		public int MonthDay { get; private set; }

		public override bool IsGoingOn()
		{
			if (base.IsGoingOn() == false)
			{
				return false;
			}
			
			var date = IxvotraTime.GetTimeNow();
			return date.Day == MonthDay;
		}

		protected override DateTime GetDate(int hour, int minute)
		{
			var now = IxvotraTime.GetTimeNow();
			var result = new DateTime(now.Year, now.Month, 1, hour, minute, 0);
			// Example: on 15 April with MonthDay 10, the 10th has passed, so the result is 10 May.
			// On 31 January after the time with MonthDay 31, the first step reaches February,
			// which is too short, and the second step gives 31 March.
			if (MonthDay > DateTime.DaysInMonth(result.Year, result.Month) || result.AddDays(MonthDay - 1) < now)
			{
				result = result.AddMonths(1);
			}
			if (MonthDay > DateTime.DaysInMonth(result.Year, result.Month))
			{
				result = result.AddMonths(1);
			}

			return result.AddDays(MonthDay - 1);
		}

		public override string ToString()
		{
			return base.ToString() + " " + string.Format(" on {0} each month", MonthDay);
		}
	}
}
