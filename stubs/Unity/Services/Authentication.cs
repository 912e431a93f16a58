// Stand-in for Unity Gaming Services Authentication: anonymous sign-in succeeds with a player id made in this process.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Authentication
{
    public class SignInOptions
    {
    }

    public interface IAuthenticationService
    {
        bool IsSignedIn { get; }
        string PlayerId { get; }
        Task SignInAnonymouslyAsync(SignInOptions options = null);
    }

    public sealed class AuthenticationService : IAuthenticationService
    {
        private static readonly AuthenticationService instance = new AuthenticationService();
        private string playerId;

        public static IAuthenticationService Instance => instance;

        public bool IsSignedIn => playerId != null;
        public bool IsAuthorized => IsSignedIn;
        public string PlayerId => playerId;
        public string AccessToken => playerId != null ? "local-" + playerId : null;
        public event Action SignedIn;
        public event Action SignedOut;

        public Task SignInAnonymouslyAsync(SignInOptions options = null)
        {
            if (playerId == null)
            {
                playerId = Guid.NewGuid().ToString("N").Substring(0, 28);
                SignedIn?.Invoke();
            }
            return Task.CompletedTask;
        }

        public void SignOut(bool clearCredentials = false)
        {
            if (playerId == null) return;
            playerId = null;
            SignedOut?.Invoke();
        }
    }
}
