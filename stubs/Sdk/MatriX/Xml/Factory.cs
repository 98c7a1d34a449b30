// Stand-in for Matrix.Xml.Factory (MatriX XMPP client): the table from element name (namespace, tag) to the class that stands for it.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Matrix.Xml
{
    public static class Factory
    {
        private static readonly Dictionary<XName, Type> m_Types = new Dictionary<XName, Type>();
        private static readonly object m_Lock = new object();

        static Factory()
        {
            RegisterElement<Matrix.Xmpp.Client.Message>(Matrix.Xmpp.Namespaces.Client, "message");
            RegisterElement<Matrix.Xmpp.Client.Presence>(Matrix.Xmpp.Namespaces.Client, "presence");
            RegisterElement<Matrix.Xmpp.Client.Iq>(Matrix.Xmpp.Namespaces.Client, "iq");
            RegisterElement<Matrix.Xmpp.Delay.Delay>(Matrix.Xmpp.Namespaces.Delay, "delay");
            RegisterElement<Matrix.Xmpp.Muc.User.X>(Matrix.Xmpp.Namespaces.MucUser, "x");
            RegisterElement<Matrix.Xmpp.Muc.User.Item>(Matrix.Xmpp.Namespaces.MucUser, "item");
            RegisterElement<Matrix.Xmpp.Muc.User.Invite>(Matrix.Xmpp.Namespaces.MucUser, "invite");
        }

        public static void RegisterElement<T>(string ns, string tagName) where T : XElement
        {
            lock (m_Lock)
            {
                m_Types[XName.Get(tagName, ns)] = typeof(T);
            }
        }

        /// <summary>A new instance of the class registered for the name, or null when none is.</summary>
        public static XElement GetElement(string ns, string tagName)
        {
            Type type;
            lock (m_Lock)
            {
                if (!m_Types.TryGetValue(XName.Get(tagName, ns), out type))
                {
                    return null;
                }
            }
            return (XElement)Activator.CreateInstance(type);
        }

        /// <summary>
        /// The element as a T: itself when it is one; when it is a plain element whose registered class is a T,
        /// a T with its attributes and content that takes its place in the tree; otherwise null.
        /// </summary>
        internal static T AsType<T>(XElement element) where T : XElement
        {
            T typed = element as T;
            if (typed != null)
            {
                return typed;
            }
            if (element.GetType() != typeof(XElement))
            {
                return null;
            }
            XElement created = GetElement(element.Name.NamespaceName, element.Name.LocalName);
            typed = created as T;
            if (typed == null)
            {
                return null;
            }
            typed.Add(element.Attributes());
            typed.Add(element.Nodes());
            if (element.Parent != null)
            {
                element.ReplaceWith(typed);
            }
            return typed;
        }
    }
}
