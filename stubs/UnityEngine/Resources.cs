// Stand-in for UnityEngine.Resources/TextAsset/ScriptableObject/AssetBundle (Unity engine): files under src/Resources, prefabs from the prefab table src/Resources/Prefabs.json, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
                {
                    return r.ReadToEnd();
                }
            }
        }

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public sealed class AssetBundle : Object
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static JObject s_Prefabs;

        internal static void ResetCache()
        {
            lock (s_Cache)
            {
                s_Cache.Clear();
                s_Prefabs = null;
            }
        }

        private static string Folder => Path.Combine(Application.dataPath, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (s_Cache)
            {
                string key = systemTypeInstance.FullName + ":" + path;
                Object cached;
                if (s_Cache.TryGetValue(key, out cached) && cached != null)
                {
                    return cached;
                }
                Object result = LoadUncached(path, systemTypeInstance);
                if (result != null)
                {
                    s_Cache[key] = result;
                }
                return result;
            }
        }

        private static Object LoadUncached(string path, Type type)
        {
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab)
            {
                JObject description = Prefabs()[path] as JObject;
                if (description != null)
                {
                    GameObject root = BuildPrefab(path, description);
                    return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : root;
                }
                if (type != typeof(Object))
                {
                    return null;
                }
            }
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path);
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    so.name = LastSegment(path);
                    SerializedFields.FillPlain(so);
                    if (file != null)
                    {
                        JsonConvert.PopulateObject(new TextAsset(File.ReadAllBytes(file)).text, so);
                    }
                    return so;
                }
                if (file == null)
                {
                    return null;
                }
                return new TextAsset(File.ReadAllBytes(file)) { name = LastSegment(path) };
            }
            if (type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = path;
            return placeholder;
        }

        private static string LastSegment(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = Path.GetFileName(full);
            List<string> matches = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(f);
                if (fileName.EndsWith(".meta", StringComparison.Ordinal))
                {
                    continue;
                }
                if (fileName == name || Path.GetFileNameWithoutExtension(fileName) == name)
                {
                    matches.Add(f);
                }
            }
            matches.Sort(StringComparer.Ordinal);
            return matches.Count > 0 ? matches[0] : null;
        }

        #region prefab table

        private static JObject Prefabs()
        {
            if (s_Prefabs == null)
            {
                string file = Path.Combine(Folder, "Prefabs.json");
                s_Prefabs = File.Exists(file) ? JObject.Parse(new TextAsset(File.ReadAllBytes(file)).text) : new JObject();
            }
            return s_Prefabs;
        }

        private static GameObject BuildPrefab(string path, JObject description)
        {
            GameObject root = new GameObject(LastSegment(path), true);
            List<KeyValuePair<Component, JObject>> added = new List<KeyValuePair<Component, JObject>>();
            foreach (KeyValuePair<string, JToken> entry in description)
            {
                string typeName = entry.Key.Split('#')[0].Trim();
                Type t = FindType(typeName);
                if (t == null)
                {
                    Debug.LogError("Prefab '" + path + "': unknown component type " + typeName);
                    continue;
                }
                Component c = root.GetComponent(t);
                if (c == null || added.Exists(x => ReferenceEquals(x.Key, c)))
                {
                    c = root.AddComponent(t);
                }
                if (c != null)
                {
                    added.Add(new KeyValuePair<Component, JObject>(c, entry.Value as JObject));
                }
            }
            foreach (KeyValuePair<Component, JObject> p in added)
            {
                SerializedFields.Fill(p.Key);
            }
            foreach (KeyValuePair<Component, JObject> p in added)
            {
                if (p.Value == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, JToken> field in p.Value)
                {
                    FieldInfo f = SerializedFields.FindField(p.Key.GetType(), field.Key);
                    PropertyInfo prop = f == null ? p.Key.GetType().GetProperty(field.Key, BindingFlags.Instance | BindingFlags.Public) : null;
                    if (f == null && (prop == null || !prop.CanWrite))
                    {
                        Debug.LogError("Prefab '" + path + "': " + p.Key.GetType().Name + " has no field " + field.Key);
                        continue;
                    }
                    try
                    {
                        if (f != null)
                        {
                            f.SetValue(p.Key, ToValue(field.Value, f.FieldType));
                        }
                        else
                        {
                            prop.SetValue(p.Key, ToValue(field.Value, prop.PropertyType));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Prefab '" + path + "': cannot set " + p.Key.GetType().Name + "." + field.Key + ": " + e.Message);
                    }
                }
            }
            return root;
        }

        private static object ToValue(JToken token, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) && token.Type == JTokenType.String)
            {
                return Load((string)token, type);
            }
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()) && token is JArray arr)
            {
                Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++)
                {
                    a.SetValue(ToValue(arr[i], type.GetElementType()), i);
                }
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]) && token is JArray items)
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JToken item in items)
                {
                    list.Add(ToValue(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            return token.ToObject(type);
        }

        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                Type found;
                if (s_Types.TryGetValue(name, out found))
                {
                    return found;
                }
                List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                assemblies.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
                foreach (Assembly asm in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name || t.FullName.Replace('+', '.') == name))
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found != null)
                {
                    s_Types[name] = found;
                }
                return found;
            }
        }

        private static int Rank(Assembly a)
        {
            string n = a.GetName().Name;
            return n == "Assembly-CSharp" ? 0 : n == "UnityEngine" ? 1 : 2;
        }

        #endregion
    }
}
