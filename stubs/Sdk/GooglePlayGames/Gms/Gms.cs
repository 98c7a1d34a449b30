// Stand-in for the Google Play services Java wrappers that src/Com/Google/Android/Gms/Common/Api/AndroidAPI.cs names (Google Play Games plugin): Status, PendingResult<R>, GoogleApiClient and Stats_LoadPlayerStatsResultObject. src names them only in interface signatures and calls nothing on them; the interfaces they implement in the plugin (Result, Stats_LoadPlayerStatsResult) live in src, which this assembly cannot see.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>The outcome of a Google Play services call (CommonStatusCodes: SUCCESS is 0).</summary>
    public class Status
    {
        private readonly int m_StatusCode;
        private readonly string m_StatusMessage;

        public Status(int statusCode, string statusMessage)
        {
            m_StatusCode = statusCode;
            m_StatusMessage = statusMessage;
        }

    }

    /// <summary>The result of a Java call that has not arrived yet.</summary>
    public abstract class PendingResult<R>
    {
    }

    /// <summary>The client handle that Stats.loadPlayerStats takes.</summary>
    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>The Java result object of Stats.loadPlayerStats.</summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
