using Game.Utils;
using Game.Utils.Json;
using Matrix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TeldeTor;

namespace Game.Network.Chat
{
    public abstract class ChatMessage
    {
        public enum MessageType
        {
            System = 0,
            Regular = 1
        }

        public Jid From;

        protected ChatMessage(JObject data, Jid from, DateTime time, MessageType type)
        {
            From = from;
            Time = time;
            Type = type;
            MessageId = data.Get<string>("mi");
        }

        protected ChatMessage(string msgId, Jid from, MessageType type)
        {
            From = from;
            MessageId = msgId;
            Type = type;
        }

        protected ChatMessage(MessageType type)
        {
            Type = type;
        }

        public static string GetPlatform()
        {
#if UNITY_IOS
			return "ios";
#else
            return "android";
#endif
        }

		public DateTime Time { get; internal set; }
		public MessageType Type { get; internal set; }
		public string MessageId { get; internal set; }
		public bool New { get; internal set; }

		public static string GenerateId()
		{
			byte[] bytes = Guid.NewGuid().ToByteArray();
			String uuid = Convert.ToBase64String(bytes);

			return uuid;
		}

		public virtual bool IsMine()
		{
			return false;
		}

        public static ChatMessage Parse(Jid from, string msg, DateTime time, bool newMsg)
        {
            ChatMessage ret = null;
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(msg);
                int t = ((JObject)obj).Get<int>("mt");
                MessageType type = (MessageType)t;
                switch (type)
                {
                    case MessageType.System:
                    case MessageType.Regular:
                        ret = PlayerChatMessage.Parse(type, obj, @from, time);
                        break;
                }
            }
            catch (Exception)
            {
            }
            if (ret != null)
            {
                ret.New = newMsg;
            }

            return ret;
        }

        public string Serialize()
        {
            return ToJson().ToString();
        }

        public virtual JObject ToJson()
        {
            JObject obj = new JObject();
            obj["mt"] = (int) Type;

            JObject data = new JObject();
            data["mi"] = MessageId;
            obj["d"] = data;

            return obj;
        }
    }

    public abstract class PlayerChatMessage : ChatMessage
    {
        protected PlayerChatMessage(string playerName, JObject data, MessageType type)
            : base(type)
        {
            PlayerName = playerName;
            m_Icon = TeldeTorProfile.GetProfile().m_IconId;
            m_MessageData = data;
        }

        protected PlayerChatMessage(JObject data, Jid from, DateTime time, MessageType type)
               : base(data, from, time, type)
        {
            PlayerId = data.Get<string>("pi");
            PlayerName = data.Get<string>("pn");
            Email = data.Get<string>("e");
            Platform = data.Get<string>("pl");
            m_Icon = data.Get<int>("ii");

            m_MessageData = data.Get<JObject>("sd");
        }

        public string PlayerId { get; internal set; }
        public string PlayerName { get; private set; }
        public string Platform { get; internal set; }
        public string Email { get; internal set; }

        public int m_Icon { get; internal set; }

        public override bool IsMine()
        {
			return PlayerPrefsHelper.GetTeldetorLogin() == PlayerId;
        }

        public override JObject ToJson()
        {
            JObject obj = base.ToJson();

            JObject data = obj.Get<JObject>("d");

            data["pi"] = PlayerId;
            data["pn"] = PlayerName;
            data["e"] = Email;
            data["pl"] = Platform;
            data["ii"] = m_Icon;
            data.Add("sd", m_MessageData);

            return obj;
        }

        public JObject m_MessageData;

        public static PlayerChatMessage Parse(MessageType type, JObject obj, Jid from, DateTime time)
        {
            JObject data = obj.Get<JObject>("d");
            if (data == null)
            {
                return null;
            }
            switch (type)
            {
                case MessageType.System:
                    return SystemChatMessage.Parse(data, from, time);
                case MessageType.Regular:
                    return RegularChatMessage.Parse(data, from, time);
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
	}
}
