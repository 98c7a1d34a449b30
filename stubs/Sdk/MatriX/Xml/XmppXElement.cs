// Stand-in for Matrix.Xml.XmppXElement (MatriX XMPP client): the base of every XMPP element, an XElement with typed child and attribute helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Matrix.Xml
{
    public class XmppXElement : XElement
    {
        public XmppXElement(string ns, string tagName) : base(XName.Get(tagName, ns))
        {
        }

        /// <summary>
        /// The first child of type T; a plain child whose name the Factory maps to T is turned into a T in place.
        /// </summary>
        public T Element<T>() where T : XElement
        {
            foreach (XElement child in Elements())
            {
                T typed = Factory.AsType<T>(child);
                if (typed != null)
                {
                    return typed;
                }
            }
            return null;
        }

        public IEnumerable<T> Elements<T>() where T : XElement
        {
            return Elements().ToList().Select(child => Factory.AsType<T>(child)).Where(typed => typed != null).ToList();
        }

        /// <summary>Puts the element in place of the children of its type (none when null).</summary>
        public void Replace<T>(T element) where T : XElement
        {
            foreach (T old in Elements<T>().ToList())
            {
                old.Remove();
            }
            if (element != null)
            {
                Add(element);
            }
        }

        public bool HasTag(string tagName)
        {
            return Elements().Any(child => child.Name.LocalName == tagName);
        }

        public string GetTag(string tagName)
        {
            XElement child = Elements().FirstOrDefault(e => e.Name.LocalName == tagName);
            return child == null ? null : child.Value;
        }

        public void SetTag(string tagName, string value)
        {
            XElement child = Elements().FirstOrDefault(e => e.Name.LocalName == tagName);
            if (value == null)
            {
                if (child != null)
                {
                    child.Remove();
                }
                return;
            }
            if (child == null)
            {
                child = new XElement(Name.Namespace + tagName);
                Add(child);
            }
            child.Value = value;
        }

        public string GetAttribute(string name)
        {
            XAttribute attribute = Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        public void SetAttribute(string name, string value)
        {
            SetAttributeValue(name, value);
        }

        public Jid GetAttributeJid(string name)
        {
            string value = GetAttribute(name);
            return value == null ? null : new Jid(value);
        }

        public void SetAttribute(string name, Jid value)
        {
            SetAttributeValue(name, ReferenceEquals(value, null) ? null : value.ToString());
        }

        /// <summary>The attribute read as an enum member (names compare without case); defaultValue when absent or unknown.</summary>
        public T GetAttributeEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            string text = GetAttribute(name);
            return text != null && Enum.TryParse(text, true, out value) ? value : defaultValue;
        }

        public void SetAttributeEnum<T>(string name, T value) where T : struct
        {
            SetAttributeValue(name, value.ToString().ToLowerInvariant());
        }
    }
}
