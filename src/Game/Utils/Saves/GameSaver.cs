/*
 * Persists and restores the game's save file as JSON through JsonFileSaver, choosing the file
 * location in Getpath. SaveProgress writes either an ISavable or a ready JObject, and LoadProgress
 * reads the same file back, deserializes it into SaveData and passes it to ProcessData.
 * ProcessData accepts the current version, deletes saves older than SaveData.VERSION_CLEAR, and
 * re-reads older-structure files as SaveDataOld to convert them. Every method here resolves the
 * location through Getpath, so reads, writes and deletion agree on one file.
 */
using System;
using System.IO;
using UnityEngine;
using Game.Utils.Json;

namespace Game.Utils.Saves
{
    public class GameSaver
    {
        private const string SAVE_PREFIX = "";
        private const string SAVE_FILE_NAME = "save.sv";
        /// <summary>
        /// Unity's persistent data directory; it is used only as the fallback location when the
        /// internal storage path is unavailable.
        /// </summary>
        private static string GENERAL_SAVE_PATH { get { return Application.persistentDataPath; } }
        private static string GENERAL_SAVE_FILE { get { return Path.Combine(GENERAL_SAVE_PATH, SAVE_FILE_NAME); } }
            
        public GameSaver()
        {
            
        }

        /// <summary>
        /// Prefers SAVE_FILE_NAME inside the directory returned by
        /// Game.Android.Utils.GetInternalStoragePath. When that returns null it logs an error and
        /// falls back to GENERAL_SAVE_FILE. Because the path is worked out again on every call, a
        /// change in what that call returns between a save and a load would point them at different
        /// files.
        /// </summary>
        private static string Getpath()
        {
            string file = GENERAL_SAVE_FILE;
            
            string extSt = Game.Android.Utils.GetInternalStoragePath();
            if (extSt == null)
            {
                Debug.LogError("Getpath: int path is null");
            }
            else
            {
                file = Path.Combine(extSt, SAVE_FILE_NAME);
            }
            return file;
        }

        public static void ClearSave()
        {
            JsonFileSaver.RemoveFile(Getpath());
        }
        
        /// <summary>
        /// Failures are logged and swallowed, so the caller cannot tell whether the write
        /// succeeded.
        /// </summary>
        public static void SaveProgress(ISavable data)
        {
            try
            {
                JsonFileSaver.SaveToFileEnc(Getpath(), data);
            }
            catch (Exception e)
            {
                Debug.LogError("SaveProgress: " + e.Message + " => " + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Same path and error handling as the ISavable overload, for data already shaped as a
        /// JObject.
        /// </summary>
        public static void SaveProgress(Newtonsoft.Json.Linq.JObject profile)
        {
            try
            {
                JsonFileSaver.SaveToFileEnc(Getpath(), profile);
            }
            catch (Exception e)
            {
                Debug.LogError("SaveProgress: " + e.Message + " => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Returns null when reading throws, when the file yields no token, when deserialization
        /// gives null, or when ProcessData rejects the save. The ToObject call sits outside the
        /// try, so an exception raised while mapping the token to SaveData reaches the caller.
        /// </summary>
        public static SaveData LoadProgress()
        {
            Newtonsoft.Json.Linq.JToken data = null;

            try
            {
                data = JsonFileSaver.LoadFromFileDec(Getpath());
            }
            catch (Exception e)
            {
                Debug.LogError("LoadProgress: " + e.Message + " => " + e.StackTrace);
            }

            if (data == null)
            {
                Debug.LogError("LoadProgress: data == null => " + Getpath());
                return null;
            }
            
            SaveData savedData = data.ToObject<SaveData>();
            if (savedData == null)
            {
                return null;
            }
            return ProcessData(savedData);
        }
        
        /// <summary>
        /// With VERSION 3, VERSION_CLEAR 2 and VERSION_CHANGED_GENERAL_DATA_STRUCT 3, version 3 is
        /// returned unchanged. Anything below 2 deletes the file and yields null, version 2 takes
        /// the migration branch, and anything above 3 falls through to the final return as read.
        /// </summary>
        private static SaveData ProcessData(SaveData data)
        {
            Debug.LogWarning("LoadProgress[ProcessData]: version " + data.Version + " => " + SaveData.VERSION);

            if (data.Version == SaveData.VERSION)
            {
                return data;
            }
            
            if (data.Version < SaveData.VERSION_CLEAR)
            {
                ClearSave();
                return null;
            }

            if (data.Version < SaveData.VERSION_CHANGED_GENERAL_DATA_STRUCT)
            {
                // The file is read a second time because the already deserialized SaveData cannot
                // hold the old flat player record, so the raw token is needed to bind it to
                // SaveDataOld.
                Newtonsoft.Json.Linq.JToken dataOld = null;
            
                try
                {
                    Debug.LogWarning("LoadProgress[ProcessData](" + data.Version + " < " + SaveData.VERSION_CHANGED_GENERAL_DATA_STRUCT + "): " + Getpath() + ", persistent: " +  GENERAL_SAVE_FILE);
                    dataOld = JsonFileSaver.LoadFromFileDec(Getpath());
                }
                catch (Exception e)
                {
                    Debug.LogError("LoadProgress[ProcessData]: should have not happened, " + e.Message + " => " + e.StackTrace);
                }

                if (dataOld == null)
                {
                    Debug.LogError("LoadProgress[ProcessData]: should have not happened, data == null => " + Getpath());
                    return null;
                }
            
                SaveDataOld savedDataOld = dataOld.ToObject<SaveDataOld>();
                if (savedDataOld == null)
                {
                    Debug.LogError("LoadProgress[ProcessData]: should have not happened, newData == null");
                    return null;
                }

                // The converted object carries the current VERSION because the SaveData
                // constructor sets it, but the file on disk is not rewritten here.
                return ConvertOldSavedData(savedDataOld);
            }
            
            return data;
        }
        
        private static SaveData ConvertOldSavedData(SaveDataOld data)
        {
            return SaveData.ConvertSaveDataWithOldPlayerInfoStruct(data);
        }
    }
}
