// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in is not rebuilt. Nobody is ever logged in
// (CurrentAccessToken is null) and a login answers cancelled; app events are printed and dropped.
// Utilities.TryGetValue does its real work on the dictionary it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        /// <summary>The token of the logged-in user: none, nobody logs in here.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Login answers cancelled: there is no Facebook sign-in here.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null)
            {
                callback(new CancelledLoginResult());
            }
        }

        public static void LogOut()
        {
        }

        /// <summary>App events are printed and dropped.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[Facebook stand-in] app event " + logEvent + " dropped");
        }

        private class CancelledLoginResult : ILoginResult
        {
            public string Error
            {
                get { return null; }
            }

            public bool Cancelled
            {
                get { return true; }
            }

            public string RawResult
            {
                get { return "{\"cancelled\":true}"; }
            }

            public AccessToken AccessToken
            {
                get { return null; }
            }
        }
    }

    public static class Utilities
    {
        /// <summary>Reads dictionary[key] into value when it is there and of type T; otherwise value is default and false returned.</summary>
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && key != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
