using Newtonsoft.Json;
using System;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class StringToListSplitConverter : JsonConverter
            {

                public StringToListSplitConverter()
                {
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    string[] array = value as string[];
                    if (array == null || array.Length == 0)
                    {
                        writer.WriteValue("[]");
                    }
                    else
                    {
                        string result = string.Empty;
                        for (int i = 0; i < array.Length; i++)
                        {
                            result += array[i];
                            if (i < array.Length - 1) result += ",";
                        }
                        serializer.Serialize(writer, result);
                    }
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    return ((object)reader.Value).ToString().Replace(" ", string.Empty).Split(',');
                }

                public override bool CanConvert(Type objectType)
                {
                    return true;
                }
            }

        }
    }
}
