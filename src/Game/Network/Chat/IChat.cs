/*
 * Contract for a chat client: configure it with credentials, connect, join the global room by
 * name, send messages, drive it on each fixed update with the elapsed time, and close it.
 */
using Game.Main;
using Game.Utils;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Game.Network.Chat
{
    public interface IChat
    {
        IChat Configure(string user, string pas);
        bool IsConfigured();
        void SetEventManager(Game.Main.EventManager em);
        void FixedUpdate(float delta);
        Chat.State GetState();
        bool IsLogined();
        IChat Clear();
        bool IsClosed();
        void Connect();
        void Reconnect();
        void SendMessage(ChatRoom chat, ChatMessage message);
        void JoinGlobalRoom(string name);
        void Close(bool force);
    }

}
