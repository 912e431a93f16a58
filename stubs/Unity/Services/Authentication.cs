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
        public string PlayerId => playerId;
        public event Action SignedIn;

        public Task SignInAnonymouslyAsync(SignInOptions options = null)
        {
            if (playerId == null)
            {
                // The id is a random 28-character hex string made locally, and options is ignored.
                playerId = Guid.NewGuid().ToString("N").Substring(0, 28);
                SignedIn?.Invoke();
            }
            return Task.CompletedTask;
        }
    }
}
