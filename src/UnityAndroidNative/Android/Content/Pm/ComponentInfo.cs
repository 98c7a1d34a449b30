/*
 * Adds the processName field of Android component metadata on top of the PackageItemInfo fields.
 */
using System;
using UnityEngine;

namespace UnityAndroidNative.Android.Content.Pm
{
    public class ComponentInfo : PackageItemInfo
    {
        /// <summary>
        /// Every get or set goes straight to the Java field, so nothing is cached on the C# side.
        /// </summary>
        public string ProcessName {
            get => Get<string>("processName");
            set => Set("processName", value);
        }
        
        

        public ComponentInfo() { }

        public ComponentInfo(IntPtr obj) : base(obj) { }

        public ComponentInfo(ComponentInfo orig) : base(orig) { }
    }
}
