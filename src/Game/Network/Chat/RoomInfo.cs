/*
 * A room as listed by the conference service: its shown name, its address and how many are in it.
 */
namespace Game.Network.Chat
{
    public class RoomInfo
    {
        public RoomInfo(string name, string jid, int occupants)
        {
            Name = name;
            Jid = jid;
            Occupants = occupants;
        }

        public string Name { get; private set; }
        public string Jid { get; private set; }
        public int Occupants { get; private set; }
    }
}
