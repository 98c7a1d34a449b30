using System.Collections.Specialized;

namespace Game.Network.Utility
{
    public static class HttpUtility
    {
        public static NameValueCollection ParseQueryString(string query)
        {
            return System.Web.HttpUtility.ParseQueryString(query);
        }
    }
}
