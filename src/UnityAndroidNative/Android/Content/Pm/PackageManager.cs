/*
 * android.content.pm.PackageManager: which activities can handle an Intent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityAndroidNative.Android.Content.Pm
{
    public class PackageManager : Java.Lang.Object
    {
        public PackageManager(IntPtr obj) : base(obj) { }

        public List<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
        {
            AndroidJavaObject list = Call<AndroidJavaObject>("queryIntentActivities", intent, flags);
            int size = list.Call<int>("size");
            var result = new List<ResolveInfo>(size);
            for (int i = 0; i < size; i++)
            {
                result.Add(Wrap<ResolveInfo>(list.Call<AndroidJavaObject>("get", i)));
            }
            return result;
        }
    }
}
