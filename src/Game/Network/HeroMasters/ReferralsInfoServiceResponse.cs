/*
 * Carries referral information twice, as a parsed model and as a raw JSON token. The error
 * constructor leaves both properties null, so callers must not read either on failure.
 */
using Game.Scripts.Models;
using Game.Network.HeroMasters.Api;

using Newtonsoft.Json.Linq;

namespace Game.Network.HeroMasters {
    public class ReferralsInfoServiceResponse : ServiceResponse {
        public ReferralsInfoServiceResponse (ReferralsInfo info, JToken raw)
            : base (IxvotraErrors.NoError) {
            this.Info = info;
            this.RawInfo = raw;
        }

        public ReferralsInfoServiceResponse (IxvotraErrors err)
            : base(err) { }

        public ReferralsInfo Info
        {
            get;
            private set;
        }

        public JToken RawInfo
        {
            get;
            private set;
        }
    }
}
