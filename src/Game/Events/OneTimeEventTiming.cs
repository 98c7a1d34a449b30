/*
 * Fixed window from "dateFrom" to "dateTo", both in DEF_DATE_TIME_FORMAT, that counts as running
 * while now lies between them. The start and end times are these dates. The second constructor
 * builds one in code and sets the periodicity to OneTime.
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
	public class OneTimeEventTiming : EventTiming
	{
		public OneTimeEventTiming()
		{
		}
		
		public OneTimeEventTiming(DateTime from, DateTime to, float days, bool fromNow)
		{
			From = @from;
			To = to;
			Days = days;
			Timing = GameEventPeriodicity.OneTime;
			FromNow = fromNow;
		}

		[JsonProperty("dateFrom")]
		[JsonConverter(typeof(StringToDateConverter), DEF_DATE_TIME_FORMAT)]
		public DateTime From { get; private set; }
		
		[JsonProperty("dateTo")]
		[JsonConverter(typeof(StringToDateConverter), DEF_DATE_TIME_FORMAT)]
		public DateTime To { get; private set; }
		
		public override bool IsGoingOn()
		{
			if (base.IsGoingOn() == false)
			{
				return false;
			}
			
			var now = IxvotraTime.GetTimeNow();
			// Both bounds are inclusive: a now exactly equal to From or To still counts as
			// running.
			return !(From > now || To < now);
		}

		public override DateTime GetEventStartTime()
		{
			return From;
		}

		public override DateTime GetEventEndTime()
		{
			return To;
		}
		
		public override string ToString()
		{
			return base.ToString() + " " + string.Format("{0} - {1}", From.ToString(DEF_DATE_TIME_FORMAT), To.ToString(DEF_DATE_TIME_FORMAT));
		}
	}
}
