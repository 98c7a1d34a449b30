// Stand-in for Matrix.Xmpp.Delay.Delay (MatriX XMPP client): the <delay xmlns="urn:xmpp:delay" stamp="..."/> mark of a message from the room history.
using System;
using System.Globalization;
using Matrix.Xml;

namespace Matrix.Xmpp.Delay
{
    public class Delay : XmppXElement
    {
        public Delay() : base(Namespaces.Delay, "delay")
        {
        }

        public Delay(DateTime stamp) : this()
        {
            Stamp = stamp;
        }

        /// <summary>The stamp attribute (UTC, XEP-0082 form); DateTime.MinValue when absent.</summary>
        public DateTime Stamp
        {
            get
            {
                string text = GetAttribute("stamp");
                return text == null
                    ? DateTime.MinValue
                    : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
            set { SetAttribute("stamp", value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)); }
        }
    }
}
