/*
 * android.content.Intent: an action with its type, target package and extras. The setters return
 * the same Intent so that calls chain.
 */
using System;
using UnityAndroidNative.Android.Os;
using UnityAndroidNative.Private;
using UnityEngine;

namespace UnityAndroidNative.Android.Content
{
    public class Intent : Java.Lang.Object, Parcelable
    {
        public Intent(IntPtr obj) : base(obj) { }

        public Intent(string action) : base(new object[] { action }) { }

        public Intent SetType(string type)
        {
            Call<AndroidJavaObject>("setType", type);
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Call<AndroidJavaObject>("setPackage", packageName);
            return this;
        }

        public string GetPackage() => Call<string>("getPackage");

        public Intent PutExtra(string name, string value)
        {
            Call<AndroidJavaObject>("putExtra", name, value);
            return this;
        }

        public Intent PutExtra(string name, Parcelable[] value)
        {
            Call<AndroidJavaObject>("putExtra", name, value);
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            using (var intentClass = new AndroidJavaClass("android.content.Intent"))
            {
                return Wrap<Intent>(intentClass.CallStatic<AndroidJavaObject>("createChooser", target.GetJavaObject(), title));
            }
        }
    }
}
