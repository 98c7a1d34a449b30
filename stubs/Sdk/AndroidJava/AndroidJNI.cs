// Stand-in for UnityEngine.AndroidJNI, AndroidJNIHelper and jvalue (Unity's raw JNI bridge): no Java VM runs on the host, so class and method lookups find nothing (IntPtr.Zero) and calls answer null, as JNI answers a failed call.
using System;

namespace UnityEngine
{
#pragma warning disable CS8981 // Unity's name for JNI's jvalue
    public struct jvalue
    {
        public IntPtr l;
    }
#pragma warning restore CS8981

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name)
        {
            Debug.Log("AndroidJNI.FindClass (no Java VM on this host): " + name);
            return IntPtr.Zero;
        }

        public static void DeleteLocalRef(IntPtr obj)
        {
        }

        public static IntPtr NewStringUTF(string bytes)
        {
            return IntPtr.Zero;
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return null;
        }

        public static IntPtr[] FromObjectArray(IntPtr array)
        {
            return null;
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }
    }
}
