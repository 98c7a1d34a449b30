/*
 * Loads the game's data lists (versions, monsters, grades, localization and others) from three
 * sources: files saved on the device, text assets under Resources, and JSON downloaded over HTTP.
 * LoadAll first runs CheckLocal, which fills one ListMeta slot per ListType from saved files, or
 * from Resources when those are newer or incomplete, and then writes the Resources copies to the
 * device. It then downloads the Versions list. ListWasLoaded compares the app version and each
 * list's version number with the held ones, re-downloads only newer or missing lists, and saves
 * them. Slot progress levels decide when EventManager is told that all lists are loaded.
 */
namespace Game.Network
{

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using Game.Events;
    using Game.Models;
    using Game.Utils;
    using Game.Utils.Json;
    using Game.Utils.Json.Converters;
    using Main;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// All loading beyond CheckLocal runs in IEnumerator coroutines that a MonoBehaviour must
    /// drive; LoadAll is the entry point and OnLanguageChanged starts its own coroutine on the
    /// script the event passes in.
    /// </summary>
    public class Loader
    {
        


        #region constants

        /// <summary>
        /// Resources-relative folder used by Resources.Load during play; outside play mode the
        /// absolute RESOURCES_FOLDER is used instead.
        /// </summary>
        private const string RESOURCES_DIR = "Lists";
        /// <summary>
        /// Common base for every download URL; DICTIONARY_PREFIX and LOCAL_PREFIX each append their
        /// own subpath to it.
        /// </summary>
        private const string DOMEN = "https://lists.example/public/upload/";
        private const string DICTIONARY_PATH = "dictionary/release/";
        /// <summary>
        /// Appended by GetFilePath to every saved file name, so the saved names and the
        /// CopyAllDicsFromResources targets stay in step.
        /// </summary>
        private const string LISTS_SUFFIX = "";
        private const string LOCAL_PATH = "locals/release/";


        #endregion

        #region DYNAMIC FIELDS

        /// <summary>
        /// Cached short language code, filled lazily by GetLocal and overwritten by
        /// OnLanguageChanged; it becomes part of the Local file name, the Resources asset name and
        /// the download URL, so changing it switches which localization file is read, saved and
        /// fetched.
        /// </summary>
        private string m_Localization;

        /// <summary>
        /// Set once in the constructor; OnLoaded and OnAllLoaded check it for null before raising
        /// events.
        /// </summary>
        private readonly EventManager m_EventManager;

        #endregion

        /// <summary>
        /// Values double as integer keys into m_DownloadURLs, m_FileNames and m_AllDics, and loops
        /// run either from 0 or from Monsters up to Count, so Versions must stay first with value 0
        /// and Count last. A new type needs an entry in all three dictionaries and a case in each
        /// ParseList; otherwise a lookup throws KeyNotFoundException or ParseList logs and returns
        /// null.
        /// </summary>
        public enum ListType
        {
            Versions,
            Monsters,
            Grades,
            AttackLogics,
            Basic,
            Local,
            Dungeons,
            Quests,
            Shop,
            Events,
            /// <summary>
            /// Count is only a loop bound; it has no dictionary entry, and ParseList would reject
            /// it with ArgumentOutOfRangeException.
            /// </summary>
            Count
        }


        #region paths

        /// <summary>
        /// GetDownloadURL puts localization files under LOCAL_PREFIX and every other list under
        /// DICTIONARY_PREFIX.
        /// </summary>
        private const string DICTIONARY_PREFIX = DOMEN + DICTIONARY_PATH;
        private static string LOCAL_PREFIX = DOMEN + LOCAL_PATH;

        /// <summary>
        /// Absolute path into the project's Resources folder, built from Application.dataPath when
        /// the Loader is constructed; it is used outside play mode and by
        /// GetFilePathForLocalFromResources.
        /// </summary>
        private readonly string RESOURCES_FOLDER = Application.dataPath + "/Resources/" + RESOURCES_DIR + "/";

        #endregion

        #region media
        
        /// <summary>
        /// Relative download path for each type without the version and extension tail that
        /// GetDownloadURL adds; the Local entry is only a prefix that the language code completes.
        /// </summary>
        readonly Dictionary<int, string> m_DownloadURLs = new Dictionary<int, string>
        {
            {(int) ListType.Versions, "main/versions"},
            {(int) ListType.Monsters, "monsters/monsters"},
            {(int) ListType.Grades, "grades/grades"},
            {(int) ListType.Local, "Localization_"},
            {(int) ListType.AttackLogics, "attacklogics/attacklogics"},
            {(int) ListType.Basic, "basic/basic"},
            {(int) ListType.Dungeons, "dungeons/dungeons"},
            {(int) ListType.Quests, "quests/quests"},
            {(int) ListType.Shop, "shop/shop"},
            {(int) ListType.Events, "events/events"},
        };

        /// <summary>
        /// Base name for saved files and Resources assets; the Local entry is a prefix completed by
        /// GetLocal(), so a code such as "en" gives "Localization_en".
        /// </summary>
        readonly Dictionary<int, string> m_FileNames = new Dictionary<int, string>
        {
            {(int) ListType.Versions, "VersionsList"},
            {(int) ListType.Monsters, "MonstersList"},
            {(int) ListType.Grades, "GradesList"},
            {(int) ListType.Local, "Localization_"},
            {(int) ListType.AttackLogics, "AttackLogicsList"},
            {(int) ListType.Basic, "BasicList"},
            {(int) ListType.Dungeons, "DungeonsList"},
            {(int) ListType.Quests, "QuestsList"},
            {(int) ListType.Shop, "Shop"},
            {(int) ListType.Events, "Events"},
        };


        #endregion

        #region dics

        /// <summary>
        /// One state slot per list, created once and reused for the Loader's lifetime; Clear resets
        /// only progress, so the previous object stays readable through GetList until a new one
        /// replaces it.
        /// </summary>
        readonly Dictionary<int, ListMeta> m_AllDics = new Dictionary<int, ListMeta>
        {
            {(int) ListType.Versions, new ListMeta()},
            {(int) ListType.Monsters, new ListMeta()},
            {(int) ListType.Grades, new ListMeta()},
            {(int) ListType.Basic, new ListMeta()},

            {(int) ListType.Local, new ListMeta()},
            {(int) ListType.AttackLogics, new ListMeta()},
            {(int) ListType.Dungeons, new ListMeta()},
            {(int) ListType.Quests, new ListMeta()},
            {(int) ListType.Shop, new ListMeta()},
            {(int) ListType.Events, new ListMeta()},
        };

        #endregion


        #region static

        /// <summary>
        /// Static and so shared by every Loader; set only by SetVersionInfo after a downloaded
        /// Versions list has been compared with CurrentBundleVersion.version, and left at defaults
        /// when that check is skipped outside play mode.
        /// </summary>
        public static Versions.VersionState State { get; internal set; }
        public static string Version { get; internal set; }

        /// <summary>
        /// Reads PlayerPrefsHelper only while the cache is null or empty. The method itself is
        /// handed to Versions.SetLocal as a delegate, so a Versions object looks up the current
        /// language each time it is asked, not the language at parse time.
        /// </summary>
        private string GetLocal()
        {
            return string.IsNullOrEmpty(m_Localization) ? (m_Localization = PlayerPrefsHelper.GetLanguageShort()) : m_Localization;
        }

        /// <summary>
        /// Subscribing here means every language change later triggers a download of the
        /// localization list for the new language.
        /// </summary>
        public Loader(EventManager em)
        {
            m_EventManager = em;
            m_EventManager.AddLanguageChangedListener(OnLanguageChanged);
        }

        public static void GoToMarket()
        {
            Application.OpenURL("market://details?id=com.obbevik.hm");
        }

        /// <summary>
        /// Returns whatever the slot holds: null before loading or after a failed parse. The caller
        /// must cast to the type ParseList builds for that ListType, for example
        /// List&lt;MonsterMeta&gt; for Monsters.
        /// </summary>
        public object GetList(ListType type)
        {
            return m_AllDics[(int) type].GetObject();
        }

        /// <summary>
        /// Relies on LoadingProgress order: Ok and OkWithVersionCheck both pass, Nan and Loading do
        /// not. A slot cleared for re-download keeps its object but fails here until progress is
        /// raised again.
        /// </summary>
        public bool IsLoaded(ListType type)
        {
            return (int) m_AllDics[(int) type].GetProgress() >= (int) ListMeta.LoadingProgress.Ok && m_AllDics[(int) type].HasObject();
        }

        /// <summary>
        /// Uses whichever Versions object is currently held. Without one the result is 0, which
        /// GetDownloadURL then writes into the URL as "_v0".
        /// </summary>
        public int GetListVersion(ListType type)
        {
            var ver = m_AllDics[(int) ListType.Versions].GetObject() as Versions;
            if (ver == null) return 0;
            return ver.GetListVersion(type);
        }

        #endregion

        #region PATH & FILE

        /// <summary>
        /// Name of the device copy; for Local the current language code is inserted before the
        /// suffix, so each language is saved to its own file.
        /// </summary>
        private string GetFilePath(ListType type)
        {
            return type == ListType.Local ? m_FileNames[(int) type] + GetLocal() + LISTS_SUFFIX : m_FileNames[(int) type] + LISTS_SUFFIX;
        }

        /// <summary>
        /// During play, Resources.Load needs a path relative to Resources without an extension;
        /// outside play mode the absolute RESOURCES_FOLDER path is returned instead, which
        /// GetDicFromResources completes with ".txt" for direct file reading.
        /// </summary>
        private string GetFilePathFromResources(ListType type)
        {
            var pref = string.Concat("", RESOURCES_DIR, "/");

            if (!UnityEngine.Application.isPlaying)
            {
                pref = RESOURCES_FOLDER;
            }

            return type == ListType.Local
                ? pref + m_FileNames[(int) type] + GetLocal()
                : pref + m_FileNames[(int) type];
        }

        /// <summary>
        /// Always absolute, and takes an explicit language code rather than the current one.
        /// </summary>
        private string GetFilePathForLocalFromResources(string local)
        {
            var pref = RESOURCES_FOLDER;

            return pref + m_FileNames[(int) ListType.Local] + local;
        }

        private string GetFilePathFromResourcesToSave(ListType type)
        {
            return GetFilePathFromResources(type) + ".txt";
        }

        #endregion

        #region convert

        /// <summary>
        /// All four overloads run the raw text through JsonFileSaver.DecStr before Json.NET parses
        /// it, and return object so the ParseList switches can return any list type.
        /// File.ReadAllText throws on a missing file; every exception here is caught by ParseList.
        /// </summary>
        private object DeserializeObject<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(JsonFileSaver.DecStr(File.ReadAllText(path)));
        }

        private object DeserializeObject<T>(string path, JsonConverter converter)
        {
            return JsonConvert.DeserializeObject<T>(JsonFileSaver.DecStr(File.ReadAllText(path)), converter);
        }

        private object DeserializeObject<T>(TextAsset asset)
        {
            return JsonConvert.DeserializeObject<T>(JsonFileSaver.DecStr(asset.text));
        }

        private object DeserializeObject<T>(TextAsset asset, JsonConverter converter)
        {
            return JsonConvert.DeserializeObject<T>(JsonFileSaver.DecStr(asset.text), converter);
        }

        /// <summary>
        /// Maps each ListType to its model type. Any exception, including malformed JSON, is logged
        /// and turned into null, which callers treat as not loaded. Versions objects get the
        /// GetLocal delegate so that GetListVersion(Local) can later resolve the language.
        /// </summary>
        private object ParseList(ListType type, TextAsset asset)
        {
            try
            {
                switch (type)
                {
                    case ListType.Versions:
                        var v = DeserializeObject<Versions>(asset) as Versions;
                        if (v != null) v.SetLocal(GetLocal);
                        return v;
                    case ListType.Monsters:
                        return DeserializeObject<List<MonsterMeta>>(asset);
                    case ListType.Grades:
                        return DeserializeObject<GradesMeta>(asset);
                    case ListType.AttackLogics:
                        return DeserializeObject<Dictionary<string, AttackLogic>>(asset);
                    case ListType.Basic:
                        return DeserializeObject<BasicParamsMeta>(asset);
                    case ListType.Local:
                        return DeserializeObject<Dictionary<string, string>>(asset);
                    case ListType.Dungeons:
                        return DeserializeObject<DungeonsManager.DungeonsMeta>(asset);
                    case ListType.Quests:
                        return DeserializeObject<Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>>(asset);
                    case ListType.Shop:
                        return DeserializeObject<ShopMeta>(asset);
                    case ListType.Events:
                        return DeserializeObject<List<GameEventInfo>>(asset, new GameEventsConverter());
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ParseList: " + type + "[" + asset.name + "]: " + e.Message + " => " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Same mapping as the TextAsset overload, reading a file path instead; used for saved
        /// device copies and by GetDicFromResources.
        /// </summary>
        private object ParseList(ListType type, string path)
        {
            try
            {
                switch (type)
                {
                    case ListType.Versions:
                        var v = DeserializeObject<Versions>(path) as Versions;
                        if (v != null) v.SetLocal(GetLocal);
                        return v;
                    case ListType.Monsters:
                        return DeserializeObject<List<MonsterMeta>>(path);
                    case ListType.Grades:
                        return DeserializeObject<GradesMeta>(path);
                    case ListType.AttackLogics:
                        return DeserializeObject<Dictionary<string, AttackLogic>>(path);
                    case ListType.Basic:
                        return DeserializeObject<BasicParamsMeta>(path);
                    case ListType.Local:
                        return DeserializeObject<Dictionary<string, string>>(path);
                    case ListType.Dungeons:
                        return DeserializeObject<DungeonsManager.DungeonsMeta>(path);
                    case ListType.Quests:
                        return DeserializeObject<Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>>(path);
                    case ListType.Shop:
                        return DeserializeObject<ShopMeta>(path);
                    case ListType.Events:
                        return DeserializeObject<List<GameEventInfo>>(path, new GameEventsConverter());
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ParseList: " + type + "[" + path + "]: " + e.Message + " => " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Used for downloaded data, which Request has already parsed into a JToken, so there is no
        /// DecStr step. Events needs a JsonSerializer carrying GameEventsConverter because ToObject
        /// takes a serializer, not a single converter.
        /// </summary>
        private object ParseList(ListType type, JToken obj)
        {
            try
            {
                switch (type)
                {
                    case ListType.Versions:
                        var v = obj.ToObject<Versions>();
                        if (v != null) v.SetLocal(GetLocal);
                        return v;
                    case ListType.Monsters:
                        return obj.ToObject<List<MonsterMeta>>();
                    case ListType.Grades:
                        return obj.ToObject<GradesMeta>();
                    case ListType.AttackLogics:
                        return obj.ToObject<Dictionary<string, AttackLogic>>();
                    case ListType.Basic:
                        return obj.ToObject<BasicParamsMeta>();
                    case ListType.Local:
                        return obj.ToObject<Dictionary<string, string>>();
                    case ListType.Dungeons:
                        return obj.ToObject<DungeonsManager.DungeonsMeta>();
                    case ListType.Quests:
                        return obj.ToObject<Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>>();
                    case ListType.Shop:
                        return obj.ToObject<ShopMeta>();
                    case ListType.Events:
                        var converter = new JsonSerializer();
                        converter.Converters.Add(new GameEventsConverter());
                        return obj.ToObject<List<GameEventInfo>>(converter);
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ParseList: " + type + " Er = " + e.Message + " => " + e.StackTrace);
                return null;
            }
        }


        #endregion

        #region LOAD SAVED

        /// <summary>
        /// Looks for the saved copy at the path PrefabManager.GetPathForFile builds. A missing file
        /// gives a warning and null; a file that fails to parse gives null after ParseList logs the
        /// error.
        /// </summary>
        private object LoadList(ListType type)
        {
            var fileName = GetFilePath(type);
            var path = PrefabManager.GetPathForFile(fileName);
            if (File.Exists(path))
            {
                return ParseList(type, path);
            }
            else
            {
                Debug.LogWarning("No file found [" + type.ToStringCached() + "]: " + path);
            }

            return null;
        }

        #endregion

        #region in resources, for copy

        /// <summary>
        /// The "as" cast makes the result null both when nothing is found and when the asset is not
        /// a TextAsset.
        /// </summary>
        private TextAsset GetFromResources(ListType type)
        {
            var path = GetFilePathFromResources(type);
            return Resources.Load(path) as TextAsset;
        }

        private object LoadListFromResources(ListType type)
        {
            var asset = GetFromResources(type);
            if (asset != null)
            {
                return ParseList(type, asset);
            }
            else
            {
                Debug.LogWarning("LoadListFromResources: no file found [" + type.ToStringCached() + "]");
            }

            return null;
        }

        #endregion

        #region LOAD LOCAL

        /// <summary>
        /// Decides whether device copies or Resources copies become the starting data. A flag is
        /// raised when there is no saved Versions, when a Resources list version is higher than the
        /// saved one, or when any saved list is missing. With the flag raised and every Resources
        /// asset parseable, all lists come from Resources and are written to the device. Example:
        /// saved Monsters is 3 and Resources Monsters is 4, so every list, not only Monsters, is
        /// replaced.
        /// </summary>
        private void CheckLocal()
        {
            //check versions
            var localVersions = LoadList(ListType.Versions) as Versions;
            var localDicsOk = false;
            // Parses every Resources asset just to test it; the parsed objects are discarded, so
            // assets are parsed again if the flag is raised.
            var resourceOk = HasAllInResources();

            if (localVersions != null)
            {
                //версии есть, записать
                m_AllDics[(int) ListType.Versions].OnListLoaded(localVersions, false);
                //проверить версию локальных листов
                if (resourceOk)
                {
                    var resourceVersions = LoadListFromResources(ListType.Versions) as Versions;
                    if (resourceVersions != null)
                    {
                        // Only a strictly higher Resources number counts; equal or lower keeps the
                        // saved lists. Local is compared through GetLocal, so the current
                        // language's entry is the one checked.
                        for (var i = (int) ListType.Monsters; i < (int) ListType.Count; i++)
                        {
                            if (resourceVersions.GetListVersion((ListType) i) > localVersions.GetListVersion((ListType) i))
                            {
                                localDicsOk = true;
                                break;
                            }
                        }
                    }
                }

                //если версии локальных листов не менялись, проверить есть ли они в памяти, затем записать словарь
                if (!localDicsOk)
                {
                    // CheckDics stops at the first missing or unparseable saved list. Lists before
                    // it have already been stored and announced, and will be announced again from
                    // Resources.
                    localDicsOk = !CheckDics();
                }
            }
            else
            {
                //загрузить словарь из ресурсов
                localDicsOk = true;
            }


            //загружать дефолтные словари из ресурсов, если все они есть
            if (localDicsOk)
            {
                if (resourceOk)
                {
                    // Starts at 0, so the Resources Versions also replaces the saved Versions
                    // stored above.
                    for (var i = 0; i < (int) ListType.Count; i++)
                    {
                        var textAsset = LoadFromResources((ListType) i);
                        if (textAsset == null)
                        {
                            Debug.LogError("LoadDicFromResources: !ok for " + ((ListType) i).ToStringCached());
                        }
                        else
                        {
                            // The raw asset text is kept so CopyAllDicsFromResources can write it
                            // out. Passing false leaves progress at Ok, so HasAllLoaded(true)
                            // still waits for the network check.
                            m_AllDics[i].OnListLoaded(ParseList((ListType) i, textAsset), textAsset.text, false);
                            OnLoaded((ListType) i, m_AllDics[i].GetObject());
                        }
                    }

                    CopyAllDicsFromResources();
                }
                else
                {
                    // Without a full Resources set there is no fallback; slots keep whatever saved
                    // copies were already stored above.
                    Debug.LogError("CheckLocal: not all dics in resources");
                }
            }
        }

        /// <summary>
        /// версии загружены, но листы/локализация не подходят -> копирование
        /// </summary>
        private void CopyAllDicsFromResources()
        {
            // Versions is skipped in the loop and written after it, so the saved Versions file is
            // replaced only after every other list has been written.
            for (var i = 0; i < (int) ListType.Count; i++)
            {
                if (i == (int) ListType.Versions) continue;
                JsonFileSaver.SaveToFile(PrefabManager.GetPathForFile(GetFilePath((ListType) i)), m_AllDics[i].GetOriginal());
            }

            JsonFileSaver.SaveToFile(PrefabManager.GetPathForFile(GetFilePath(ListType.Versions)), m_AllDics[(int) ListType.Versions].GetOriginal());
        }

        /// <summary>
        /// Returns false at the first type whose asset is missing or fails to parse.
        /// </summary>
        private bool HasAllInResources()
        {
            for (var i = 0; i < (int) ListType.Count; i++)
            {
                if (!CheckDicInResources((ListType) i))
                {
                    return false;
                }
            }

            return true;
        }

        #region load local

        /// <summary>
        /// On success the list is stored at Ok, not version-checked, and announced to listeners at
        /// once.
        /// </summary>
        private bool CheckDic(ListType type)
        {
            var dic = LoadList(type);
            if (dic != null)
            {
                m_AllDics[(int) type].OnListLoaded(dic, false);
                OnLoaded(type, m_AllDics[(int) type].GetObject());
                return true;
            }

            return false;
        }

        private bool CheckDicInResources(ListType type)
        {
            var dic = LoadListFromResources(type);
            return dic != null;
        }

        /// <summary>
        /// Checks the absolute file on disk with its ".txt" extension rather than going through
        /// Resources.Load.
        /// </summary>
        private bool CheckLocalInResources(string local)
        {
            var path = GetFilePathForLocalFromResources(local);
            return File.Exists(path + ".txt");
        }


        #endregion

        #region copy from resources

        private TextAsset LoadFromResources(ListType type)
        {
            return GetFromResources(type);
        }

        /// <summary>
        /// A missing file or bad JSON yields default(T). A T that does not match what ParseList
        /// builds for the type throws InvalidCastException at the cast.
        /// </summary>
        public T GetDicFromResources<T>(ListType type)
        {
            var dic = ParseList(type, GetFilePathFromResources(type) + ".txt");
            return dic == null ? default(T) : (T) dic;
        }

        #endregion

        #endregion

        #region LOAD

        /// <summary>
        /// Skips Versions, which CheckLocal has already loaded, and stops at the first failure
        /// without undoing lists already stored.
        /// </summary>
        private bool CheckDics()
        {
            for (var i = (int) ListType.Monsters; i < (int) ListType.Count; i++)
            {
                if (!CheckDic((ListType) i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With withCheck, every slot including Versions must reach OkWithVersionCheck; without it,
        /// Ok is enough. Example: after CheckLocal fills all slots from Resources, all are Ok, so
        /// LoadAll raises OnAllLoaded, but the version-checked test stays false until every slot
        /// has been confirmed by the network.
        /// </summary>
        private bool HasAllLoaded(bool withCheck = false)
        {
            foreach (var pair in m_AllDics)
            {
                if (withCheck && (int) pair.Value.GetProgress() < (int) ListMeta.LoadingProgress.OkWithVersionCheck)
                {
                    return false;
                }

                if (!withCheck && (int) pair.Value.GetProgress() < (int) ListMeta.LoadingProgress.Ok)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Example: Monsters at version 5 gives DICTIONARY_PREFIX + "monsters/monsters_v5.json?v="
        /// plus the app bundle version. Versions has no "_v" part because it supplies the numbers,
        /// and Local adds the language code before "_v". The numbers come from the held Versions,
        /// so a new Versions must be stored before the lists are requested.
        /// </summary>
        private string GetDownloadURL(ListType jsonType)
        {
            var r = string.Empty;
            switch (jsonType)
            {
                case ListType.Local:
                    r = LOCAL_PREFIX + m_DownloadURLs[(int) jsonType] + GetLocal() + "_v" + GetListVersion(jsonType) + ".json?v=" + CurrentBundleVersion.version;
                    break;
                case ListType.Versions:
                    r = DICTIONARY_PREFIX + m_DownloadURLs[(int) jsonType] + ".json?v=" + CurrentBundleVersion.version;
                    break;
                default:
                    r = DICTIONARY_PREFIX + m_DownloadURLs[(int) jsonType] + "_v" + GetListVersion(jsonType) + ".json?v=" + CurrentBundleVersion.version;
                    break;
            }

            return r;
        }

        /// <summary>
        /// Yielding the nested IEnumerator makes the Unity coroutine run the download to completion
        /// before the caller continues, so lists arrive one after another.
        /// </summary>
        private IEnumerator AddListTypeToLoad(ListType type)
        {
            var req = LoadListFromInternet(type);
            yield return req;
        }

        #region version checking

        private void SwitchToPreRelease()
        {
            Debug.LogError("SwitchToPreRelease");
        }

        /// <summary>
        /// Sets both static properties together so State and Version always describe the same
        /// remote version.
        /// </summary>
        private void SetVersionInfo(string version, Versions.VersionState state)
        {
            State = state;
            Version = version;
        }

        /// <summary>
        /// Handles one downloaded list. For most types it parses, stores as version-checked, saves
        /// and may raise OnAllLoaded. For Versions it first checks the app version, then
        /// re-downloads lists whose remote number is higher than the held one or whose slot is
        /// empty.
        /// </summary>
        private IEnumerator ListWasLoaded(ListType type, JToken obj, string originalStr, bool notifyAfterAllLoaded = true)
        {
            Debug.LogWarning("ListWasLoaded [" + type.ToStringCached() + "]: " + m_AllDics[(int) type].GetProgress());

            if (type == ListType.Versions)
            {
                var ver = (Versions) ParseList(type, obj);
                if (ver == null) yield break;
                if (Application.isPlaying)
                {
                    {
                        // CompareVersions(local, remote): 0 means equal (Actual), 1 means the
                        // local build is newer (Compatible), -1 means a newer remote build.
                        // Example: local 1.2.0, remote 1.3.0, minimum 1.1.0 gives -1, then local
                        // versus minimum gives 1, so Compatible and an update is offered. With
                        // minimum 1.2.5 the result is NotCompatible, and the coroutine ends before
                        // storing the new Versions or fetching any list.
                        var version = ver.GetPlatformVersion();
                        var local = CurrentBundleVersion.version;
                        var compareResult = Versions.CompareVersions(local, version);

                        switch (compareResult)
                        {
                            case 0:
                                SetVersionInfo(version, Versions.VersionState.Actual);
                                m_EventManager.OnVersionChecked(Versions.VersionState.Actual);

                                break;
                            case 1:
                                SwitchToPreRelease();
                                SetVersionInfo(version, Versions.VersionState.Compatible);
                                m_EventManager.OnVersionChecked(Versions.VersionState.Compatible);
                                break;
                            case -1:
                                var minimal = ver.GetPlatformMinVersion();

                                var isCompatible = Versions.CompareVersions(local, minimal) != -1;
                                Debug.LogWarningFormat("===>>> new update {0} with min compatible version {1} {3} with local {2}", version, minimal, local, isCompatible ? " is compatible" : "is not compatible");
                                var s = isCompatible ? Versions.VersionState.Compatible : Versions.VersionState.NotCompatible;
                                SetVersionInfo(version, s);
                                m_EventManager.OnVersionChecked(s);
                                m_EventManager.OnUpdateAvailable(isCompatible);
                                if (!isCompatible) yield break;
                                break;
                        }
                    }
                }

                // Reached when CheckLocal left no Versions at all. The new one is stored and
                // saved, then every list is cleared and downloaded in turn with notification on,
                // so the last list to reach OkWithVersionCheck raises OnAllLoaded.
                if (!m_AllDics[(int) type].HasObject()) //версий нет, отправить все
                {
                    m_AllDics[(int) type].OnListLoaded(ver);
                    OnLoaded(type, m_AllDics[(int) type].GetObject());
                    JsonFileSaver.SaveToFileEnc(PrefabManager.GetPathForFile(GetFilePath(type)), obj);

                    for (var i = (int) ListType.Monsters; i < (int) ListType.Count; i++)
                    {
                        m_AllDics[i].Clear();
                        var cor = AddListTypeToLoad((ListType) i);
                        yield return cor;
                    }
                }
                else
                {
                    //считать локальные версии
                    var original = m_AllDics[(int) type].GetObject() as Versions;

                    m_AllDics[(int) type].OnListLoaded(ver);
                    OnLoaded(type, m_AllDics[(int) type].GetObject());
                    // This branch saves the raw response text, while the other branches save the
                    // parsed token.
                    JsonFileSaver.SaveToFileEnc(PrefabManager.GetPathForFile(GetFilePath(type)), originalStr);

                    var reloaded = false;
                    for (var i = (int) ListType.Monsters; i < (int) ListType.Count; i++)
                    {
                        Debug.LogWarning("[" + ((ListType) i).ToStringCached() + "]: " + ver.GetListVersion((ListType) i) + " => " + original.GetListVersion((ListType) i));
                        // Example: held Quests at 2 and remote Quests at 3 means Quests is cleared
                        // and fetched. An equal number with an object present only raises progress
                        // to OkWithVersionCheck and keeps the local data. Downloads pass false so
                        // that only the check below decides on OnAllLoaded.
                        if (ver.GetListVersion((ListType) i) > original.GetListVersion((ListType) i)
                            || !m_AllDics[i].HasObject()) //версия не совпадает, слать запрос
                        {
                            m_AllDics[i].Clear();
                            var cor = LoadListFromInternet((ListType) i, false);
                            yield return cor;
                            reloaded = true;
                        }
                        else
                        {
                            m_AllDics[i].OnListLoaded();
                        }
                    }

                    // When nothing was re-downloaded no second event fires, since LoadAll has
                    // already raised OnAllLoaded for local data. A failed download leaves its slot
                    // at Loading, which also blocks the event.
                    if (reloaded && notifyAfterAllLoaded && HasAllLoaded(true))
                    {
                        OnAllLoaded();
                    }
                }
            }
            else
            {
                // A failed parse still stores null with version-checked progress, so HasAllLoaded
                // can pass while IsLoaded reports false for this type.
                var dic = ParseList(type, obj);
                m_AllDics[(int) type].OnListLoaded(dic);
                OnLoaded(type, m_AllDics[(int) type].GetObject());
                JsonFileSaver.SaveToFileEnc(PrefabManager.GetPathForFile(GetFilePath(type)), obj);

                if (notifyAfterAllLoaded && HasAllLoaded(true))
                {
                    OnAllLoaded();
                }
            }

            yield return null;
        }

        #endregion

        #region bind

        private void OnAllLoaded()
        {
            if (m_EventManager != null)
            {
                m_EventManager.OnListsLoaded();
            }
        }

        /// <summary>
        /// Every stored list is announced individually, from CheckLocal, from CheckDic or after a
        /// download, so listeners can receive the same type more than once.
        /// </summary>
        private void OnLoaded(ListType t, object obj)
        {
            if (m_EventManager != null)
            {
                m_EventManager.OnListLoaded(t, obj);
            }
            else
            {
                Debug.LogError("m_EventManager is null");
            }
        }

        #endregion

        /// <summary>
        /// Marks the slot Loading, sends the request with 15 passed to SendAndWait, and waits. A
        /// failure or empty JSON only logs, leaving the slot at Loading with its old object. The
        /// request is disposed only after ListWasLoaded, including any nested downloads, has
        /// finished.
        /// </summary>
        private IEnumerator LoadListFromInternet(ListType jsonType, bool notifyAfterAllLoaded = true)
        {
            Debug.LogWarning("LoadListFromInternet [" + jsonType.ToStringCached() + "] => " + GetDownloadURL(jsonType));
            m_AllDics[(int) jsonType].StartLoading();
            var req = new Utils.Request(GetDownloadURL(jsonType));
            var cor = req.SendAndWait(15);
            yield return cor;

            Debug.LogWarning("LoadListFromInternet [" + jsonType.ToStringCached() + "] => " + req.IsOk);
            if (req.IsOk)
            {
                var data = req.Data;
                var result = data.AsJson();
                if (result != null)
                {
                    var lLoaded = ListWasLoaded(jsonType, result, data.AsText(), notifyAfterAllLoaded);
                    yield return lLoaded;
                }
                else
                {
                    Debug.LogWarning("I'm out. " + jsonType + " > result is empty, for " + req.Url);
                }
            }
            else
            {
                Debug.LogWarning("I'm out. " + jsonType + " > " + req.Error + ", response code: " + req.ResponseCode + " for " + req.Url);
            }

            req.Dispose();

            yield return null;
        }

        /// <summary>
        /// The new code replaces the cache before the download starts, so the URL, the Locals
        /// version lookup and the saved file name all use the new language. Notification is off, so
        /// a language switch never raises OnAllLoaded.
        /// </summary>
        private void OnLanguageChanged(MonoBehaviour script, SystemLanguage lng)
        {
            Debug.LogError("OnLanguageChanged: " + lng);
            m_Localization = LocalizeHelper.GetLanguageShort(lng);
            script.StartCoroutine(LoadListFromInternet(ListType.Local, false));
        }

        #region main methods

        /// <summary>
        /// CheckLocal runs synchronously before any network work. If every slot is at least Ok,
        /// listeners get OnListsLoaded from local data first and may get it again after newer lists
        /// are downloaded. The Versions download then drives all later list downloads.
        /// </summary>
        public IEnumerator LoadAll()
        {
            CheckLocal();
            if (HasAllLoaded()) OnAllLoaded();

            //send version request
            yield return LoadListFromInternet(ListType.Versions);


            yield break;
        }
        #endregion

        #region internal classes

        /// <summary>
        /// Holds one list's parsed object, optionally its raw text, and a progress level; Loader
        /// reads the level through integer comparisons.
        /// </summary>
        private class ListMeta
        {
            /// <summary>
            /// Order matters: Ok marks a copy taken from a saved file or Resources, and
            /// OkWithVersionCheck marks one downloaded or confirmed by a downloaded Versions.
            /// </summary>
            public enum LoadingProgress
            {
                Nan,
                Loading,
                Ok,
                OkWithVersionCheck
            }

            private object m_Object;
            private string m_Original;
            private LoadingProgress m_Progress;

            public ListMeta()
            {
                m_Progress = LoadingProgress.Nan;
            }

            /// <summary>
            /// Leaves m_Original unchanged, so a later copy to disk still writes the text stored by
            /// the three-argument overload.
            /// </summary>
            public void OnListLoaded(object obj, bool fromInternet = true)
            {
                m_Object = obj;
                m_Progress = fromInternet ? LoadingProgress.OkWithVersionCheck : LoadingProgress.Ok;
            }

            public void OnListLoaded(object obj, string original, bool fromInternet = true)
            {
                m_Object = obj;
                m_Original = original;
                m_Progress = fromInternet ? LoadingProgress.OkWithVersionCheck : LoadingProgress.Ok;
            }

            /// <summary>
            /// Confirms the current object without replacing it; used when the remote version
            /// number is not higher.
            /// </summary>
            public void OnListLoaded()
            {
                m_Progress = LoadingProgress.OkWithVersionCheck;
            }

            public void StartLoading()
            {
                m_Progress = LoadingProgress.Loading;
            }

            /// <summary>
            /// Only progress is reset; the object and original text remain, so GetList keeps
            /// returning old data during a re-download.
            /// </summary>
            public void Clear()
            {
                m_Progress = LoadingProgress.Nan;
            }

            public object GetObject()
            {
                return m_Object;
            }

            public string GetOriginal()
            {
                return m_Original;
            }

            public bool HasObject()
            {
                return m_Object != null;
            }

            public LoadingProgress GetProgress()
            {
                return m_Progress;
            }
        }

        /// <summary>
        /// Maps the downloaded versions JSON: "Lists" holds a number per list, keyed by the
        /// ListType's ToStringCached string; "Locals" holds one per language code; "general" holds
        /// app version strings.
        /// </summary>
        public class Versions
        {
            public enum VersionState
            {
                None,
                Actual,
                Compatible,
                NotCompatible,
            }

            /// <summary>
            /// Not serialized, so it stays null until SetLocal; GetListVersion(Local) calls it.
            /// Every Versions built by ParseList gets it set.
            /// </summary>
            [JsonIgnore] private Func<string> GetLocal;

            /// <summary>
            /// Json.NET fills these through the private setters because of the JsonProperty
            /// attributes.
            /// </summary>
            [JsonProperty("Lists")] public Dictionary<string, int> m_Lists { get; private set; }
            [JsonProperty("Locals")] public Dictionary<string, int> m_Locals { get; private set; }
            [JsonProperty("general")] [DefaultValue(null)] public Dictionary<string, string> m_General { get; private set; }

            /// <summary>
            /// A missing dictionary or key gives 0, the lowest value, so a missing entry never
            /// counts as newer in the greater-than checks. Example: if Lists holds 4 under
            /// Monsters' key and nothing under Grades', the results are 4 and 0.
            /// </summary>
            public int GetListVersion(ListType type)
            {
                var typeStr = type.ToStringCached();
                if (type == ListType.Local)
                {
                    var lng = GetLocal();
                    if (m_Locals == null || !m_Locals.ContainsKey(lng)) return 0;
                    return m_Locals[lng];
                }

                if (m_Lists == null || !m_Lists.ContainsKey(typeStr)) return 0;
                return m_Lists[typeStr];
            }

            /// <summary>
            /// Reads only the "Android" entry; without it the result is "0.0.0", which any local
            /// version with a nonzero part beats, giving Compatible.
            /// </summary>
            public string GetPlatformVersion()
            {
                var result = "0.0.0";
                if (m_General == null) return result;
                string value;
                return m_General.TryGetValue("Android", out value) ? value : result;
            }

            /// <summary>
            /// Same lookup for the "minAndroid" entry, with the same "0.0.0" default.
            /// </summary>
            public string GetPlatformMinVersion()
            {
                var result = "0.0.0";
                if (m_General == null) return result;
                string value;
                return m_General.TryGetValue("minAndroid", out value) ? value : result;
            }

            /// <summary>
            /// Returns 1 when vv1 is newer, -1 when older, and 0 when equal. Dot-separated parts
            /// are compared as integers from left to right, so "1.10" beats "1.9". When the shared
            /// parts match, the longer string wins, so "1.2.0" against "1.2" gives 1. int.Parse
            /// throws FormatException on a non-numeric part.
            /// </summary>
            public static int CompareVersions(string vv1, string vv2)
            {
                if (String.Equals(vv1, vv2)) return 0;
                var array1 = vv1.Split('.');
                var array2 = vv2.Split('.');
                var mismatchIndexResultsComparison = 0;

                for (var i = 0; i < array1.Length && i < array2.Length; i++)
                {
                    var number1 = int.Parse(array1[i]);
                    var number2 = int.Parse(array2[i]);

                    if (number1 == number2) continue;

                    // mismatch found
                    mismatchIndexResultsComparison = number1 > number2 ? 1 : -1;
                    break;
                }

                if (mismatchIndexResultsComparison == 0)
                    // mismatched version arrays indexes checking
                    // which of arrays has greater index
                    mismatchIndexResultsComparison = array1.Length == array2.Length ? 0 : array1.Length > array2.Length ? 1 : -1;

                return mismatchIndexResultsComparison;
            }

            /// <summary>
            /// Returns this so the delegate can be set in the same expression that builds the
            /// object.
            /// </summary>
            public Versions SetLocal(Func<string> cb)
            {
                GetLocal = cb;
                return this;
            }

            /// <summary>
            /// Replaces only m_Lists from the other object; m_Locals and m_General keep their
            /// current values.
            /// </summary>
            public void Update(object obj)
            {
                var versions = obj as Versions;
                m_Lists = versions.m_Lists;
            }
        }

        #endregion
    }
}
