using UnityEngine;

namespace Game.Utils
{
    public static class Extensions
    {
        public static string LocalizeString(this string key)
        {
            return LocalizeHelper.LocalizeString(key);
        }

        public static int Round(this float value)
        {
            return HelpMethods.Round(value);
        }

        public static string GetStringWithCommas(this int value)
        {
            return HelpMethods.GetStringWithCommas(value);
        }

        public static Color FromHex(this string hex)
        {
            return TeldeTor.ColorExtension.FromHex(hex);
        }
    }
}
