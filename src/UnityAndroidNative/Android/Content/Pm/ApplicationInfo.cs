/*
 * Wrapper for Android application metadata that inherits the PackageItemInfo fields.
 */
using System;
using UnityEngine;

namespace UnityAndroidNative.Android.Content.Pm
{
    public class ApplicationInfo : PackageItemInfo {
        /// <summary>
        /// Only this assembly can wrap a raw Java reference.
        /// </summary>
        internal ApplicationInfo(IntPtr obj) : base(obj) {}
        
        public ApplicationInfo(ApplicationInfo orig) : base(orig) { }
    }
}
