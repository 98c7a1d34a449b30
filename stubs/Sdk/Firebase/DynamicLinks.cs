// Stand-in for Firebase.DynamicLinks (Firebase Unity SDK, dynamic links): the received-link event, link components with their long link, and short links made from them.
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.DynamicLinks
{
    public sealed class ReceivedDynamicLink
    {
        public Uri Url { get; private set; }
    }

    public sealed class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLink ReceivedDynamicLink { get; private set; }
    }

    public sealed class DynamicLinkComponents
    {
        public DynamicLinkComponents(Uri link, string domainUriPrefix)
        {
            Link = link;
            DomainUriPrefix = domainUriPrefix;
        }

        public Uri Link { get; set; }
        public string DomainUriPrefix { get; set; }

        /// <summary>{prefix}/?link={escaped link}</summary>
        public Uri LongDynamicLink => new Uri(Prefix + "/?link=" + Uri.EscapeDataString(Link.ToString()));

        internal string Prefix => (DomainUriPrefix.Contains("://") ? DomainUriPrefix : "https://" + DomainUriPrefix).TrimEnd('/');
    }

    public sealed class ShortDynamicLink
    {
        internal ShortDynamicLink(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; private set; }
    }

    public static class DynamicLinks
    {
        private const string SuffixChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// <summary>{prefix}/{17-character unguessable suffix}</summary>
        public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components)
        {
            char[] suffix = new char[17];
            for (int i = 0; i < suffix.Length; i++)
            {
                suffix[i] = SuffixChars[RandomNumberGenerator.GetInt32(SuffixChars.Length)];
            }
            var shortLink = new Uri(components.Prefix + "/" + new string(suffix));
            Debug.Log("DynamicLinks.GetShortLinkAsync: " + components.LongDynamicLink + " => " + shortLink);
            return Task.FromResult(new ShortDynamicLink(shortLink));
        }
    }
}
