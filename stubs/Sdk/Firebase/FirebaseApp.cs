// Stand-in for Firebase.FirebaseApp and Firebase.DependencyStatus (Firebase Unity SDK, app): the dependency check finds everything in place.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        /// <summary>No native part to check or fix on this host: completes with Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("FirebaseApp.CheckAndFixDependenciesAsync: Available");
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
