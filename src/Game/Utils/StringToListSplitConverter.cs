/*
 * Converts between a string[] and either a JSON array or a single comma-joined JSON string.
 * Reading accepts null, a real JSON array, the literal string "[]" or a comma list. Writing always
 * produces a string, with "[]" for a null or empty array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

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
                        // "[]" is written as a JSON string, not as an empty array; ReadJson maps
                        // that same text back to an empty array.
                        writer.WriteValue("[]");
                    }
                    else
                    {
                        // For example, {"a","b","c"} is written as "a,b,c"; an item that contains
                        // a comma would be split apart when read back.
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
                    if (reader.TokenType == JsonToken.Null)
                    {
                        return null;
                    }
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        // JArray.Load consumes the whole array, and Values<string> converts each
                        // element to a string.
                        return JArray.Load(reader).Values<string>().ToArray();
                    }
                    string text = reader.Value.ToString();
                    if (text == "[]")
                    {
                        return new string[0];
                    }
                    // Every space is removed, not only those around commas, so "fire, ice" reads
                    // as {"fire","ice"} and "a b" becomes "ab". An empty string reads as a
                    // one-element array holding "".
                    return text.Replace(" ", string.Empty).Split(',');
                }

                public override bool CanConvert(Type objectType)
                {
                    return true;
                }
            }

        }
    }
}
