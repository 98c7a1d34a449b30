/*
 * Wraps a Java Activity and adds starting another activity from an Intent.
 */
using System;
using JetBrains.Annotations;

namespace UnityAndroidNative.Android.App
{
    public class Activity : UnityAndroidNative.Android.View.ContextThemeWrapper
    {
        public Activity(IntPtr obj) : base(obj) { }
        
        /// <summary>
        /// The Intent wrapper is passed straight to Java's startActivity on this activity.
        /// </summary>
        public void StartActivity(UnityAndroidNative.Android.Content.Intent intent)
        {
            CallVoid("startActivity", intent);
        }
    }
}
