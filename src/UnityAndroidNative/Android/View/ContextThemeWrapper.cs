/*
 * android.view.ContextThemeWrapper: a ContextWrapper, the base of Activity.
 */
using System;
using UnityAndroidNative.Android.Content;

namespace UnityAndroidNative.Android.View
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(IntPtr obj) : base(obj) { }
    }
}
