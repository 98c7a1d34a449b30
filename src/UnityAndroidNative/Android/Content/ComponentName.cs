/*
 * Wraps an Android ComponentName, which pairs a package name with a class name. It can be built
 * either from an existing Java reference or from two strings.
 */
using System;
using JetBrains.Annotations;
using UnityAndroidNative.Android.Os;
using UnityAndroidNative.Java.Lang;
using UnityAndroidNative.Private;
using UnityEngine;

namespace UnityAndroidNative.Android.Content
{
    public class ComponentName : Java.Lang.Object, Parcelable
    {
        public ComponentName(IntPtr obj) : base(obj) { }
        
        public ComponentName([NotNull] string pkg, [NotNull] string cls) : base(pkg, cls) {
            // These checks run after the base constructor has already been given both arguments. A
            // null argument raises NullReferenceException.
            if (pkg == null) {
                throw new NullReferenceException("Package name is null");
            }
            if (cls == null) {
                throw new NullReferenceException("Class name is null");
            }
        }
        
        /// <summary>
        /// Gives back the same instance typed as JavaObject.
        /// </summary>
        public JavaObject GetInternalObject()
            => this;
    }
}
