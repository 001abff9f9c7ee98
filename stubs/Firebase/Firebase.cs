// Stand-in for Firebase (app dependency check and Cloud Messaging): not rebuilt. The dependency check answers
// available; no messaging token and no message ever arrive, as nothing is connected.
using System;
using System.Threading.Tasks;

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
        /// <summary>Never raised: no token is handed out here.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>Never raised: no message arrives here.</summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
