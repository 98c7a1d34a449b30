using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game.Utils.Json
{
    public static class JsonFileSaver
    {
        public static string EncStr(string text)
        {
            return text;
        }

        public static string DecStr(string text)
        {
            return text;
        }

        public static void SaveToFileEnc(string path, object data)
        {
            File.WriteAllText(path, EncStr(ToText(data)));
        }

        public static void SaveToFile(string path, object data)
        {
            File.WriteAllText(path, ToText(data));
        }

        public static JToken LoadFromFileDec(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return JToken.Parse(DecStr(File.ReadAllText(path)));
        }

        public static void RemoveFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static string ToText(object data)
        {
            return data as string ?? JsonConvert.SerializeObject(data);
        }
    }
}
