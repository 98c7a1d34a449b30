/*
 * Scene entry point. Awake stores the static instance, initializes the window manager, opens the
 * welcome screen and creates the profile, which loads the saved icon. Start subscribes to chat
 * events. Joining the global room binds that room to the main window's chat panel and opens the
 * main screen, and leaving the room unbinds it and returns to the welcome screen. Incoming
 * messages go to the bound panel and count as unread while the panel is hidden.
 */
using UnityEngine;
using Game.Network.Chat;
using Game.Network;
using Game.Network.Teldetor;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

namespace TeldeTor
{
    public class TeldeTorMain : MonoBehaviour
    {
        public RectTransform m_PrefabBuffer;
        public static TeldeTorMain m_Instance;

        private TeldeTorProfile m_TeldeTorProfile;

        public WindowsManager m_WinManager;

        void Awake ()
        {
            m_Instance = this;

            // Count becomes the manager's own type; its child windows take their types from their
            // positions in the array.
            m_WinManager.Init(WinBase.WinType.Count);
            
            m_WinManager.OpenWindow(WinBase.WinType.Welcome);
            // The profile must exist before the menu or profile screen is shown, since their
            // OnShow reads GetProfile().
            m_TeldeTorProfile = new TeldeTorProfile();
        }

        void Start()
        {

            SubscriveForEvents();
        }


        void SubscriveForEvents()
        {
            // The game's event manager must be a TeldeTorEventsManager; otherwise the as-cast
            // gives null.
            TeldeTorEventsManager evn = GameManager.GetGameManager().GetEventManager() as TeldeTorEventsManager;

            evn.AddChatLogedinListener(OnChatLogedin);
            evn.AddChatJoinedRoomListener(OnChatJoinedRoom);
            evn.AddChatLeftRoomListener(OnChatLeftRoom);
            evn.AddOnChatMessageListener(OnChatMessage);

        }
        
        /// <summary>
        /// Holds one record per joined room, keyed by the ChatRoom object itself.
        /// </summary>
        Dictionary<ChatRoom, RoomData> m_ChatRoomInfo = new Dictionary<ChatRoom, RoomData>();

        /// <summary>
        /// Setting m_Window also points the panel's m_RoomData back at this record, so the record
        /// and the panel reference each other.
        /// </summary>
        public class RoomData
        {
            
            public ChatRoom.RoomType m_RoomType;
            public int m_UnreadMessagesCount;
            ChatWindow Window;

            public RoomData(ChatRoom room)
            {
                m_RoomType = room.GetRoomType();
                m_UnreadMessagesCount = 0;
            }
            public ChatWindow m_Window
            {
                get { return Window; }
                set
                {
                    Window = value;
                    if ( Window != null)
                        Window.m_RoomData = this;
                }
            }
        }
        /* callbacks */
        void OnChatLogedin()
        {
        }
        
        void OnChatJoinedRoom(ChatRoom room)
        {
            switch (room.GetRoomType())
            {
                case ChatRoom.RoomType.Global:
                    RoomData data = null;
                    // A first join creates the record and binds it to the single global chat
                    // panel. A repeated join for the same room reuses both the record and the
                    // binding.
                    if (!m_ChatRoomInfo.ContainsKey(room))
                    {
                        data = new RoomData(room);
                        m_ChatRoomInfo.Add(room, data);
                        data.m_Window = m_WinManager.GetGlobalChatWindow();
                    }
                    else
                    {
                        data = m_ChatRoomInfo[room];
                    }
                    data.m_Window.SetRoom(room);
                    m_WinManager.OpenWindow(WinBase.WinType.Main);
                    break;
                case ChatRoom.RoomType.Guild:
                    break;
            }
        }


        void OnChatLeftRoom(ChatRoom room)
        {
            switch (room.GetRoomType())
            {
                case ChatRoom.RoomType.Global:
                    RoomData data = null;
                    // Only a recorded room is removed and unbound, but the welcome screen opens
                    // for every room type.
                    if (m_ChatRoomInfo.TryGetValue(room,out data))
                    {
                        m_ChatRoomInfo.Remove(room);
                        data.m_Window.SetRoom(null);
                    }
                    break;
                case ChatRoom.RoomType.Guild:
                    break;
            }

            m_WinManager.OpenWindow(WinBase.WinType.Welcome);
        }


        void OnChatMessage(ChatRoom room, ChatMessage msg)
        {
            RoomData data = null;
            // Messages for unrecorded rooms are dropped and send no external notification.
            if(m_ChatRoomInfo.TryGetValue(room, out data))
            {
                if (data.m_Window.IsVisible())
                {
                    data.m_Window.AddMessage(msg, true);
                }
                else
                {
                    data.m_Window.AddMessage(msg, false);
                    // Example: a new message from another player, arriving while the panel is
                    // hidden, raises the count from 0 to 1. The player's own messages and non-new
                    // messages don't raise it.
                    if (msg.New && !msg.IsMine())
                    {
                        data.m_UnreadMessagesCount++;
                    }
                }
                TeldeTorExternalEvents.OnMessageReceived(data, msg);
            }
        }


    }
}
