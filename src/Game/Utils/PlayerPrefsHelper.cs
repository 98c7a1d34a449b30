using UnityEngine;

namespace Game.Utils
{
    public static class PlayerPrefsHelper
    {
        private const string LoginKey = "login";
        private const string KeyKey = "key";
        private const string TokenKey = "token";
        private const string InviterKey = "inviter";
        private const string TeldetorLoginKey = "teldetor_login";
        private const string TeldetorTokenKey = "teldetor_token";
        private const string TeldetorEmailKey = "teldetor_email";
        private const string ChatPasswordKey = "chat_password";
        private const string ChatHistoryKey = "chat_history";
        private const string SocialKeyPrefix = "social_";
        private const string LastSyncKey = "last_sync";
        private const string BlocksToSaveKey = "blocks_to_save";
        private const string OldBlocksToSaveKey = "old_blocks_to_save";
        private const string PlaySpeedKey = "play_speed";
        private const string AutoCastKey = "auto_cast";
        private const string AnimationsKey = "animations";
        private const string HighQualityKey = "high_quality";
        private const string SoundsVolumeKey = "sounds_volume";
        private const string MusicVolumeKey = "music_volume";
        private const string LanguageKey = "language";

        #region Account
        public static string GetLogin()
        {
            return PlayerPrefs.GetString(LoginKey, string.Empty);
        }

        public static bool HasLogin()
        {
            return !string.IsNullOrEmpty(GetLogin());
        }

        public static void SetLogin(string login)
        {
            SetString(LoginKey, login);
        }

        public static string GetKey()
        {
            return PlayerPrefs.GetString(KeyKey, string.Empty);
        }

        public static void SetKey(string key)
        {
            SetString(KeyKey, key);
        }

        public static void SetToken(string token)
        {
            SetString(TokenKey, token);
        }

        public static string GetInviter()
        {
            return PlayerPrefs.GetString(InviterKey, string.Empty);
        }

        public static bool HasInviter()
        {
            return !string.IsNullOrEmpty(GetInviter());
        }

        public static void SetInviter(string inviter)
        {
            SetString(InviterKey, inviter);
        }

        public static long GetLastSync()
        {
            long lastSync;
            return long.TryParse(PlayerPrefs.GetString(LastSyncKey, "0"), out lastSync) ? lastSync : 0;
        }

        public static void SetLastSync(long time)
        {
            SetString(LastSyncKey, time.ToString());
        }

        public static string GetBlocksToSave()
        {
            return PlayerPrefs.GetString(BlocksToSaveKey, null);
        }

        public static void SetBlocksToSave(string blocks)
        {
            SetString(BlocksToSaveKey, blocks);
        }

        public static string GetOldBlocksToSave()
        {
            return PlayerPrefs.GetString(OldBlocksToSaveKey, null);
        }

        public static void SetOldBlocksToSave(string blocks)
        {
            SetString(OldBlocksToSaveKey, blocks);
        }

        public static bool IsSocialConnected(BasicParams.SocialNetwork network)
        {
            return PlayerPrefs.GetInt(SocialKeyPrefix + network, 0) == 1;
        }

        public static void SetSocialConnected(BasicParams.SocialNetwork network, bool connected)
        {
            PlayerPrefs.SetInt(SocialKeyPrefix + network, connected ? 1 : 0);
            PlayerPrefs.Save();
        }

        public static void ClearPrefs()
        {
            PlayerPrefs.DeleteKey(LoginKey);
            PlayerPrefs.DeleteKey(KeyKey);
            PlayerPrefs.DeleteKey(TokenKey);
            PlayerPrefs.DeleteKey(LastSyncKey);
            PlayerPrefs.DeleteKey(BlocksToSaveKey);
            PlayerPrefs.DeleteKey(OldBlocksToSaveKey);
            foreach (BasicParams.SocialNetwork network in System.Enum.GetValues(typeof(BasicParams.SocialNetwork)))
            {
                PlayerPrefs.DeleteKey(SocialKeyPrefix + network);
            }
            PlayerPrefs.Save();
        }
        #endregion

        #region Teldetor
        public static string GetTeldetorLogin()
        {
            return PlayerPrefs.GetString(TeldetorLoginKey, string.Empty);
        }

        public static void SetTeldetorLogin(string login)
        {
            SetString(TeldetorLoginKey, login);
        }

        public static string GetTeldetorToken()
        {
            return PlayerPrefs.GetString(TeldetorTokenKey, string.Empty);
        }

        public static void SetTeldetorToken(string token)
        {
            SetString(TeldetorTokenKey, token);
        }

        public static string GetTeldetorEmail()
        {
            return PlayerPrefs.GetString(TeldetorEmailKey, string.Empty);
        }

        public static void SetTeldetorEmail(string email)
        {
            SetString(TeldetorEmailKey, email);
        }

        public static string GetChatPassword()
        {
            return PlayerPrefs.GetString(ChatPasswordKey, string.Empty);
        }

        public static void SetChatPassword(string password)
        {
            SetString(ChatPasswordKey, password);
        }

        public static bool IsChatHistoryEnabled()
        {
            return PlayerPrefs.GetInt(ChatHistoryKey, 1) == 1;
        }
        #endregion

        #region Settings
        public static int GetPlaySpeed()
        {
            return PlayerPrefs.GetInt(PlaySpeedKey, 0);
        }

        public static void SetPlaySpeed(int speed)
        {
            SetInt(PlaySpeedKey, speed);
        }

        public static bool GetAutoCast()
        {
            return PlayerPrefs.GetInt(AutoCastKey, 0) == 1;
        }

        public static void SetAutoCast(bool autoCast)
        {
            SetInt(AutoCastKey, autoCast ? 1 : 0);
        }

        public static bool GetAnimations()
        {
            return PlayerPrefs.GetInt(AnimationsKey, 1) == 1;
        }

        public static void SetAnimations(bool animations)
        {
            SetInt(AnimationsKey, animations ? 1 : 0);
        }

        public static bool GetHighQuality()
        {
            return PlayerPrefs.GetInt(HighQualityKey, 1) == 1;
        }

        public static void SetHighQuality(bool high)
        {
            SetInt(HighQualityKey, high ? 1 : 0);
        }

        public static float GetSoundsVolume()
        {
            return PlayerPrefs.GetFloat(SoundsVolumeKey, 1f);
        }

        public static void SetSoundsVolume(float volume)
        {
            PlayerPrefs.SetFloat(SoundsVolumeKey, volume);
            PlayerPrefs.Save();
        }

        public static float GetMusicVolume()
        {
            return PlayerPrefs.GetFloat(MusicVolumeKey, 1f);
        }

        public static void SetMusicVolume(float volume)
        {
            PlayerPrefs.SetFloat(MusicVolumeKey, volume);
            PlayerPrefs.Save();
        }

        public static SystemLanguage GetLanguage()
        {
            return (SystemLanguage)PlayerPrefs.GetInt(LanguageKey, (int)SystemLanguage.English);
        }

        public static void SetLanguage(SystemLanguage language)
        {
            SetInt(LanguageKey, (int)language);
        }

        public static string GetLanguageShort()
        {
            return LocalizeHelper.GetLanguageShort(GetLanguage());
        }
        #endregion

        private static void SetString(string key, string value)
        {
            if (value == null)
            {
                PlayerPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
            PlayerPrefs.Save();
        }

        private static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }
    }
}
