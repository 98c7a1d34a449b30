/*
 * Abstract context wrapper that declares the package-manager and package-name lookups for
 * subclasses to implement.
 */
using System;
using UnityAndroidNative.Android.Content.Pm;
using UnityAndroidNative.Java.Lang;
using UnityEngine;

namespace UnityAndroidNative.Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public abstract PackageManager GetPackageManager();
        public abstract string GetPackageName();

        public Context(IntPtr obj) : base(obj) {}
    }
}
