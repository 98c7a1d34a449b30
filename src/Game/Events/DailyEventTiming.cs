/*
 * Daily timing: GetDate resolves an hour and minute to today's occurrence, or to tomorrow's if
 * that time has already passed.
 */
using System;
using Game.Utils;
using Game.Utils.Json;
using Game.Utils.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Events
{
	[Serializable]
	public class DailyEventTiming : PeriodicEventTiming
	{
		public DailyEventTiming()
		{
		}
		
		public override string ToString()
		{
			return base.ToString() + "  each day";
		}

		protected override DateTime GetDate(int hour, int minute)
		{
			var now = IxvotraTime.GetTimeNow();
			var result = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
			// Example: at 15:00, a start of 09:30 becomes 09:30 tomorrow; a time exactly equal to
			// now stays today.
			if (result < now)
			{
				result = result.AddDays(1);
			}

			return result;
		}
	}
}
