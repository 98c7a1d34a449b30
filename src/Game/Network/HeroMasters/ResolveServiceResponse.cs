/*
 * Holds the result of resolving a social network identity, pairing the network with the account
 * details taken from the resolve response.
 */
using Game.Network.HeroMasters.Api;

namespace Game.Network.HeroMasters {
    public class ResolveServiceResponse : ServiceResponse {
        public ResolveServiceResponse(BasicParams.SocialNetwork network, ResolveResponse.ResolveResponseValue.AccTeldetorInfo info)
            : base(IxvotraErrors.NoError)
        {
            this.Network = network;
            this.TeldetorInfo = info;
        }
        /// <summary>
        /// In this error form TeldetorInfo stays null, so only Network and the error mean anything.
        /// </summary>
        public ResolveServiceResponse(BasicParams.SocialNetwork network, IxvotraErrors err)
            : base(err)
        {
            this.Network = network;
        }

        public BasicParams.SocialNetwork Network {
            get;
            private set;
        }
        public ResolveResponse.ResolveResponseValue.AccTeldetorInfo TeldetorInfo {
            get;
            private set;
        }
    }
}
