/*
 * Reads a JSON value as text and returns the integer hash Unity's Animator.StringToHash computes
 * for it, so animator names in data arrive already hashed. Writing passes the value to the
 * serializer unchanged.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Game.Utils
{

    namespace Json
    {

        namespace Converters
        {

            public class AnimationHashConverter : JsonConverter
            {

                public AnimationHashConverter()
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
                    // Non-string tokens are hashed through their ToString form; a JSON null leaves
                    // reader.Value null, so ToString throws here.
                    return Animator.StringToHash(reader.Value.ToString());
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    serializer.Serialize(writer, value);
                }
            }

        }
    }
}
