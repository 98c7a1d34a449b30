// Stand-in for Matrix.Jid (MatriX XMPP client): a JID "user@server/resource" split into its parts, with string conversions both ways.
using System;

namespace Matrix
{
    public class Jid : IEquatable<Jid>
    {
        private readonly string m_User;
        private readonly string m_Server;
        private readonly string m_Resource;

        public Jid(string jid)
        {
            if (jid == null)
            {
                throw new ArgumentNullException(nameof(jid));
            }

            string rest = jid;
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                m_Resource = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }

            int at = rest.IndexOf('@');
            if (at >= 0)
            {
                m_User = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
            }

            m_Server = rest;
        }

        public Jid(string user, string server, string resource)
        {
            m_User = user;
            m_Server = server;
            m_Resource = resource;
        }

        public string User => m_User;
        public string Server => m_Server;

        /// <summary>user@server, or the server alone when there is no user part.</summary>
        public string Bare => string.IsNullOrEmpty(m_User) ? m_Server : m_User + "@" + m_Server;

        public override string ToString()
        {
            return string.IsNullOrEmpty(m_Resource) ? Bare : Bare + "/" + m_Resource;
        }

        public bool Equals(Jid other)
        {
            return !ReferenceEquals(other, null) && string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Jid);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static implicit operator Jid(string jid)
        {
            return jid == null ? null : new Jid(jid);
        }

        public static implicit operator string(Jid jid)
        {
            return ReferenceEquals(jid, null) ? null : jid.ToString();
        }
    }
}
