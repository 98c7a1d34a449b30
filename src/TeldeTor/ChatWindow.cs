/*
 * The panel of one chat room: it lists the room's last messages, one Text line each, and sends
 * what the player types as a regular message into the room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Network.Chat;

namespace TeldeTor
{
    public class ChatWindow : MonoBehaviour
    {
        public CustomInputField m_Input;
        public Button m_SendBtn;
        public Text m_LineTemplate;
        public RectTransform m_Content;

        [System.NonSerialized]
        public ChatRoom m_Room;

        public TeldeTorMain.RoomData m_RoomData { get; set; }

        private WinBase m_Parent;
        private List<Text> m_Lines = new List<Text>();

        public void InitChatWindow(WinBase parent)
        {
            m_Parent = parent;
            m_LineTemplate.gameObject.SetActive(false);
            m_Input.m_OnDoneClbck += InputDone;
            m_SendBtn.onClick.AddListener(SendClicked);
        }

        public bool IsVisible()
        {
            return m_Parent.IsVisible();
        }

        public void SetRoom(ChatRoom room)
        {
            m_Room = room;
            UpdateAllMessaged();
        }

        public void AddMessage(ChatMessage message, bool visible)
        {
            if (!visible)
            {
                return;
            }
            if (m_Lines.Count >= Chat.MAX_CHAT_MESSAGES)
            {
                Text first = m_Lines[0];
                m_Lines.RemoveAt(0);
                m_Lines.Add(first);
                first.transform.SetAsLastSibling();
                first.text = GetMessageText(message);
                return;
            }
            AddLine(GetMessageText(message));
        }

        /// <summary>
        /// Redraws every line from the room's kept messages and clears the unread count.
        /// </summary>
        public void UpdateAllMessaged()
        {
            List<ChatMessage> messages = m_Room != null ? m_Room.GetMessages() : new List<ChatMessage>();
            while (m_Lines.Count > messages.Count)
            {
                Destroy(m_Lines[m_Lines.Count - 1].gameObject);
                m_Lines.RemoveAt(m_Lines.Count - 1);
            }
            for (int i = 0; i < messages.Count; i++)
            {
                if (i < m_Lines.Count)
                {
                    m_Lines[i].text = GetMessageText(messages[i]);
                }
                else
                {
                    AddLine(GetMessageText(messages[i]));
                }
            }
            if (m_RoomData != null)
            {
                m_RoomData.m_UnreadMessagesCount = 0;
            }
        }

        private void AddLine(string text)
        {
            GameObject line = Instantiate(m_LineTemplate.gameObject, m_Content);
            line.SetActive(true);
            Text lineText = line.GetComponent<Text>();
            lineText.text = text;
            m_Lines.Add(lineText);
        }

        private static string GetMessageText(ChatMessage message)
        {
            RegularChatMessage regular = message as RegularChatMessage;
            if (regular != null)
            {
                return string.Format("{0}: {1}", regular.PlayerName, regular.Text);
            }
            PlayerChatMessage player = message as PlayerChatMessage;
            if (player != null)
            {
                return string.Format("{0}: {1}", player.PlayerName, player.m_MessageData);
            }
            return string.Empty;
        }

        private void InputDone(CustomInputField input)
        {
            Send(input.text);
        }

        private void SendClicked()
        {
            Send(m_Input.text);
            m_Input.text = string.Empty;
        }

        private void Send(string text)
        {
            if (string.IsNullOrEmpty(text) || m_Room == null)
            {
                return;
            }
            string playerName = GameManager.GetGameManager().GetPlayerInfo().PlayerName;
            Chat.GetInstance().SendMessage(m_Room, new RegularChatMessage(playerName, text));
        }
    }
}
