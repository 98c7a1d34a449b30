/*
 * Wrapper for Android activity metadata that adds nothing to ComponentInfo.
 */
using System;
using UnityEngine;

namespace UnityAndroidNative.Android.Content.Pm
{
    public class ActivityInfo : ComponentInfo {
        

        public ActivityInfo(IntPtr obj) : base(obj) { }
    }
}
