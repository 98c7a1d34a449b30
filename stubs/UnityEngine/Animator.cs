// Stand-in for UnityEngine.Animator (Unity engine): keeps parameters, triggers and the controller set on it; no clips are played.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class Animator : Behaviour
    {
        private static readonly uint[] s_Crc = BuildCrc();
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [SerializeField] private string[] m_ParameterNames = new string[0];
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private readonly Dictionary<int, AnimatorControllerParameterType> m_Types = new Dictionary<int, AnimatorControllerParameterType>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public int lastPlayedState { get; private set; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                HashSet<int> seen = new HashSet<int>();
                foreach (string n in m_ParameterNames)
                {
                    if (seen.Add(StringToHash(n)))
                    {
                        list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Trigger });
                    }
                }
                foreach (KeyValuePair<int, AnimatorControllerParameterType> p in m_Types)
                {
                    string n;
                    lock (s_Names)
                    {
                        s_Names.TryGetValue(p.Key, out n);
                    }
                    if (n != null && seen.Add(p.Key))
                    {
                        list.Add(new AnimatorControllerParameter { name = n, type = p.Value });
                    }
                }
                return list.ToArray();
            }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_Names)
            {
                s_Names[hash] = name;
            }
            return hash;
        }

        private static uint[] BuildCrc()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        private void Set(int id, object value, AnimatorControllerParameterType type)
        {
            m_Values[id] = value;
            m_Types[id] = type;
        }

        private T Get<T>(int id)
        {
            object v;
            return m_Values.TryGetValue(id, out v) && v is T t ? t : default(T);
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { Set(id, true, AnimatorControllerParameterType.Trigger); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Set(id, false, AnimatorControllerParameterType.Trigger); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value, AnimatorControllerParameterType.Bool); }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value, AnimatorControllerParameterType.Int); }
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Set(id, value, AnimatorControllerParameterType.Float); }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { lastPlayedState = stateNameHash; }
    }
}
