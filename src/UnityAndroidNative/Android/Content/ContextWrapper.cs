/*
 * Implements the Context lookups by calling the matching Java methods on the wrapped object.
 */
using System;
using UnityAndroidNative.Android.Content.Pm;
using UnityEngine;

namespace UnityAndroidNative.Android.Content
{
    public class ContextWrapper : Context
    {
        public ContextWrapper(IntPtr obj) : base(obj) { }
        
        public override PackageManager GetPackageManager() => Call<PackageManager>("getPackageManager");

        public override string GetPackageName() => Call<string>("getPackageName");
        
        /// <summary>
        /// The resolved wrapper is cast to Context, so a result of any other wrapper type throws
        /// InvalidCastException.
        /// </summary>
        public Context GetApplicationContext() => (Context)ObjectCallAutoResolve("getApplicationContext");
    }
}
