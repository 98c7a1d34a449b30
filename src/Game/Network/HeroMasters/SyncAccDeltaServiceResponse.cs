/*
 * Result of syncing an account delta. IsOld is kept in both forms, while Version is set only on
 * success and otherwise stays at zero.
 */
namespace Game.Network.HeroMasters {
    public class SyncAccDeltaServiceResponse : ServiceResponse {
        public SyncAccDeltaServiceResponse(bool old, long version)
            : base(IxvotraErrors.NoError)
        {
            this.Version = version;
            this.IsOld = old;
        }
        public SyncAccDeltaServiceResponse(bool old, IxvotraErrors err)
            : base(err)
        {
            this.IsOld = old;
        }

        public long Version {
            get;
            private set;
        }
        public bool IsOld {
            get;
            private set;
        }
    }
}
