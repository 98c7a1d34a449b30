/*
 * Wraps an int so that its field holds the value XOR-ed with a random mask chosen once per run.
 * JSON reads and writes the plain number through the nested converter.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Utils.Types
{

    [System.Serializable]
    [JsonConverterAttribute (typeof (ProtectedInt.ProtectedIntConverter))]
	public class ProtectedInt
	{
		[JsonIgnore]
        static readonly int m_Multiple = UnityEngine.Random.Range (0, 50);

		[JsonProperty("value")]
		int m_Value;

		public ProtectedInt (int val) {
			Value = val;
		}

		[JsonIgnore]
		public int Value {
			get {
				return m_Value ^ m_Multiple;
			}
			set {
				m_Value = value ^ m_Multiple;
			}
		}


        public class ProtectedIntConverter : JsonConverter {
            public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer) {
				ProtectedInt protectedInt = value as ProtectedInt;

				if (protectedInt == null) {
                    UnityEngine.Debug.LogError ("ProtectedIntConverter: null");
					return;
				}
				serializer.Serialize (writer, protectedInt.Value);
			}

			public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
				int protectedInt = serializer.Deserialize<int> (reader);
				return new ProtectedInt (protectedInt);
			}

			public override bool CanConvert (System.Type objectType) {
				return objectType == typeof (ProtectedInt);
			}
		}
    }
}
