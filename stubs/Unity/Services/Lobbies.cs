// Stand-in for Unity Gaming Services Lobbies: lobbies live in this process and are found by id or code; heartbeat, delete and remove-player work on them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public enum LobbyExceptionReason
    {
        UnknownErrorCode = 0,
        BadRequest = 16400,
        Forbidden = 16403,
        EntityNotFound = 16404,
        LobbyNotFound = 16404,
        LobbyFull = 16000,
        LobbyConflict = 16409,
        InvalidJoinCode = 16010,
        NotAuthorized = 16401
    }

    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(LobbyExceptionReason reason, string message) : base(message) { Reason = reason; }
        public LobbyExceptionReason Reason { get; }
    }

    public class CreateLobbyOptions
    {
        public bool? IsPrivate { get; set; }
        public bool? IsLocked { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByCodeOptions
    {
        public Player Player { get; set; }
    }

    public interface ILobbyService
    {
        Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null);
        Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options = null);
        Task SendHeartbeatPingAsync(string lobbyId);
        Task DeleteLobbyAsync(string lobbyId);
        Task RemovePlayerAsync(string lobbyId, string playerId);
    }

    public sealed class LobbyService : ILobbyService
    {
        private const string CodeAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static readonly LobbyService instance = new LobbyService();
        private readonly Dictionary<string, Lobby> lobbies = new Dictionary<string, Lobby>();
        private readonly Random random = new Random();

        public static ILobbyService Instance => instance;

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            if (string.IsNullOrEmpty(lobbyName) || maxPlayers < 1)
                return Fail<Lobby>(LobbyExceptionReason.BadRequest, "A lobby needs a name and at least one seat.");
            // With no player in options, the host is a Player holding only the signed-in id, which
            // is null before any sign-in.
            var host = options?.Player ?? new Player(AuthenticationService.Instance.PlayerId);
            lock (lobbies)
            {
                var lobby = new Lobby
                {
                    Id = Guid.NewGuid().ToString("N"),
                    LobbyCode = NewCode(),
                    Name = lobbyName,
                    MaxPlayers = maxPlayers,
                    IsPrivate = options?.IsPrivate ?? false,
                    IsLocked = options?.IsLocked ?? false,
                    HostId = host.Id,
                    Data = options?.Data != null ? new Dictionary<string, DataObject>(options.Data) : new Dictionary<string, DataObject>(),
                    Players = new List<Player> { host },
                    Created = DateTime.UtcNow,
                    LastUpdated = DateTime.UtcNow
                };
                lobbies[lobby.Id] = lobby;
                return Task.FromResult(lobby.Copy());
            }
        }

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options = null)
        {
            lock (lobbies)
            {
                Lobby found = null;
                foreach (var lobby in lobbies.Values)
                {
                    // The code match ignores case, and IsPrivate is never checked, so a private
                    // lobby can still be joined by its code.
                    if (string.Equals(lobby.LobbyCode, lobbyCode, StringComparison.OrdinalIgnoreCase)) { found = lobby; break; }
                }
                if (found == null) return Fail<Lobby>(LobbyExceptionReason.LobbyNotFound, "No lobby has that code.");
                if (found.IsLocked) return Fail<Lobby>(LobbyExceptionReason.Forbidden, "The lobby is locked.");
                var player = options?.Player ?? new Player(AuthenticationService.Instance.PlayerId);
                if (found.Players.Find(p => p.Id == player.Id) == null)
                {
                    if (found.Players.Count >= found.MaxPlayers) return Fail<Lobby>(LobbyExceptionReason.LobbyFull, "The lobby is full.");
                    found.Players.Add(player);
                    found.LastUpdated = DateTime.UtcNow;
                }
                return Task.FromResult(found.Copy());
            }
        }

        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            lock (lobbies)
            {
                if (lobbyId == null || !lobbies.TryGetValue(lobbyId, out var lobby))
                    return Fail<bool>(LobbyExceptionReason.LobbyNotFound, "Lobby not found.");
                // The heartbeat only refreshes LastUpdated. Nothing here ever expires a lobby,
                // whereas the service drops lobbies whose host stops sending heartbeats.
                lobby.LastUpdated = DateTime.UtcNow;
                return Task.CompletedTask;
            }
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            lock (lobbies)
            {
                // Any caller may delete any lobby; the service allows only the host to delete.
                return lobbyId != null && lobbies.Remove(lobbyId)
                    ? Task.CompletedTask
                    : Fail<bool>(LobbyExceptionReason.LobbyNotFound, "Lobby not found.");
            }
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            lock (lobbies)
            {
                if (lobbyId == null || !lobbies.TryGetValue(lobbyId, out var lobby))
                    return Fail<bool>(LobbyExceptionReason.LobbyNotFound, "Lobby not found.");
                // There is no check on who asks, while the service lets only the player themself
                // or the host remove a player.
                if (lobby.Players.RemoveAll(p => p.Id == playerId) == 0)
                    return Fail<bool>(LobbyExceptionReason.EntityNotFound, "Player not in lobby.");
                lobby.LastUpdated = DateTime.UtcNow;
                return Task.CompletedTask;
            }
        }

        private string NewCode()
        {
            string code;
            do
            {
                var chars = new char[6];
                for (int i = 0; i < chars.Length; i++) chars[i] = CodeAlphabet[random.Next(CodeAlphabet.Length)];
                code = new string(chars);
            } while (Exists(lobbies.Values, code));
            return code;
        }

        private static bool Exists(IEnumerable<Lobby> all, string code)
        {
            foreach (var lobby in all) if (lobby.LobbyCode == code) return true;
            return false;
        }

        private static Task<T> Fail<T>(LobbyExceptionReason reason, string message)
        {
            return Task.FromException<T>(new LobbyServiceException(reason, message));
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public = 1,
            Member = 2,
            Private = 3
        }

        public enum IndexOptions
        {
            S1, S2, S3, S4, S5, N1, N2, N3, N4, N5
        }

        public DataObject(VisibilityOptions visibility, string value = null, IndexOptions index = default)
        {
            Visibility = visibility;
            Value = value;
            Index = index;
        }

        public VisibilityOptions Visibility { get; }
        public string Value { get; }
        public IndexOptions Index { get; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions
        {
            Public = 1,
            Member = 2,
            Private = 3
        }
    }

    public class Player
    {
        public Player(string id = null, Dictionary<string, PlayerDataObject> data = null)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; set; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class Lobby
    {
        public string Id { get; set; }
        public string LobbyCode { get; set; }
        public string Name { get; set; }
        public int MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsLocked { get; set; }
        public string HostId { get; set; }
        public List<Player> Players { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }

        internal Lobby Copy()
        {
            var copy = (Lobby)MemberwiseClone();
            copy.Players = new List<Player>(Players);
            copy.Data = new Dictionary<string, DataObject>(Data);
            return copy;
        }
    }
}
