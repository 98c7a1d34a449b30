/*
 * Treats the Java application object as a ContextWrapper, so it inherits the package-manager and
 * package-name lookups.
 */
using System;
using UnityAndroidNative.Android.Content;

namespace UnityAndroidNative.Android.App
{
    public class Application : UnityAndroidNative.Android.Content.ContextWrapper
    {
        public Application(IntPtr obj) : base(obj) { }
    }
}
