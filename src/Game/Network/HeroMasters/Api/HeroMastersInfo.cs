/*
 * The game's own account as the service hands it back: the login, the key that signs its requests
 * and the saved profile.
 */
using System;
using Game.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters.Api
{
    [Serializable]
    public class HeroMastersInfo : HttpJsonResponseValue
    {
        [JsonProperty("login")]
        public string Login { get; private set; }

        [JsonProperty("key")]
        public string Key { get; private set; }

        [JsonProperty("profile")]
        public JObject Profile { get; private set; }
    }
}
