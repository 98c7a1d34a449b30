/*
 * java.lang.Object: the base of every Java wrapper.
 */
using System;
using UnityAndroidNative.Private;

namespace UnityAndroidNative.Java.Lang
{
    public class Object : JavaObject
    {
        public Object(IntPtr obj) : base(obj) { }

        public Object() : base(new object[0]) { }

        public Object(params object[] args) : base(args) { }

        public Object(Object orig) : base(orig) { }
    }
}
