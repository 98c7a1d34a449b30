/*
 * Reuses StringToListConverter<T> to parse a separated string, then copies the resulting List<T>
 * into a T[]. The separator constructor forwards to the base, and the parameterless one calls the
 * base's parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BasicParams;
using Newtonsoft.Json;

namespace Game.Utils.Json.Converters
{
    public class StringToArrayConverter<T> : StringToListConverter<T>
    {
        public StringToArrayConverter(char entitySeparator) : base(entitySeparator)
        {
        }

        public StringToArrayConverter()
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The base result is cast to List<T> before ToArray, so this relies on the base always
            // returning a List<T>.
            return ((List<T>) base.ReadJson(reader, objectType, existingValue, serializer)).ToArray();
        }
    }
}
