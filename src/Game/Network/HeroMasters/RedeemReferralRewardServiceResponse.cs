/*
 * Reports the outcome of redeeming a referral reward for one step. Step is kept on failure as
 * well, so a handler can tell which step the error belongs to.
 */
using Game.Scripts.Models;

namespace Game.Network.HeroMasters {
    public class RedeemReferralRewardServiceResponse : ServiceResponse {
        public RedeemReferralRewardServiceResponse (int step)
            : base (IxvotraErrors.NoError) {
            this.Step = step;
        }

        public RedeemReferralRewardServiceResponse (int step, IxvotraErrors err)
            : base(err) {
                this.Step = step;
        }

        public int Step
        {
            get;
            private set;
        }
    }
}
