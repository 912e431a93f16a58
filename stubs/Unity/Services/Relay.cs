// Stand-in for Unity Gaming Services Relay: allocations and their join codes live in this process and are found by their codes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public enum RelayExceptionReason
    {
        Unknown = 0,
        InvalidRequest = 15400,
        InvalidArgument = 15401,
        JoinCodeNotFound = 15404,
        AllocationNotFound = 15405
    }

    public class RelayServiceException : Exception
    {
        public RelayServiceException(RelayExceptionReason reason, string message) : base(message) { Reason = reason; }
        public RelayExceptionReason Reason { get; }
    }

    public interface IRelayService
    {
        Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null);
        Task<string> GetJoinCodeAsync(Guid allocationId);
        Task<JoinAllocation> JoinAllocationAsync(string joinCode);
    }

    public sealed class RelayService : IRelayService
    {
        private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private static readonly RelayService instance = new RelayService();
        private readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();
        private readonly Dictionary<string, Allocation> byCode = new Dictionary<string, Allocation>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, string> codes = new Dictionary<Guid, string>();
        private readonly Random random = new Random();

        /// <summary>
        /// Calls here need no prior setup, unlike Unity Relay, whose calls fail until Unity
        /// Services are initialized and the player is signed in.
        /// </summary>
        public static IRelayService Instance => instance;

        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            if (maxConnections < 1 || maxConnections > 100)
                return Task.FromException<Allocation>(new RelayServiceException(RelayExceptionReason.InvalidArgument, "maxConnections must be between 1 and 100."));
            var id = Guid.NewGuid();
            var allocation = new Allocation
            {
                AllocationId = id,
                AllocationIdBytes = id.ToByteArray(),
                ConnectionData = NewBytes(16),
                Key = NewBytes(64),
                Region = region ?? "local",
                MaxConnections = maxConnections,
                ServerEndpoints = Endpoints()
            };
            lock (allocations) allocations[id] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            lock (allocations)
            {
                if (!allocations.TryGetValue(allocationId, out var allocation))
                    return Task.FromException<string>(new RelayServiceException(RelayExceptionReason.AllocationNotFound, "Allocation not found."));
                if (!codes.TryGetValue(allocationId, out var code))
                {
                    do
                    {
                        var chars = new char[6];
                        for (int i = 0; i < chars.Length; i++) chars[i] = CodeAlphabet[random.Next(CodeAlphabet.Length)];
                        code = new string(chars);
                    } while (byCode.ContainsKey(code));
                    codes[allocationId] = code;
                    byCode[code] = allocation;
                }
                return Task.FromResult(code);
            }
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            Allocation host;
            lock (allocations)
            {
                if (string.IsNullOrEmpty(joinCode) || !byCode.TryGetValue(joinCode.Trim(), out host))
                    return Task.FromException<JoinAllocation>(new RelayServiceException(RelayExceptionReason.JoinCodeNotFound, "Join code not found."));
            }
            var id = Guid.NewGuid();
            var joined = new JoinAllocation
            {
                AllocationId = id,
                AllocationIdBytes = id.ToByteArray(),
                ConnectionData = NewBytes(16),
                HostConnectionData = (byte[])host.ConnectionData.Clone(),
                Key = NewBytes(64),
                Region = host.Region,
                ServerEndpoints = Endpoints()
            };
            return Task.FromResult(joined);
        }

        private byte[] NewBytes(int count)
        {
            var bytes = new byte[count];
            lock (random) random.NextBytes(bytes);
            return bytes;
        }

        private static List<RelayServerEndpoint> Endpoints()
        {
            // Every allocation and join in this stub gets loopback endpoints on port 7777, unlike
            // Unity Relay, which hands out the address and port of one of its relay servers.
            return new List<RelayServerEndpoint>
            {
                new RelayServerEndpoint("udp", RelayServerEndpoint.NetworkOptions.Udp, false, false, "127.0.0.1", 7777),
                new RelayServerEndpoint("dtls", RelayServerEndpoint.NetworkOptions.Udp, false, true, "127.0.0.1", 7777),
                new RelayServerEndpoint("wss", RelayServerEndpoint.NetworkOptions.Tcp, true, true, "127.0.0.1", 7777)
            };
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServerEndpoint
    {
        public enum NetworkOptions
        {
            Default,
            Udp,
            Tcp
        }

        public RelayServerEndpoint(string connectionType, NetworkOptions network, bool reliable, bool secure, string host, int port)
        {
            ConnectionType = connectionType;
            Network = network;
            Reliable = reliable;
            Secure = secure;
            Host = host;
            Port = port;
        }

        public string ConnectionType { get; }
        public NetworkOptions Network { get; }
        public bool Reliable { get; }
        public bool Secure { get; }
        public string Host { get; }
        public int Port { get; }
    }

    public class Allocation
    {
        public Guid AllocationId { get; set; }
        public byte[] AllocationIdBytes { get; set; }
        public byte[] ConnectionData { get; set; }
        public byte[] Key { get; set; }
        public string Region { get; set; }
        public int MaxConnections { get; set; }
        public List<RelayServerEndpoint> ServerEndpoints { get; set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; set; }
        public byte[] AllocationIdBytes { get; set; }
        public byte[] ConnectionData { get; set; }
        public byte[] HostConnectionData { get; set; }
        public byte[] Key { get; set; }
        public string Region { get; set; }
        public List<RelayServerEndpoint> ServerEndpoints { get; set; }
    }
}
