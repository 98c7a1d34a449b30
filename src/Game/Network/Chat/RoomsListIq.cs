/*
 * An iq that carries a RoomsList query.
 */
using Matrix.Xmpp.Client;

namespace Game.Network.Chat
{
    public class RoomsListIq : Iq
    {
        public RoomsList RoomsList
        {
            get { return Element<RoomsList>(); }
            set { Replace(value); }
        }
    }
}
