// Stand-in for UnityEngine.AndroidJavaProxy (Unity's Android Java bridge): a C# object that implements a Java interface; Java's calls arrive through Invoke, which calls the proxy's public method of that name.
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        private readonly string m_JavaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            m_JavaInterface = javaInterface;
        }

        /// <summary>Calls the public method named like the Java method with as many parameters as args.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Debug.LogError("AndroidJavaProxy " + m_JavaInterface + ": no method " + methodName + " for " + args.Length + " arguments");
                return null;
            }
            return method.Invoke(this, args) as AndroidJavaObject;
        }
    }
}
