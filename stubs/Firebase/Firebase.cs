// Stand-in for the Firebase SDK (Firebase, Firebase.Messaging): the dependency check completes at once and messaging only raises what a test feeds it; nothing contacts a server.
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
        public string Token { get; private set; }

        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        // Test hook: delivers a registration token as the messaging service would.
        public static void ReceiveToken(string token)
        {
            TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }
    }
}
