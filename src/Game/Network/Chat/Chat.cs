/*
 * Runs the game's XMPP group chat: Configure builds and wires an XmppClient, Connect opens it on a
 * background thread, and a presence echoing the player's own login finishes login by creating the
 * MUC and presence managers and joining the global room. Message and presence callbacks only queue
 * their arguments in a concurrent queue that FixedUpdate drains on the caller's thread, where
 * rooms in _chats are updated and results are forwarded to the game's event manager. A close, or a
 * network error while connecting, marks the chat Closed and queues a disconnect, whose handler
 * starts a reconnect with a doubling delay unless the close was forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.Xml.Linq;
using Game.Main;
using Game.Utils;
using Matrix;
using Matrix.License;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Muc;
using Matrix.Xmpp.Muc.User;
using Matrix.Xmpp.Roster;
using Matrix.Xmpp.Sasl;
using TeldeTor;
using UnityEngine;

namespace Game.Network.Chat
{
    public class Chat : IChat
    {
        public const int MAX_CHAT_MESSAGES = 20;
        private string _chatHost = string.Empty;
        /// <summary>
        /// 5222 is the standard XMPP client-to-server port.
        /// </summary>
        private const int Port = 5222;
        private readonly String _lic = "YOUR_MATRIX_LICENSE_KEY";
        private const int EventsPerFrame = 5;
        /// <summary>
        /// Reconnect delays start at 2000 ms and are multiplied by ReconnectStep after each
        /// attempt, so quick successive reconnects wait 4000, then 8000 ms; see Reconnect.
        /// </summary>
        private const int ReconnectTimeoutDef = 2000;
        private const int ReconnectStep = 2;

        private XmppClient _xmppClient;
        private MucManager _muc;
        private PresenceManager _pm;
        private string _domain = string.Empty;
        /// <summary>
        /// Filled by the client callbacks and drained by CheckEvents, so the handlers that change
        /// _chats run on the thread that calls FixedUpdate.
        /// </summary>
        private readonly ConcurrentQueue<Event> _events = new ConcurrentQueue<Event>();

        /// <summary>
        /// Backoff state for Reconnect, updated on the background threads that Connect and
        /// Reconnect start.
        /// </summary>
        private DateTime _lastConnect = DateTime.Now;
        private int _currentReconnectTimeout = ReconnectTimeoutDef;

        private Dictionary<string, ChatRoom> _chats = new Dictionary<string, ChatRoom>();
        private string _login;

        private static Chat _self;
        private TeldeTorEventsManager _eventManager;
        /// <summary>
        /// Local part of the room joined right after login; JoinGlobalRoom appends the MUC host.
        /// </summary>
        private readonly string _globalRoom = "gl_1";

        /// <summary>
        /// Both hosts are set by Configure, which must run before any room JID is built.
        /// </summary>
        private static string MUC_HOST = string.Empty;
        private static string CHAT_HOST = string.Empty;

        /// <summary>
        /// Usual order is None, Configured by Configure, Auth by Connect or Reconnect, Logining by
        /// the library login, then Logined on the player's own presence. Closed allows Reconnect;
        /// ForceClosed, set by Close(true), stops OnClose from queuing a disconnect and makes
        /// Reconnect refuse.
        /// </summary>
        public enum State
        {
            None, Auth, Logining, Logined, Closed, Configured, ForceClosed
        }

        public Chat()
        {
        }

        /// <summary>
        /// Lazily creates one shared instance on first call.
        /// </summary>
        public static IChat GetInstance()
        {
            if (_self == null)
            {
                _self = new Chat();
            }

            return _self;
        }

        /// <summary>
        /// The handlers below forward login, room and message events through this field, so it must
        /// hold a TeldeTorEventsManager before events are processed; the as-cast gives null for any
        /// other type.
        /// </summary>
        public void SetEventManager(EventManager em)
        {
            _eventManager = em as TeldeTorEventsManager;
        }

        private State _state = State.None;

        public State GetState()
        {
            return _state;
        }

        /// <summary>
        /// True only after OnLogin has created both managers; the library's own login callback
        /// reaches only Logining.
        /// </summary>
        public bool IsLogined()
        {
            return IsConfigured() && _muc != null && _pm != null && _state == State.Logined;
        }

        public bool IsClosed()
        {
            // None counts as closed, so a never-configured chat reports closed; ForceClosed does
            // not.
            return _state == State.Closed || _state == State.None;
        }

        public bool IsConfigured()
        {
            // Logining and Logined count as configured, so IsLogined implies IsConfigured; Auth,
            // Closed and ForceClosed do not, even with a client present.
            return _xmppClient != null && (_state == State.Configured || _state == State.Logined || _state == State.Logining);
        }

        /// <summary>
        /// Must run before Connect: creates the client, sets hosts, domain and credentials,
        /// subscribes the callbacks that feed the event queue, applies the license and moves to
        /// Configured. Returns this for chaining.
        /// </summary>
        public IChat Configure(string user, string pas)
        {
            // Registration has to precede any disco#items reply so RoomsListResponse can read it
            // as a RoomsList element.
            RegisterCustomElemennts();

            _login = user;

            CHAT_HOST = "chat.example";
            MUC_HOST = "conference.chat.example";
            _domain = "chat.example";

            _xmppClient = new XmppClient();
            _xmppClient.SetUsername(user);
            _xmppClient.SetXmppDomain(_domain);
            _xmppClient.Port = Port;
            _xmppClient.Password = pas;
            _xmppClient.Compression = true;
            _xmppClient.Hostname = CHAT_HOST;
            _xmppClient.ResolveSrvRecords = true;
            _xmppClient.StartTls = true;
            _xmppClient.Status = "Online";
            _xmppClient.Show = Show.NONE;
            // The roster is not fetched automatically after login.
            _xmppClient.AutoRoster = false;
            _xmppClient.OnLogin += m_XmppClient_OnLogin;
            _xmppClient.OnClose += m_XmppClient_OnClose;
            _xmppClient.OnAuthError += m_XmppClient_OnAuthError;
            _xmppClient.OnError += m_XmppClient_OnError;
            _xmppClient.OnMessage += m_XmppClient_OnMessage;
            _xmppClient.OnPresence += m_XmppClientOnPresence;


            LicenseManager.SetLicense(_lic);


            _state = State.Configured;

            return this;
        }

        private void RegisterCustomElemennts()
        {
            // Maps the disco#items query element to the RoomsList type so iq.Element<RoomsList>()
            // returns a typed element.
            Factory.RegisterElement<RoomsList>("http://jabber.org/protocol/disco#items", "query");
        }

        /// <summary>
        /// Sends a disco#items get to the MUC service; the reply is handled asynchronously by
        /// RoomsListResponse.
        /// </summary>
        private void RequestRoomsList()
        {
            var iq = new RoomsListIq
            {
                Type = IqType.Get,
                To = MUC_HOST,
                RoomsList = new RoomsList()
            };

            _xmppClient.IqFilter.SendIq(iq, RoomsListResponse);
        }

        /// <summary>
        /// Builds a RoomInfo for each item carrying both name and jid; occupants are the text
        /// inside the parentheses, e.g. name "Lobby (12)" gives 12, and a name lacking either
        /// parenthesis gives 0. A non-result reply yields an empty list, which is still queued as
        /// an OnRooms event.
        /// </summary>
        private void RoomsListResponse(object sender, IqEventArgs e)
        {
            List<RoomInfo> rooms = new List<RoomInfo>();
            Iq iq = e.Iq;
            if (iq.Type == IqType.Result)
            {
                RoomsList roomsList = iq.Element<RoomsList>();
                IEnumerable<XElement> enumeratedRooms = roomsList.Elements();

                foreach (XElement room in enumeratedRooms)
                {
                    XAttribute attr = room.Attribute("name");
                    XAttribute attrJid = room.Attribute("jid");
                    if (attr != null && attrJid != null)
                    {
                        string s = attr.Value;
                        var start = s.IndexOf("(", StringComparison.OrdinalIgnoreCase);
                        var end = s.IndexOf(")", StringComparison.OrdinalIgnoreCase);
                        int occupants = 0;
                        if (start != -1 && end != -1)
                        {
                            occupants = int.Parse(s.Substring(start + 1, end - start - 1));
                        }
                        rooms.Add(new RoomInfo(s, attrJid.Value, occupants));
                    }
                }
            }

            // Add Event to queue
            _events.Enqueue(new EventObj(EventType.OnRooms, null, new Dictionary<string, object>
            {
                {"rooms", rooms}
            }));
        }

        /// <summary>
        /// Call once per tick from the owning thread; queued XMPP events are dispatched from here.
        /// </summary>
        public void FixedUpdate(float delta)
        {
            CheckEvents();
        }

        private Event GetFirstEvent()
        {
            Event ev;
            // Returns null when nothing is pending.
            return _events.Count > 0 && _events.TryDequeue(out ev)
                ? ev
                : null;
        }

        /// <summary>
        /// Dequeues one pending event per call and dispatches it by type; unlisted types are
        /// dropped.
        /// </summary>
        private void CheckEvents()
        {
            Event ev = GetFirstEvent();

            var ec = 0;

            if (ev != null)
            {
                switch (ev.Type)
                {
                    case EventType.OnDisconnect:
                        OnDisconnect(ev);
                        break;
                    case EventType.OnMessage:
                        OnMessage(ev);
                        break;
                    case EventType.OnPresence:
                        OnPresence(ev);
                        break;
                    case EventType.OnRooms:
                        // OnRooms events are built as EventObj in RoomsListResponse, which is what
                        // this cast relies on.
                        OnRooms((EventObj)ev);
                        break;
                }
                ec += 1;
                if (ec >= EventsPerFrame) return;
            }
        }

        private void OnRooms(EventObj ev)
        {
        }

        private void OnDisconnect(Event ev)
        {
            // Reconnect itself ignores the request unless the state is Closed.
            Reconnect();
        }

        /// <summary>
        /// Error messages are ignored, group chat bodies become ChatMessages in their room, and a
        /// MUC invite to a global room is accepted when no global room is joined yet.
        /// </summary>
        private void OnMessage(Event ev)
        {
            var a = (MessageEventArgs)ev.Args;
            var msg = a.Message;
            if (msg.Type == MessageType.Error)
            {
                return;
            }

            // An empty body is only logged here; the group chat branch below skips it.
            if (string.IsNullOrEmpty(msg.Body))
            {
                Debug.LogError("OnMessage: body is null for " + a.Message.Type + " message");
            }

            switch (a.Message.Type)
            {
                case MessageType.Chat:
                    break;
                case MessageType.GroupChat:
                    if (!string.IsNullOrEmpty(a.Message.Body))
                    {
                        var jid = (Jid)a.Message.From;
                        var s = jid.ToString();
                        if (s.Contains("/"))
                        {
                            s = s.Substring(0, s.IndexOf("/", StringComparison.OrdinalIgnoreCase));
                        }

                        jid = new Jid(s);

                        // A message can arrive before the join presence; for a global room the
                        // entry is created as Joined here so the message is kept. Other room types
                        // reach the error log below.
                        if (!_chats.ContainsKey(jid))
                        {
                            switch (ChatRoom.GetChatRoomType(s))
                            {
                                case ChatRoom.RoomType.Global:
                                    {
                                        OnJoinedRoom(jid, ChatRoom.RoomType.Global, ChatRoom.RoomState.Joined);
                                        break;
                                    }
                            }
                        }


                        ChatRoom chat;
                        if (!_chats.TryGetValue(jid, out chat))
                        {
                            Debug.LogError("OnMessage: no chat " + jid + ", WTF?!");
                            return;
                        }

                        // Delayed messages carry a history stamp; they keep that time and the last
                        // argument to Parse marks them as not new.
                        var datetime = a.Message.Delay == null ? DateTime.UtcNow : a.Message.Delay.Stamp.ToUniversalTime();

                        ChatMessage message = ChatMessage.Parse(a.Message.From, a.Message.Body, datetime,
                            a.Message.Delay == null);

                        // Parse returns null for bodies it cannot read as a System or Regular chat
                        // message, and those are dropped.
                        if (message != null && _chats.ContainsKey(s))
                        {
                            _chats[s].AddMessage(message);
                            _eventManager.OnChatMessage(chat, message);
                        }
                    }
                    break;
                case MessageType.Normal:
                    // Invites arrive as normal messages carrying a MUC user element.
                    Matrix.Xmpp.Muc.User.X xInvite = a.Message.XMucUser;
                    if (xInvite != null && xInvite.HasTag("invite"))
                    {
                        IEnumerable<Invite> invites = xInvite.GetInvites();
                        foreach (Invite invite in invites)
                        {
                            switch (ChatRoom.GetChatRoomType(a.Message.From.ToString()))
                            {
                                case ChatRoom.RoomType.Global:
                                    {
                                        // Looks for a global room already Joined; the invited room
                                        // is entered only when there is none, so an invite does
                                        // not add a second global room.
                                        var newMeta = _chats.Where(chat => chat.Value.GetRoomType() == ChatRoom.RoomType.Global
                                                                        && chat.Value.GetState() == ChatRoom.RoomState.Joined)
                                                        .Select(p => new { chatName= p.Key, chatValue= p.Value})
                                                        .FirstOrDefault();
                                        if (newMeta == null)
                                        {
                                            string err = a.Message.From.User;
                                            JoinGlobalRoom(err);            
                                        }                            
                                        break;
                                    }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Available presence whose user part equals the login completes login; other available
        /// presences mark their room Joined and record the occupant. Unavailable presence whose
        /// nickname is the login means the player left that room; otherwise another occupant left.
        /// </summary>
        private void OnPresence(Event ev)
        {
            var args = (PresenceEventArgs)ev.Args;
            string name = args.Presence.From.Bare;
            string login = args.Presence.From.User;

            switch (args.Presence.Type)
            {
                case PresenceType.Available:
                    {
                        // Occupant presences carry the room's local part as User, so they go to
                        // the else branch.
                        if (string.Equals(_login, login))
                        {
                            OnLogin();
                        }
                        else
                        {
                            OnJoinedRoom(name, ChatRoom.GetChatRoomType(name), ChatRoom.RoomState.Joined);
                            OnPresenceAvailable(args.Presence.From, Affiliation.Member);
                        }
                        break;
                    }
                case PresenceType.Unavailable:
                    // The nickname is the text after the first slash; the index check below
                    // rejects a JID without one.
                    int index = args.Presence.From.ToString().IndexOf("/", StringComparison.OrdinalIgnoreCase);
                    if (_chats.ContainsKey(name))
                    {
                        ChatRoom chat = _chats[name];
                        string f = args.Presence.From.ToString();
                        string player = f.Substring(index + 1);
                        if (index != -1 && player.Equals(_login)) // its me
                        {
                            // When the player is made an outcast, the room entry is kept and no
                            // left-room event is sent.
                            if (args.Presence.MucUser.Item.Affiliation == Affiliation.Outcast)
                            {
                                break;
                            }
                            _eventManager.OnChatLeftRoom(chat);
                            _chats.Remove(name);
                        }
                        else
                        {
                            OnPresenceUnavailable(name, args.Presence.From);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the occupant by full JID; rooms not in _chats are ignored.
        /// </summary>
        private void OnPresenceUnavailable(string roomName, string jid)
        {
            if (!_chats.ContainsKey(roomName))
            {
                return;
            }

            _chats[roomName].RemoveUser(jid);
        }

        /// <summary>
        /// Updates the member whose player id equals the nickname, marking it online with the new
        /// affiliation, or otherwise adds a new online member. A JID without a nickname changes
        /// nothing.
        /// </summary>
        private void OnPresenceAvailable(Jid from, Affiliation aff)
        {
            var bare = from.Bare;
            if (!_chats.ContainsKey(bare))
            {
                return;
            }

            ChatRoom chat = _chats[bare];
            int index = from.ToString().IndexOf("/", StringComparison.OrdinalIgnoreCase);
            if (index != -1)
            {
                string playerId = from.ToString().Substring(index + 1);
                List<ChatMember> members = chat.GetMembers();
                if (members != null)
                {
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (string.Equals(members[i].GetPlayerId(), playerId))
                        {
                            members[i].SetAffiliation(aff);
                            members[i].OnLine = true;
                            return;
                        }
                    }
                }
                chat.AddUser(from, aff, true);
            }
        }

        /// <summary>
        /// Creates the room entry or advances its state. OnChatJoinedRoom fires once per move into
        /// Joined: for a new room created as Joined, or an existing one going from another state to
        /// Joined. A room created as Joining fires nothing until a later call passes Joined.
        /// </summary>
        private void OnJoinedRoom(string onCreateRoomName, ChatRoom.RoomType onCreateRoomType, ChatRoom.RoomState onCreateRoomState)
        {
            ChatRoom chat = null;
            if (!_chats.ContainsKey(onCreateRoomName))
            {
                chat = new ChatRoom(onCreateRoomName, onCreateRoomType, onCreateRoomState);
                _chats.Add(onCreateRoomName, chat);

                if (onCreateRoomState == ChatRoom.RoomState.Joined)
                {
                    _eventManager.OnChatJoinedRoom(chat);
                }
            }
            else
            {
                chat = _chats[onCreateRoomName];
                ChatRoom.RoomState oldState = chat.GetState();
                if (onCreateRoomState == ChatRoom.RoomState.Joined && oldState!=ChatRoom.RoomState.Joined)
                {
                    chat.Joined();
                    _eventManager.OnChatJoinedRoom(chat);
                }
            }
        }

        /// <summary>
        /// The IsLogined guard keeps repeated own presences from recreating managers or rejoining.
        /// The managers must exist before JoinGlobalRoom, which returns early without _muc.
        /// </summary>
        private void OnLogin()
        {
            if (IsLogined())
            {
                return;
            }
            _muc = new MucManager(_xmppClient);
            _pm = new PresenceManager(_xmppClient);
            _state = State.Logined;
            _eventManager.OnChatLogedin();

            JoinGlobalRoom(_globalRoom);
        }

        /// <summary>
        /// Nulling the client makes IsConfigured false and makes a pending reconnect thread return
        /// without opening; Configure must run again before Connect.
        /// </summary>
        public void Close(bool force)
        {
            Disconnect(force);
            _xmppClient = null;
        }

        public IChat Clear()
        {
            foreach (var chat in _chats)
            {
                chat.Value.ClearMessages();
            }
            return this;
        }

        /// <summary>
        /// Acts only when Closed. On the first attempt after Connect the timeout is still 2000, so
        /// the thread opens at once and doubles it to 4000. A later attempt at 4000 sleeps 4000 ms
        /// unless at least 8000 ms passed since _lastConnect, in which case it resets to 2000
        /// without sleeping; either way the timeout doubles before opening.
        /// </summary>
        public void Reconnect()
        {
            Debug.Log("Chat Reconnect: " + _state);

            if (_state != State.Closed)
            {
                return;
            }

            new Thread(() =>
            {
                if (_currentReconnectTimeout != ReconnectTimeoutDef)
                {
                    DateTime now = DateTime.UtcNow;
                    if ((now - _lastConnect).TotalMilliseconds >= _currentReconnectTimeout * ReconnectStep)
                    {
                        _currentReconnectTimeout = ReconnectTimeoutDef;
                    }
                    else
                    {
                        Thread.Sleep(_currentReconnectTimeout);
                    }
                    _lastConnect = now;
                }

                // Checked after the sleep, so a Close or completed login during the wait cancels
                // this attempt.
                if (_xmppClient == null || _state == State.Logined)
                {
                    return;
                }

                _currentReconnectTimeout *= ReconnectStep;
                _state = State.Auth;
                _xmppClient.Open();
            }).Start();
        }

        /// <summary>
        /// Assigns a fresh id, stamps player messages with the login, platform and saved email,
        /// then sends the JSON as a group chat message to the room. Nothing is added to the room
        /// here; the message appears when the room echoes it back through OnMessage.
        /// </summary>
        public void SendMessage(ChatRoom chat, ChatMessage message)
        {
            message.MessageId = ChatMessage.GenerateId();

            Message msg = null;

            chat.GetRoomType();

            switch (message.Type)
            {
                case ChatMessage.MessageType.System:
                case ChatMessage.MessageType.Regular:
                    ((PlayerChatMessage)message).PlayerId = _login;
                    ((PlayerChatMessage)message).Platform = ChatMessage.GetPlatform();

                    string email = PlayerPrefsHelper.GetTeldetorEmail();
                    if (!string.IsNullOrEmpty(email))
                    {
                        ((PlayerChatMessage)message).Email = email;
                    }
                    break;
            }

            msg = new Message();
            msg.Type = MessageType.GroupChat;
            msg.To = chat.GetName();
            msg.Body = message.Serialize();

            _xmppClient.Send(msg);
        }

        /// <summary>
        /// Requires Configure first, which creates the client. Resets the backoff and runs Open on
        /// a new thread.
        /// </summary>
        public void Connect()
        {
            Debug.Log("Chat Connect");

            new Thread(() =>
            {
                _currentReconnectTimeout = ReconnectTimeoutDef;
                _state = State.Auth;
                _xmppClient.Open();
            }).Start();
        }

        /// <summary>
        /// Queued events are cleared first so pending callbacks are not dispatched into the cleared
        /// rooms. The final state decides recovery: Closed allows Reconnect, ForceClosed blocks it
        /// and makes OnClose skip its disconnect event.
        /// </summary>
        private void Disconnect(bool force)
        {
            Debug.Log("xmpp client close");
            _events.Clear();
            if (_xmppClient != null)
            {
                _xmppClient.Close();
            }
            Clear();
            _muc = null;
            _pm = null;

            if (_chats != null)
            {
                _chats.Clear();
            }
            _state = force ? State.ForceClosed : State.Closed;
        }

        public void JoinGlobalRoom(string name)
        {
            if (_muc == null)
            {
                Debug.LogError("m_MUC = null");
                return;
            }

            Jid roomJid = new Jid(name + "@" + MUC_HOST); 

            JoinRoom(roomJid, ChatRoom.RoomType.Global);
        }

        /// <summary>
        /// Records the room as Joining before entering, so the join presence later moves it to
        /// Joined and fires the joined event once. The nickname is the account username, which
        /// OnPresence compares with _login to recognise the player's own presence; the third
        /// argument is the negated chat-history preference.
        /// </summary>
        private void JoinRoom(Jid roomJid, ChatRoom.RoomType type)
        {
            if (!_chats.ContainsKey(roomJid))
            {
                OnJoinedRoom(roomJid, type, ChatRoom.RoomState.Joining);
            }

            if (_muc == null)
            {
                Debug.LogError("JoinRoom: m_MUC is null");
            }

            if (_muc != null && _xmppClient != null)
            {
                _muc.EnterRoom(roomJid, _xmppClient.Username, !PlayerPrefsHelper.IsChatHistoryEnabled());
            }
        }

        /// <summary>
        /// Library login reaches only Logining; Logined waits for the player's own presence in
        /// OnPresence.
        /// </summary>
        private void m_XmppClient_OnLogin(object sender, Matrix.EventArgs e)
        {
            _state = State.Logining;
        }

        /// <summary>
        /// A non-forced close marks Closed and queues a disconnect so FixedUpdate starts Reconnect;
        /// a forced close stays ForceClosed and queues nothing.
        /// </summary>
        private void m_XmppClient_OnClose(object sender, Matrix.EventArgs eventArgs)
        {
            Debug.LogError("m_XmppClient_OnClose: " + _state);
            _muc = null;
            _pm = null;
            if (_state != State.ForceClosed)
            {
                _state = State.Closed;
                _events.Enqueue(new Event(EventType.OnDisconnect, null, new Dictionary<string, string>()));
            }
        }

        private void m_XmppClient_OnAuthError(object sender, SaslEventArgs e)
        {
            Debug.Log(e.Error);
        }

        private void m_XmppClient_OnError(object sender, ExceptionEventArgs e)
        {
            Debug.Log(e.Exception);

            // Only network failures while Closed or authenticating lead to a reconnect; in other
            // states errors are just logged.
            if (e.Exception is System.Net.Sockets.SocketException || e.Exception is System.Net.NetworkInformation.NetworkInformationException)
            {
                Debug.LogWarning("m_XmppClient_OnError: m_State => " + _state);

                if (_state == State.Closed || _state == State.Auth)
                {
                    _state = State.Closed;
                    _events.Enqueue(new Event(EventType.OnDisconnect, null, new Dictionary<string, string>()));
                }
            }
        }

        /// <summary>
        /// Stanza callbacks only queue their arguments; processing happens in CheckEvents.
        /// </summary>
        private void m_XmppClient_OnMessage(object sender, MessageEventArgs e)
        {
            _events.Enqueue(new Event(EventType.OnMessage, e, null));
        }

        private void m_XmppClientOnPresence(object sender, PresenceEventArgs e)
        {
            _events.Enqueue(new Event(EventType.OnPresence, e, null));
        }
    }
}
