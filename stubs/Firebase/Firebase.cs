// Stand-in for Firebase (app dependency check and Cloud Messaging): not rebuilt. The dependency check answers
// available; messaging, initialised when the game first listens for a token, hands each listener a token made
// here (once per run) at the start of the next engine frame, as the service would once it has one; no message
// ever arrives, as nothing is connected.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
    }

    public static class FirebaseMessaging
    {
        private static readonly string sToken = "standin-" + Guid.NewGuid().ToString("N");
        private static EventHandler<TokenReceivedEventArgs> sTokenReceived;

        /// <summary>A listener added is handed the token on the next frame (if it still listens then).</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                sTokenReceived += value;
                EngineLoop.AtFrameStart(() =>
                {
                    if (sTokenReceived != null && Array.IndexOf(sTokenReceived.GetInvocationList(), value) >= 0)
                    {
                        value(null, new TokenReceivedEventArgs(sToken));
                    }
                });
            }
            remove
            {
                sTokenReceived -= value;
            }
        }

        /// <summary>Never raised: no message arrives here.</summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
