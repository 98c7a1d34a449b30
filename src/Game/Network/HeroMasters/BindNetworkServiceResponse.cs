/*
 * Carries the result of linking an account to a social network. Network is set by every
 * constructor, so a handler knows which link attempt finished. NetworkId and NetworkKey, and the
 * payload handed to the base, appear only through the constructors that take them.
 */
namespace Game.Network.HeroMasters {
    public class BindNetworkServiceResponse : ServiceResponse {
        public BindNetworkServiceResponse(BasicParams.SocialNetwork network)
            : base(IxvotraErrors.NoError)
        {
            this.Network = network;
        }
        public BindNetworkServiceResponse(BasicParams.SocialNetwork network, string id, string key, Newtonsoft.Json.Linq.JToken value)
            : base(IxvotraErrors.NoError, value)
        {
            this.Network = network;
            this.NetworkId = id;
            this.NetworkKey = key;
        }
        public BindNetworkServiceResponse(BasicParams.SocialNetwork network, string id, string key, IxvotraErrors err, Newtonsoft.Json.Linq.JToken value)
            : base(err, value)
        {
            this.Network = network;
            this.NetworkId = id;
            this.NetworkKey = key;
        }
        /// <summary>
        /// In this failure form only the network and the error are kept, so NetworkId and
        /// NetworkKey stay null.
        /// </summary>
        public BindNetworkServiceResponse(BasicParams.SocialNetwork network, IxvotraErrors err)
            : base(err)
        {
            this.Network = network;
        }

        public BasicParams.SocialNetwork Network {
            get;
            private set;
        }
        public string NetworkId {
            get;
            private set;
        }
        public string NetworkKey {
            get;
            private set;
        }
    }
}
