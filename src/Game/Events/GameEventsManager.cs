/*
 * Holds the loaded event list and looks events up by name, with the first match winning and null
 * returned when none matches; LoadEvents must run before any lookup.
 */
using System.Collections.Generic;

namespace Game.Events
{
	public class GameEventsManager
	{
		private List<GameEventInfo> m_Events;
		private PlayerInfo m_Info;
		
		public void LoadEvents(List<GameEventInfo> events)
		{
			m_Events = events;
		}

		public List<GameEventInfo> GetEvents()
		{
			return m_Events;
		}

		public GameEventInfo GetEventByName(string name)
		{
			return m_Events.Find(obj => string.Equals(obj.EventName, name));
		}
	}
}
