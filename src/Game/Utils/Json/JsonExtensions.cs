using Newtonsoft.Json.Linq;

namespace Game.Utils.Json
{
    public static class JsonExtensions
    {
        public static JToken Get(this JToken token, string key)
        {
            JObject obj = token as JObject;
            return obj == null ? null : obj[key];
        }

        public static T Get<T>(this JToken token, string key)
        {
            return token.Get(key).Get<T>();
        }

        public static T Get<T>(this JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return default(T);
            }
            if (token is T)
            {
                return (T)(object)token;
            }
            return token.ToObject<T>();
        }

        public static bool Has(this JToken token, string key)
        {
            JObject obj = token as JObject;
            return obj != null && obj.ContainsKey(key);
        }

        public static int AsInt(this JToken token)
        {
            return token.Get<int>();
        }
    }
}
