/*
 * Reads a JSON array into a List of ShopParameters.Product, choosing a product kind per element.
 * Objects with "resourceType" become a ResourceProduct wrapping a deserialized
 * BasicParams.Price.OneResource. Objects with "dropType" are handed to ShopConverter.ParseItem,
 * and all others are dropped. ParseItem is public and static, so other code can reuse the same
 * rule. Writing passes the value through unchanged.
 */
using Game.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class CodeProductsConverter : JsonConverter
            {

                public CodeProductsConverter()
                {
                }

                public override bool CanConvert(Type objectType)
                {
                    return true;
                }

                public override bool CanWrite
                {
                    get { return true; }
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    // A JSON null leaves array null, and the result is then an empty list rather
                    // than null.
                    List<ShopParameters.Product> products = new List<ShopParameters.Product>();
                    JArray array = serializer.Deserialize<JArray>(reader);
                    if (array != null)
                    {
                        for (int i = 0; i < array.Count; i++)
                        {
                            // Each element is cast to JObject, so an array element that is not an
                            // object makes the cast throw InvalidCastException.
                            ShopParameters.Product product = ParseItem((JObject)array[i]);
                            if (product != null)
                            {
                                products.Add(product);
                            }
                        }
                    }
                    return products;
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    serializer.Serialize(writer, value);
                }

                public static ShopParameters.Product ParseItem(JObject node)
                {
                    // "resourceType" is checked before "dropType", so an object carrying both keys
                    // becomes a resource product.
                    if (node.Has("resourceType"))
                    {
                        return new ShopParameters.ResourceProduct(((JToken)node).ToObject<BasicParams.Price.OneResource>());
                    }
                    if (node.Has("dropType"))
                    {
                        return ShopConverter.ParseItem(node);
                    }
                    // An object with neither key gives null, which ReadJson leaves out of the
                    // list.
                    return null;
                }
            }

        }
    }
}
