using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace UnityAndroidNative.Private
{
    /// <summary>
    /// Different helper functions
    /// </summary>
    internal class Utils
    {
        public Utils()
        {
            
        }

        /// <summary>
        /// Returns the project prefix.
        /// </summary>
        /// <returns>The project prefix.</returns>
        internal static string GetProjectPrefix()
        {
            return "UnityAndroidNative";
        }
    }
}
