/*
 * Delivers a loaded account: the network it was loaded through, the game's own account data and
 * the account details nested in the load response.
 */
using Game.Network.HeroMasters.Api;

namespace Game.Network.HeroMasters {
    public class LoadAccServiceResponse : ServiceResponse {
        public LoadAccServiceResponse(BasicParams.SocialNetwork network, HeroMastersInfo hmInfo, LoadAccResponse.LoadAccResponseValue.AccTeldetorInfo info)
            : base(IxvotraErrors.NoError)
        {
            this.Network = network;
            this.HMInfo = hmInfo;
            this.TeldetorInfo = info;
        }
        /// <summary>
        /// The error form keeps only the network. HMInfo and TeldetorInfo stay null and must not be
        /// read on this path.
        /// </summary>
        public LoadAccServiceResponse(BasicParams.SocialNetwork network, IxvotraErrors err)
            : base(err)
        {
            this.Network = network;
        }

        public BasicParams.SocialNetwork Network {
            get;
            private set;
        }
        public HeroMastersInfo HMInfo {
            get;
            private set;
        }
        public LoadAccResponse.LoadAccResponseValue.AccTeldetorInfo TeldetorInfo {
            get;
            private set;
        }
    }
}
