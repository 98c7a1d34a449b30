// Stand-in for SimpleJSONExt (SimpleJSON JSON library): JSONNode, JSONClass, JSONArray and JSONData with the members the hex grid calls; parsing is handed on to Newtonsoft.Json. As in SimpleJSON, reading a missing member or index gives a node whose AsInt is 0, and setting AsInt on it adds it (to an array: appends).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSONExt
{
    public abstract class JSONNode
    {
        /// <summary>The value as an int: numbers bare or quoted; 0 when it is none.</summary>
        public virtual int AsInt
        {
            get { return 0; }
            set { throw new InvalidOperationException(GetType().Name + " does not hold a number"); }
        }

        public JSONArray AsArray => this as JSONArray;

        public static JSONNode Parse(string aJSON)
        {
            return FromToken(JToken.Parse(aJSON));
        }

        public override string ToString()
        {
            return ToToken().ToString(Formatting.None);
        }

        internal abstract JToken ToToken();

        private static JSONNode FromToken(JToken token)
        {
            var obj = token as JObject;
            if (obj != null)
            {
                var node = new JSONClass();
                foreach (JProperty property in obj.Properties())
                {
                    node[property.Name] = FromToken(property.Value);
                }
                return node;
            }
            var array = token as JArray;
            if (array != null)
            {
                var node = new JSONArray();
                foreach (JToken item in array)
                {
                    node.Add(FromToken(item));
                }
                return node;
            }
            return new JSONData((JValue)token);
        }
    }

    public class JSONData : JSONNode
    {
        private JValue m_Value;

        internal JSONData(JValue value)
        {
            m_Value = new JValue(value);
        }

        internal JSONData(int value)
        {
            m_Value = new JValue(value);
        }

        public override int AsInt
        {
            get
            {
                switch (m_Value.Type)
                {
                    case JTokenType.Integer:
                    case JTokenType.Float:
                        return Convert.ToInt32(m_Value.Value, CultureInfo.InvariantCulture);
                    case JTokenType.String:
                        int number;
                        return int.TryParse((string)m_Value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
                    default:
                        return 0;
                }
            }
            set { m_Value = new JValue(value); }
        }

        internal override JToken ToToken()
        {
            return new JValue(m_Value);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        /// <summary>Out of range: a node that appends itself once given a value.</summary>
        public JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null); }
            set
            {
                if (aIndex >= 0 && aIndex < m_List.Count)
                {
                    m_List[aIndex] = value;
                }
                else
                {
                    m_List.Add(value);
                }
            }
        }

        public int Count => m_List.Count;

        internal void Add(JSONNode node)
        {
            m_List.Add(node);
        }

        internal override JToken ToToken()
        {
            var array = new JArray();
            foreach (JSONNode node in m_List)
            {
                array.Add(node.ToToken());
            }
            return array;
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        /// <summary>Missing: a node that adds itself under that key once given a value.</summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                return m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
            }
            set { m_Dict[aKey] = value; }
        }

        public bool ContainsKey(string aKey)
        {
            return m_Dict.ContainsKey(aKey);
        }

        public JSONNode Remove(string aKey)
        {
            JSONNode node;
            return m_Dict.Remove(aKey, out node) ? node : null;
        }

        public void Clear()
        {
            m_Dict.Clear();
        }

        internal override JToken ToToken()
        {
            var obj = new JObject();
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                obj[pair.Key] = pair.Value.ToToken();
            }
            return obj;
        }
    }

    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;

        internal JSONLazyCreator(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        public override int AsInt
        {
            get { return 0; }
            set
            {
                var data = new JSONData(value);
                var array = m_Parent as JSONArray;
                if (array != null)
                {
                    array.Add(data);
                }
                else
                {
                    ((JSONClass)m_Parent)[m_Key] = data;
                }
            }
        }

        internal override JToken ToToken()
        {
            return JValue.CreateNull();
        }
    }
}
