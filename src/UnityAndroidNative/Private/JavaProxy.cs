using UnityEngine;
using UnityAndroidNative.Private;

namespace UnityAndroidNative.Private
{
    /// <summary>
    /// Base class for implementing Java interfaces from C#.
    /// </summary>
    public class JavaProxy : AndroidJavaProxy
    {
        /// <summary>
        /// Creates a proxy object that can be passed to Java code expecting
        /// an object that implements the specified interface.
        /// </summary>
        /// <param name="javaInterface">The interface to be implemented. Valid names include "java.lang.Runnable".</param>
        public JavaProxy(string javaInterface)
            : base(javaInterface)
        { }
    }
}
