/*
 * Declares an empty EventsManager class in Game.Events with no members.
 */
namespace Game.Events
{
	public class EventsManager
	{
	}
}
