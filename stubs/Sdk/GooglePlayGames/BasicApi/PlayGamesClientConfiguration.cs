// Stand-in for GooglePlayGames.BasicApi.PlayGamesClientConfiguration (Google Play Games plugin): what the sign-in asks for (email, server auth code, id token).
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private readonly bool m_RequireAuthCode;
        private readonly bool m_RequireIdToken;

        private PlayGamesClientConfiguration(Builder builder)
        {
            m_RequireAuthCode = builder.m_RequireAuthCode;
            m_RequireIdToken = builder.m_RequireIdToken;
        }

        public bool IsRequestingAuthCode => m_RequireAuthCode;
        public bool IsRequestingIdToken => m_RequireIdToken;

        public class Builder
        {
            internal bool m_RequireEmail;
            internal bool m_RequireAuthCode;
            internal bool m_ForceRefresh;
            internal bool m_RequireIdToken;

            public Builder RequestEmail()
            {
                m_RequireEmail = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                m_RequireAuthCode = true;
                m_ForceRefresh = forceRefresh;
                return this;
            }

            public Builder RequestIdToken()
            {
                m_RequireIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
