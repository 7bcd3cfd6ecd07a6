// Stand-in for the Facebook SDK for Unity: init and login answer a frame later; login hands out a fresh token.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public class AccessToken
    {
        private static AccessToken _current;

        public static AccessToken CurrentAccessToken => _current;
        public string TokenString { get; private set; }

        internal static void Set(string token)
        {
            _current = new AccessToken { TokenString = token };
        }
    }

    public sealed class FB
    {
        // Stand-in only: the next login is cancelled by the player; AppActivated is set by ActivateApp after Init.
        public static bool CancelNextLogin;
        public static bool AppActivated;

        private static bool _initialized;
        private static bool _loggedIn;

        public static bool IsInitialized => _initialized;
        public static bool IsLoggedIn => _loggedIn;

        private class LoginResult : ILoginResult
        {
            public bool Cancelled { get; set; }
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            Engine.Later(() =>
            {
                _initialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            if (!_initialized)
            {
                Debug.LogError("FB.ActivateApp called before FB.Init");
                return;
            }
            AppActivated = true;
            Debug.Log("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // The permissions are ignored and no dialog appears here; unless CancelNextLogin was
            // set, login always succeeds with a fresh random token, unlike the Facebook SDK, which
            // asks the player.
            bool cancel = CancelNextLogin;
            CancelNextLogin = false;
            Engine.Later(() =>
            {
                if (cancel)
                {
                    callback?.Invoke(new LoginResult { Cancelled = true, RawResult = "{\"cancelled\":true}" });
                    return;
                }
                AccessToken.Set(Guid.NewGuid().ToString("N"));
                _loggedIn = true;
                callback?.Invoke(new LoginResult { RawResult = "{\"access_token\":\"" + AccessToken.CurrentAccessToken.TokenString + "\"}" });
            });
        }
    }
}
