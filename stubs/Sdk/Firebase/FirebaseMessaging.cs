// Stand-in for Firebase.Messaging (Firebase Unity SDK, cloud messaging): the message and token events, topic subscription. A handler added to TokenReceived hears this install's registration token from a thread-pool thread, as the SDK delivers it off the main thread.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseMessage()
        {
            From = string.Empty;
            Data = new Dictionary<string, string>();
        }

        public string From { get; set; }
        public Uri Link { get; set; }
        public IDictionary<string, string> Data { get; set; }
        public FirebaseNotification Notification { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        private static readonly Lazy<string> m_Token = new Lazy<string>(() =>
        {
            byte[] bytes = new byte[32];
            RandomNumberGenerator.Fill(bytes);
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        });

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        private static EventHandler<TokenReceivedEventArgs> m_TokenReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                m_TokenReceived += value;
                Task.Run(() => value(null, new TokenReceivedEventArgs(m_Token.Value)));
            }
            remove
            {
                m_TokenReceived -= value;
            }
        }

        public static Task SubscribeAsync(string topic)
        {
            Debug.Log("FirebaseMessaging.SubscribeAsync: " + topic);
            return Task.CompletedTask;
        }
    }
}
