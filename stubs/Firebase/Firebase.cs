// Stand-in for the Firebase SDK (Firebase, Firebase.Messaging): the dependency check completes at once; messaging receives nothing.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
    }

    public sealed class FirebaseApp
    {
        // Every dependency ships with the stand-in, so the check completes at once as available.
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        // No token is ever received: nothing contacts a server.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
