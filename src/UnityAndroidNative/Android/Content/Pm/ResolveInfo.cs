/*
 * android.content.pm.ResolveInfo: one activity that matched an Intent.
 */
using System;

namespace UnityAndroidNative.Android.Content.Pm
{
    public class ResolveInfo : Java.Lang.Object
    {
        public ResolveInfo(IntPtr obj) : base(obj) { }

        public ActivityInfo ActivityInfo => Get<ActivityInfo>("activityInfo");
    }
}
