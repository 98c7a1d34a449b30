// Stand-in for Unity's Object.Instantiate (Unity engine): clones a whole object tree with its components, copying what Unity serializes and pointing references inside the tree at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 16;

        private sealed class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Material m = original as Material;
                return m != null ? new Material(m) { name = m.name + "(Clone)" } : original.CloneShallow();
            }
            Dictionary<object, object> map = new Dictionary<object, object>(new IdentityComparer());
            GameObject clone = CloneStructure(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                }
            }

            Transform src = source.transform;
            Transform dst = clone.transform;
            if (position.HasValue)
            {
                dst.SetParent(parent, false);
                dst.position = position.Value;
                dst.rotation = rotation.Value;
            }
            else if (parent != null && !worldStays)
            {
                dst.SetParent(parent, false);
            }
            else
            {
                dst.localPosition = src.position;
                dst.localRotation = src.rotation;
                dst.SetParent(parent, true);
            }

            clone.m_ActiveSelf = source.m_ActiveSelf;
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return (Object)map[original];
        }

        private static GameObject CloneStructure(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_ActiveSelf = false;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            if (source.transform is RectTransform)
            {
                go.AddComponent(typeof(RectTransform));
            }
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_IsDestroyed)
                {
                    continue;
                }
                Component copy = Engine.CreateComponentInstance(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Engine.ComponentAdded(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneStructure(child.m_GameObject, map);
                childCopy.transform.SetParent(go.transform, false);
                childCopy.m_ActiveSelf = child.m_GameObject.m_ActiveSelf;
            }
            return go;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                if (t == typeof(Behaviour))
                {
                    ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
                    continue;
                }
                if (t == typeof(Transform))
                {
                    Transform s = (Transform)src, d = (Transform)dst;
                    d.m_LocalPosition = s.m_LocalPosition;
                    d.m_LocalRotation = s.m_LocalRotation;
                    d.m_LocalScale = s.m_LocalScale;
                    continue;
                }
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral)
                    {
                        continue;
                    }
                    if (engineType)
                    {
                        f.SetValue(dst, CloneValue(f.GetValue(src), map, true, 0));
                    }
                    else if (IsSerialized(f))
                    {
                        f.SetValue(dst, CloneValue(f.GetValue(src), map, false, 0));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0);
        }

        private static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (depth == 0 && t.IsArray && t.GetArrayRank() == 1)
            {
                return IsSerializableType(t.GetElementType(), 1);
            }
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0], 1);
            }
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static object CloneValue(object value, Dictionary<object, object> map, bool engineField, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (t.IsValueType || value is string || depth > MaxDepth)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (array.Rank == 1)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CloneValue(array.GetValue(i), map, engineField, depth + 1), i);
                    }
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map, engineField, depth + 1));
                }
                return list;
            }
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CloneValue(e.Value, map, engineField, depth + 1);
                }
                return copy;
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
                for (Type level = t; level != null && level != typeof(object); level = level.BaseType)
                {
                    foreach (FieldInfo f in level.GetFields(Declared))
                    {
                        if (!f.IsLiteral && IsSerialized(f))
                        {
                            f.SetValue(copy, CloneValue(f.GetValue(value), map, engineField, depth + 1));
                        }
                    }
                }
                return copy;
            }
            if (engineField && ctor != null)
            {
                return ctor.Invoke(null);
            }
            return value;
        }
    }
}
