using UnityEngine;
using UnityEngine.Events;
using Game.Social;

namespace Game.GameCenter
{
    public abstract class GameCenter
    {
        public class TokenMeta
        {
            public TokenMeta(string id, string token)
            {
                Id = id;
                Token = token;
            }

            public string Id { get; private set; }
            public string Token { get; private set; }
        }

        private const string ShownKey = "GC_Shown";
        private const string ShownWithSuccessKey = "GC_ShownWithSuccess";
        private const string RegisteredSuccessfullyKey = "GC_RegisteredSuccessfully";

        private static GameCenter m_Instance;

        public static GameCenter Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Game.Android.GPG();
                }
                return m_Instance;
            }
        }

        protected ILeaderboardManager m_LeaderboardManager;

        public abstract GameCenter Init();
        public abstract GameCenter SignIn();
        public abstract GameCenter SignIn(UnityAction<bool> signResult);
        public abstract void GetToken(UnityAction<TokenMeta> callBack);
        public abstract string GetUserId();
        public abstract string GetLogin();
        public abstract bool IsLoggedIn();
        public abstract void SignOut();
        public abstract void Logout();

        public ILeaderboardManager GetLeaderboardManager()
        {
            return m_LeaderboardManager;
        }

        public void Shown(bool shown)
        {
            SetFlag(ShownKey, shown);
        }

        public bool WasShown()
        {
            return GetFlag(ShownKey);
        }

        public void ShownWithSuccess(bool success)
        {
            SetFlag(ShownWithSuccessKey, success);
        }

        public bool WasShownWithSuccess()
        {
            return GetFlag(ShownWithSuccessKey);
        }

        public void RegisteredSuccessfully(bool success)
        {
            SetFlag(RegisteredSuccessfullyKey, success);
        }

        public bool WasRegisteredSuccessfully()
        {
            return GetFlag(RegisteredSuccessfullyKey);
        }

        private static void SetFlag(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        private static bool GetFlag(string key)
        {
            return PlayerPrefs.GetInt(key, 0) == 1;
        }
    }
}
