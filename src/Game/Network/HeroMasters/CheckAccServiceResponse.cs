/*
 * Carries two account counters, the local one and the server one, so the caller can compare them
 * after an account check.
 */
namespace Game.Network.HeroMasters {
    public class CheckAccServiceResponse : ServiceResponse {
        public CheckAccServiceResponse(long local, long server)
            : base(IxvotraErrors.NoError)
        {
            this.LocalCtx = local;
            this.ServerCtx = server;
        }
        /// <summary>
        /// With no server value given, ServerCtx keeps the long default of zero.
        /// </summary>
        public CheckAccServiceResponse(long local, IxvotraErrors err)
            : base(err)
        {
            this.LocalCtx = local;
        }
        public CheckAccServiceResponse(long local, long server, IxvotraErrors err)
            : base(err)
        {
            this.LocalCtx = local;
            this.ServerCtx = server;
        }

        public long LocalCtx {
            get;
            private set;
        }
        public long ServerCtx {
            get;
            private set;
        }
    }
}
