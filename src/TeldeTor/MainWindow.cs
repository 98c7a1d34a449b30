/*
 * Main screen holding the global chat panel. After Init it forwards custom JSON payloads from
 * external events into the joined room as system messages, and it redraws the panel's messages
 * each time it is shown.
 */
using UnityEngine.Events;
using UnityEngine;
using Game.Network.Chat;
using Newtonsoft.Json.Linq;

namespace TeldeTor
{
    public class MainWindow : WinBase
    {
        public ChatWindow m_GlobalChat;
        public override void Init(WinBase.WinType type)
        {
            base.Init(type);

            m_GlobalChat.InitChatWindow(this);
            TeldeTorExternalEvents.SetCustomMessageListener(SendSystemMessage);
        }

        void SendSystemMessage(JObject data)
        {
            // Payloads that arrive while no room is joined are dropped.
            if(m_GlobalChat.m_Room != null)
            {
                Game.Network.Chat.Chat.GetInstance().SendMessage(m_GlobalChat.m_Room, SystemChatMessage.SendCustomMessage(data));
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            m_GlobalChat.UpdateAllMessaged();
        }
    }
}
