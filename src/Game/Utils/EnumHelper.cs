using System;

namespace Game.Utils
{
    public static class EnumHelper
    {
        public static T ParseEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
