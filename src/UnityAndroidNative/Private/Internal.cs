/*
 * The Unity player's current activity, wrapped.
 */
using UnityAndroidNative.Android.App;
using UnityEngine;

namespace UnityAndroidNative.Private
{
    internal static class Internal
    {
        public static Activity GetCurrentActivity()
        {
            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return JavaObject.Wrap<Activity>(player.GetStatic<AndroidJavaObject>("currentActivity"));
            }
        }
    }
}
