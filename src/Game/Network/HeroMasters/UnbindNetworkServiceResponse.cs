/*
 * Reports the outcome of unlinking a social network. Network is kept in every form, and NetworkId
 * is kept whenever the caller supplied one.
 */
namespace Game.Network.HeroMasters {
    public class UnbindNetworkServiceResponse : ServiceResponse {
        public UnbindNetworkServiceResponse(BasicParams.SocialNetwork network, string id)
            : base(IxvotraErrors.NoError)
        {
            this.Network = network;
            this.NetworkId = id;
        }
        public UnbindNetworkServiceResponse(BasicParams.SocialNetwork network, string id, IxvotraErrors err)
            : base(err)
        {
            this.Network = network;
            this.NetworkId = id;
        }
        /// <summary>
        /// Without an id, NetworkId stays null, so readers must check it before use.
        /// </summary>
        public UnbindNetworkServiceResponse(BasicParams.SocialNetwork network, IxvotraErrors err)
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
    }
}
