/*
 * Session backend for one SessionMode: async host or join-code preparation, keep-alive, and
 * cleanup told whether it hosted.
 */
using System.Threading.Tasks;

namespace CallaDex.Network
{
    public interface ISessionProvider
    {
        SessionMode Mode { get; }

        Task<SessionResult> PrepareHostAsync(int maxPlayers);

        Task<SessionResult> PrepareJoinAsync(string joinCode);

        Task KeepAliveAsync();

        Task CleanupAsync(bool wasHost);
    }
}
