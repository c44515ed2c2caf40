// Stand-in for the sign-in SDK (Facebook.Unity): a local login that grants a locally made token and lasts across restarts (kept in PlayerPrefs) until LogOut.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string LoginKey = "fb_login";

        static FB()
        {
            Host.Resetting += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Initialized on the next frame; a login saved by an earlier run comes back.
        public static void Init(Action onInitComplete)
        {
            Host.Log("[Facebook] Init");
            Host.Post(() =>
            {
                IsInitialized = true;
                if (PlayerPrefs.GetInt(LoginKey) == 1)
                {
                    AccessToken.CurrentAccessToken = new AccessToken();
                }
                Host.Log("[Facebook] Initialized, logged in: " + IsLoggedIn);
                onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Host.Log("[Facebook] ActivateApp");
        }

        /// <summary>
        /// Here login always succeeds on the next frame with Error left null, and the permissions
        /// are only logged; the real SDK shows a login dialog whose result can carry an error or a
        /// cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<LoginResult> callback)
        {
            Host.Log("[Facebook] LogInWithReadPermissions " + string.Join(",", permissions));
            Host.Post(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken();
                PlayerPrefs.SetInt(LoginKey, 1);
                Host.Log("[Facebook] Logged in");
                callback(new LoginResult());
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.SetInt(LoginKey, 0);
            Host.Log("[Facebook] LogOut");
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString
        {
            get { return "local-facebook-token"; }
        }

        internal AccessToken()
        {
        }
    }

    public class LoginResult
    {
        public string Error { get; internal set; }
    }
}
