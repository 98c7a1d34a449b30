// Stand-in for Unity's deserialization of a component (Unity engine): gives serialized fields the values Unity would load when no scene or prefab data is behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class SerializedFields
    {
        private const int MaxDepth = 4;

        public static void Fill(Component c)
        {
            Fill(c, 0);
        }

        internal static void FillPlain(object o)
        {
            FillPlain(o, 0);
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static IEnumerable<FieldInfo> Serialized(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            Assembly engine = typeof(Object).Assembly;
            for (Type t = type; t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t) && !t.IsGenericTypeDefinition;
        }

        private static bool FillValue(object owner, FieldInfo f, int depth)
        {
            Type ft = f.FieldType;
            if (ft == typeof(string))
            {
                f.SetValue(owner, "");
            }
            else if (ft.IsArray)
            {
                if (ft.GetArrayRank() == 1 && !ft.GetElementType().IsArray)
                {
                    f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
                }
            }
            else if (IsList(ft))
            {
                f.SetValue(owner, Activator.CreateInstance(ft));
            }
            else if (IsPlainSerializable(ft) && depth < MaxDepth)
            {
                ConstructorInfo ctor = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                object value;
                try
                {
                    value = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(ft);
                }
                catch (TargetInvocationException)
                {
                    value = RuntimeHelpers.GetUninitializedObject(ft);
                }
                FillPlain(value, depth + 1);
                f.SetValue(owner, value);
            }
            else
            {
                return false;
            }
            return true;
        }

        private static void FillPlain(object o, int depth)
        {
            foreach (FieldInfo f in Serialized(o.GetType()))
            {
                if (f.GetValue(o) == null)
                {
                    FillValue(o, f, depth);
                }
            }
        }

        private static void Fill(Component c, int depth)
        {
            foreach (FieldInfo f in Serialized(c.GetType()))
            {
                object current = f.GetValue(c);
                if (current != null || FillValue(c, f, depth))
                {
                    continue;
                }
                Type ft = f.FieldType;
                bool isObject = ft == typeof(GameObject);
                if (!isObject && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)))
                {
                    continue;
                }
                if (!isObject && !typeof(Transform).IsAssignableFrom(ft))
                {
                    Component existing = FindOnSelfOrAncestors(c.gameObject, ft);
                    if (existing != null)
                    {
                        f.SetValue(c, existing);
                        continue;
                    }
                }
                if (depth >= MaxDepth)
                {
                    continue;
                }
                GameObject child = new GameObject(f.Name);
                child.SetActive(false);
                child.transform.SetParent(c.transform, false);
                if (c.transform is RectTransform)
                {
                    child.AddComponent(typeof(RectTransform));
                }
                object value = isObject ? (object)child : child.AddComponent(ft);
                foreach (Component added in child.GetComponents<Component>())
                {
                    Fill(added, depth + 1);
                }
                f.SetValue(c, value);
                child.SetActive(true);
            }
        }

        private static Component FindOnSelfOrAncestors(GameObject go, Type type)
        {
            for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                Component found = t.m_GameObject.GetComponent(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
