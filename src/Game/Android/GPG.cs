using UnityEngine;
using UnityEngine.Events;

#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
using GooglePlayGames;
using GooglePlayGames.BasicApi;
#endif

namespace Game.Android
{
    public class GPG : Game.GameCenter.GameCenter
    {
        public GPG()
        {
            m_LeaderboardManager = new LeaderboardManager();
        }

        public override Game.GameCenter.GameCenter Init()
        {
            #if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .RequestEmail()
                .RequestServerAuthCode(false)
                .RequestIdToken()
                .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true; // Adding Logs
            PlayGamesPlatform.Activate();
#endif

            return this;
        }

        public override void GetToken(UnityAction<TokenMeta> callBack)
        {
            #if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            if (PlayGamesPlatform.Instance.IsAuthenticated()) {
                //获取验证码
                string code1 = PlayGamesPlatform.Instance.GetServerAuthCode();
                UnityEngine.Debug.Log("code1 present: " + !string.IsNullOrEmpty(code1));
                if (string.IsNullOrEmpty(code1)) {
                    PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, s => {
                        UnityEngine.Debug.Log("code2 present: " + !string.IsNullOrEmpty(s));
                        UnityEngine.Debug.Log("idToken2 present: " + !string.IsNullOrEmpty(PlayGamesPlatform.Instance.GetIdToken()));
                        if (callBack != null) {
                            callBack.Invoke(new TokenMeta(PlayGamesPlatform.Instance.GetUserId(), s));
                        }
                    });
                } else {
                    if (callBack != null) {
                        callBack.Invoke(new TokenMeta(PlayGamesPlatform.Instance.GetUserId(), code1));
                    }
                }
            } else {
                if (callBack != null)
                {
                    callBack.Invoke(null);
                }
            }
            #endif
        }

        public override string GetUserId()
        {
            #if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                return null;
            }
            return PlayGamesPlatform.Instance.GetUserId();
#else
            return null;
#endif
        }

        public override void SignOut()
        {
#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                PlayGamesPlatform.Instance.SignOut();
            }
            #endif
            Shown(false);
            ShownWithSuccess(false);
            RegisteredSuccessfully(false);
        }

        public override void Logout()
        {
            #if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            if (IsLoggedIn())
            {
                PlayGamesPlatform.Instance.SignOut();
            }
            #endif
            Shown(false);
            ShownWithSuccess(false);
            RegisteredSuccessfully(false);
        }

        public override string GetLogin()
        {
#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            return IsLoggedIn() ? PlayGamesPlatform.Instance.GetUserDisplayName() : null;
#else
            return null;
#endif
        }

        public override bool IsLoggedIn()
        {
            #if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
              return PlayGamesPlatform.Instance.IsAuthenticated();
#else
            return false;
#endif
        }

        public override Game.GameCenter.GameCenter SignIn(UnityAction<bool> signResult)
        {
#if (UNITY_ANDROID && !UNITY_EDITOR && USE_GOOGLE_SERVICES) || (USE_GOOGLE_SERVICES)
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                //全新登录
                PlayGamesPlatform.Instance.Authenticate(success => {
                    Shown(true);
                    signResult.Invoke(success);
                    if (success) {
                        ShownWithSuccess(true);
                        GetToken(null);
                    } else {
                        UnityEngine.Debug.LogError("can't auth");
                    }
                });
            } else {
                signResult.Invoke(true);
            }
            #endif
            return this;
        }

        public override Game.GameCenter.GameCenter SignIn()
        {
            return SignIn(success => {
                UnityEngine.Debug.Log("SignIn token: " + success);
            });
        }
    }
}
