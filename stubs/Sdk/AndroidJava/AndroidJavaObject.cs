// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity's Android Java bridge): no Java VM runs on the host, so every call is logged and answers Java's null or zero (default), as the bridge does off Android.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Log("<init>", args);
        }

        public AndroidJavaObject(IntPtr jobject)
        {
            m_ClassName = "jobject 0x" + jobject.ToString("x");
        }

        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log("static " + methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Log("static " + methodName, args);
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            Log("field " + fieldName, null);
            return default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            Log("field " + fieldName + " = " + (value == null ? "null" : value.ToString()), null);
        }

        public T GetStatic<T>(string fieldName)
        {
            Log("static field " + fieldName, null);
            return default(T);
        }

        /// <summary>The JNI reference; none exists without a Java VM.</summary>
        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            // No Java reference is held, so there is none to release.
        }

        private void Log(string what, object[] args)
        {
            string call = args == null ? what : what + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
            Debug.Log("AndroidJava (no Java VM on this host): " + m_ClassName + "." + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
