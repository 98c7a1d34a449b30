/*
 * Holds the Java object behind a wrapper and makes its calls. The Java class of a wrapper follows
 * from the wrapper's own namespace and name (UnityAndroidNative.Android.Content.Intent is
 * android.content.Intent, a nested Builder is Outer$Builder). Wrapper arguments are passed on as
 * their Java objects, and results of a wrapper type come back wrapped.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace UnityAndroidNative.Private
{
    public class JavaObject
    {
        private IntPtr m_RawObject;
        private AndroidJavaObject m_JavaObject;

        /// <summary>
        /// Wraps an existing Java reference; its AndroidJavaObject is made on first use.
        /// </summary>
        public JavaObject(IntPtr obj)
        {
            m_RawObject = obj;
        }

        /// <summary>
        /// Creates a new Java object of the wrapper's class with these constructor arguments.
        /// </summary>
        public JavaObject(params object[] args)
        {
            m_JavaObject = new AndroidJavaObject(GetJavaClassName(GetType()), ConvertArgs(args));
            m_RawObject = m_JavaObject.GetRawObject();
        }

        /// <summary>
        /// Shares the Java object of orig.
        /// </summary>
        public JavaObject(JavaObject orig)
        {
            m_RawObject = orig.m_RawObject;
            m_JavaObject = orig.GetJavaObject();
        }

        internal AndroidJavaObject GetJavaObject()
        {
            if (m_JavaObject == null && m_RawObject != IntPtr.Zero)
            {
                m_JavaObject = new AndroidJavaObject(m_RawObject);
            }
            return m_JavaObject;
        }

        #region calls

        protected void CallVoid(string method, params object[] args)
        {
            GetJavaObject().Call(method, ConvertArgs(args));
        }

        protected T Call<T>(string method, params object[] args)
        {
            if (IsWrapper(typeof(T)))
            {
                return (T)(object)Wrap(typeof(T), GetJavaObject().Call<AndroidJavaObject>(method, ConvertArgs(args)));
            }
            return GetJavaObject().Call<T>(method, ConvertArgs(args));
        }

        protected T Get<T>(string field)
        {
            if (IsWrapper(typeof(T)))
            {
                return (T)(object)Wrap(typeof(T), GetJavaObject().Get<AndroidJavaObject>(field));
            }
            return GetJavaObject().Get<T>(field);
        }

        protected void Set<T>(string field, T value)
        {
            GetJavaObject().Set(field, value);
        }

        /// <summary>
        /// Calls a method that returns an object and wraps the result in the wrapper of its Java
        /// class, or of the nearest superclass that has one.
        /// </summary>
        protected JavaObject ObjectCallAutoResolve(string method)
        {
            AndroidJavaObject result = GetJavaObject().Call<AndroidJavaObject>(method);
            if (result == null)
            {
                return null;
            }

            Type type = null;
            AndroidJavaObject cls = result.Call<AndroidJavaObject>("getClass");
            while (type == null && cls != null)
            {
                string name = cls.Call<string>("getName");
                type = name == null ? null : GetWrapperType(name);
                cls = type == null ? cls.Call<AndroidJavaObject>("getSuperclass") : null;
            }
            return Wrap(type ?? typeof(Java.Lang.Object), result);
        }

        #endregion

        #region wrapping

        internal static T Wrap<T>(AndroidJavaObject obj) where T : JavaObject
        {
            return (T)Wrap(typeof(T), obj);
        }

        private static JavaObject Wrap(Type type, AndroidJavaObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            var wrapper = (JavaObject)Activator.CreateInstance(type,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { obj.GetRawObject() }, null);
            wrapper.m_JavaObject = obj;
            return wrapper;
        }

        private static bool IsWrapper(Type type)
        {
            return typeof(JavaObject).IsAssignableFrom(type);
        }

        /// <summary>
        /// Wrappers become their Java objects, arrays of wrappers arrays of Java objects; anything
        /// else (numbers, strings, proxies) is passed as it is.
        /// </summary>
        private static object[] ConvertArgs(object[] args)
        {
            var result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object arg = args[i];
                var wrapper = arg as JavaObject;
                var array = arg as object[];
                if (wrapper != null)
                {
                    result[i] = wrapper.GetJavaObject();
                }
                else if (array != null && !(arg is string[]))
                {
                    var objects = new AndroidJavaObject[array.Length];
                    for (int j = 0; j < array.Length; j++)
                    {
                        objects[j] = ((JavaObject)array[j]).GetJavaObject();
                    }
                    result[i] = objects;
                }
                else
                {
                    result[i] = arg;
                }
            }
            return result;
        }

        private static string GetJavaClassName(Type type)
        {
            string name = type.Name;
            while (type.DeclaringType != null)
            {
                type = type.DeclaringType;
                name = type.Name + "$" + name;
            }
            string package = type.Namespace.Substring(Utils.GetProjectPrefix().Length + 1).ToLowerInvariant();
            return package + "." + name;
        }

        /// <summary>
        /// android.app.Application gives UnityAndroidNative.Android.App.Application; null when no
        /// such wrapper is written.
        /// </summary>
        private static Type GetWrapperType(string javaClassName)
        {
            string[] parts = javaClassName.Replace('$', '+').Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
            }
            Type type = typeof(JavaObject).Assembly.GetType(Utils.GetProjectPrefix() + "." + string.Join(".", parts));
            return type != null && IsWrapper(type) && !type.IsAbstract ? type : null;
        }

        #endregion
    }
}
