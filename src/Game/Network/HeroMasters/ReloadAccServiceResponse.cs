/*
 * Returns reloaded account data on success. When built from an error alone, it leaves HMInfo null.
 */
using Game.Network.HeroMasters.Api;

namespace Game.Network.HeroMasters {
    public class ReloadAccServiceResponse : ServiceResponse {
        public ReloadAccServiceResponse(HeroMastersInfo hmInfo)
            : base(IxvotraErrors.NoError)
        {
            this.HMInfo = hmInfo;
        }
        public ReloadAccServiceResponse(IxvotraErrors err)
            : base(err)
        {
        }

        public HeroMastersInfo HMInfo {
            get;
            private set;
        }
    }
}
