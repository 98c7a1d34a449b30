// Stand-in for the lists host (lists.example): the versions file and each list of that version, read from the shipped lists.
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandIn
{
    /// <summary>
    /// public/upload/dictionary/release/main/versions.json is the file VersionsList;
    /// public/upload/dictionary/release/DIR/DIR_vN.json is the list DIR when N is its version in
    /// VersionsList; public/upload/locals/release/Localization_LNG_vN.json likewise. Anything else is
    /// answered 200 with an empty body.
    /// </summary>
    public class ListsService
    {
        private const string Dictionary = "public/upload/dictionary/release/";
        private const string Locals = "public/upload/locals/release/";

        // download folder -> (shipped file, key in versions "Lists")
        private static readonly Dictionary<string, (string File, string Key)> m_Lists = new Dictionary<string, (string, string)>
        {
            { "monsters", ("MonstersList", "Monsters") },
            { "grades", ("GradesList", "Grades") },
            { "attacklogics", ("AttackLogicsList", "AttackLogics") },
            { "basic", ("BasicList", "Basic") },
            { "dungeons", ("DungeonsList", "Dungeons") },
            { "quests", ("QuestsList", "Quests") },
            { "shop", ("Shop", "Shop") },
            { "events", ("Events", "Events") },
        };

        private static readonly Regex m_ListPath = new Regex(@"^([a-z]+)/([a-z]+)_v(\d+)\.json$");
        private static readonly Regex m_LocalPath = new Regex(@"^Localization_([A-Z]+)_v(\d+)\.json$");

        public ListsService(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }

        public string Get(string path)
        {
            if (path == Dictionary + "main/versions.json")
            {
                return Read("VersionsList") ?? string.Empty;
            }

            if (path.StartsWith(Dictionary))
            {
                Match m = m_ListPath.Match(path.Substring(Dictionary.Length));
                if (m.Success && m.Groups[1].Value == m.Groups[2].Value && m_Lists.TryGetValue(m.Groups[1].Value, out var list)
                    && Version("Lists", list.Key) == long.Parse(m.Groups[3].Value))
                {
                    return Read(list.File) ?? string.Empty;
                }
            }
            else if (path.StartsWith(Locals))
            {
                Match m = m_LocalPath.Match(path.Substring(Locals.Length));
                if (m.Success && Version("Locals", m.Groups[1].Value) == long.Parse(m.Groups[2].Value))
                {
                    return Read("Localization_" + m.Groups[1].Value) ?? string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The shipped file NAME (as it is, or NAME.txt / NAME.json); null when there is none.
        /// </summary>
        public string Read(string name)
        {
            foreach (string file in new[] { name, name + ".txt", name + ".json" })
            {
                string path = Path.Combine(Folder, file);
                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }
            }
            return null;
        }

        private long Version(string group, string key)
        {
            string versions = Read("VersionsList");
            if (versions == null)
            {
                return -1;
            }
            var value = JsonNode.Parse(versions)?[group]?[key] as JsonValue;
            return value != null && value.TryGetValue(out long v) ? v : -1;
        }
    }
}
