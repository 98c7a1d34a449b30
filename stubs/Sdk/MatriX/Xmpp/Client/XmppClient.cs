// Stand-in for Matrix.Xmpp.Client.XmppClient (MatriX XMPP client): the connection settings and events Chat.cs uses. The licence check stays in force: no key verifies, so Open does not connect and reports the refusal (OnError, then OnClose) from a thread-pool thread, as the real client raises its events off the main thread.
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Matrix.License;
using Matrix.Xmpp.Sasl;
using UnityEngine;

namespace Matrix.Xmpp.Client
{
    public class XmppClient
    {
        private readonly IqFilter m_IqFilter;
        private string m_Username;
        private string m_XmppDomain;

        public XmppClient()
        {
            m_IqFilter = new IqFilter(this);
            Port = 5222;
            AutoRoster = true;
            Show = Show.NONE;
        }

        public event EventHandler<Matrix.EventArgs> OnLogin;
        public event EventHandler<Matrix.EventArgs> OnClose;
        public event EventHandler<SaslEventArgs> OnAuthError;
        public event EventHandler<ExceptionEventArgs> OnError;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<PresenceEventArgs> OnPresence;

        public string Username => m_Username;
        public int Port { get; set; }
        public string Password { get; set; }
        public bool Compression { get; set; }
        public string Hostname { get; set; }
        public bool ResolveSrvRecords { get; set; }
        public bool StartTls { get; set; }
        public string Status { get; set; }
        public Show Show { get; set; }
        public bool AutoRoster { get; set; }
        public IqFilter IqFilter => m_IqFilter;

        public void SetUsername(string username)
        {
            m_Username = username;
        }

        public void SetXmppDomain(string xmppDomain)
        {
            m_XmppDomain = xmppDomain;
        }

        /// <summary>
        /// Checks the licence before connecting. None verifies, so no stream is opened: the refusal is raised
        /// through OnError and the session ends with OnClose.
        /// </summary>
        public void Open()
        {
            Debug.Log("XmppClient.Open: " + m_Username + "@" + m_XmppDomain + " via " + Hostname + ":" + Port);
            LicenseException refusal = LicenseManager.GetRefusal();
            Task.Run(() =>
            {
                Debug.LogWarning("XmppClient: " + refusal.Message);
                EventHandler<ExceptionEventArgs> onError = OnError;
                if (onError != null)
                {
                    onError(this, new ExceptionEventArgs(refusal));
                }
                EventHandler<Matrix.EventArgs> onClose = OnClose;
                if (onClose != null)
                {
                    onClose(this, new Matrix.EventArgs());
                }
            });
        }

        /// <summary>No stream is ever open (see Open), so there is nothing to close.</summary>
        public void Close()
        {
            Debug.Log("XmppClient.Close: no open stream");
        }

        /// <summary>No stream is ever open (see Open): the stanza is logged and dropped.</summary>
        public void Send(XElement element)
        {
            Debug.Log("XmppClient.Send (not connected, dropped): " + element);
        }
    }
}
