// Stand-in for Unity Transport: UnityTransport names the endpoint (address:port, or a Relay allocation) that in-process Netcode sessions listen on and reach.
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Unity.Netcode;
using Unity.Networking.Transport;
using Unity.Networking.Transport.Relay;
using UnityEngine;

namespace Unity.Networking.Transport
{
    public enum NetworkFamily
    {
        Invalid,
        Ipv4,
        Ipv6
    }

    public struct NetworkEndpoint : IEquatable<NetworkEndpoint>
    {
        private string address;

        public ushort Port { get; private set; }
        public NetworkFamily Family { get; private set; }
        public string Address => address == null ? string.Empty : address + ":" + Port;
        internal string Host => address ?? string.Empty;
        public bool IsValid => Family != NetworkFamily.Invalid;
        public bool IsAny => address == "0.0.0.0" || address == "::";
        public bool IsLoopback => address != null && IPAddress.TryParse(address, out var ip) && IPAddress.IsLoopback(ip);

        public static NetworkEndpoint AnyIpv4 => Parse("0.0.0.0", 0);
        public static NetworkEndpoint LoopbackIpv4 => Parse("127.0.0.1", 0);
        public static NetworkEndpoint AnyIpv6 => Parse("::", 0, NetworkFamily.Ipv6);
        public static NetworkEndpoint LoopbackIpv6 => Parse("::1", 0, NetworkFamily.Ipv6);

        public NetworkEndpoint WithPort(ushort port)
        {
            var copy = this;
            copy.Port = port;
            return copy;
        }

        public static bool TryParse(string address, ushort port, out NetworkEndpoint endpoint, NetworkFamily family = NetworkFamily.Ipv4)
        {
            endpoint = default;
            if (string.IsNullOrEmpty(address) || !IPAddress.TryParse(address, out var ip)) return false;
            var actual = ip.AddressFamily == AddressFamily.InterNetworkV6 ? NetworkFamily.Ipv6 : NetworkFamily.Ipv4;
            if (actual != family) return false;
            endpoint = new NetworkEndpoint { address = ip.ToString(), Port = port, Family = actual };
            return true;
        }

        public static NetworkEndpoint Parse(string address, ushort port, NetworkFamily family = NetworkFamily.Ipv4)
        {
            return TryParse(address, port, out var endpoint, family) ? endpoint : default;
        }

        public bool Equals(NetworkEndpoint other) => address == other.address && Port == other.Port && Family == other.Family;
        public override bool Equals(object obj) => obj is NetworkEndpoint other && Equals(other);
        public override int GetHashCode() => (address ?? string.Empty).GetHashCode() ^ Port;
        public static bool operator ==(NetworkEndpoint a, NetworkEndpoint b) => a.Equals(b);
        public static bool operator !=(NetworkEndpoint a, NetworkEndpoint b) => !a.Equals(b);
        public override string ToString() => Address;
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        public RelayServerData(string host, ushort port, byte[] allocationId, byte[] connectionData, byte[] hostConnectionData,
            byte[] key, bool isSecure, bool isWebSocket = false)
        {
            Host = host;
            Port = port;
            AllocationId = allocationId;
            ConnectionData = connectionData;
            HostConnectionData = hostConnectionData;
            HMACKey = key;
            IsSecure = isSecure;
            IsWebSocket = isWebSocket;
        }

        public string Host { get; }
        public ushort Port { get; }
        public byte[] AllocationId { get; }
        public byte[] ConnectionData { get; }
        public byte[] HostConnectionData { get; }
        public byte[] HMACKey { get; }
        public bool IsSecure { get; }
        public bool IsWebSocket { get; }
        public NetworkEndpoint Endpoint => NetworkEndpoint.TryParse(Host, Port, out var endpoint) ? endpoint : default;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        public enum ProtocolType
        {
            UnityTransport,
            RelayUnityTransport
        }

        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
            public string ServerListenAddress;

            public NetworkEndpoint ServerEndPoint => NetworkEndpoint.Parse(Address, Port);
            public NetworkEndpoint ListenEndPoint => NetworkEndpoint.Parse(string.IsNullOrEmpty(ServerListenAddress) ? Address : ServerListenAddress, Port);
        }

        public const int InitialMaxPacketQueueSize = 128;
        public const int InitialMaxPayloadSize = 6 * 1024;

        [SerializeField] private ProtocolType m_ProtocolType;
        public int MaxPacketQueueSize = InitialMaxPacketQueueSize;
        public int MaxPayloadSize = InitialMaxPayloadSize;
        public int HeartbeatTimeoutMS = 500;
        public int ConnectTimeoutMS = 1000;
        public int MaxConnectAttempts = 60;
        public int DisconnectTimeoutMS = 30000;
        public bool UseWebSockets;
        public bool UseEncryption;
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777, ServerListenAddress = string.Empty };

        [NonSerialized] private bool hasRelayData;
        [NonSerialized] private RelayServerData relayData;

        public ProtocolType Protocol => m_ProtocolType;

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            ConnectionData = new ConnectionAddressData
            {
                Address = ipv4Address,
                Port = port,
                ServerListenAddress = listenAddress ?? ConnectionData.ServerListenAddress
            };
            SetProtocol(ProtocolType.UnityTransport);
        }

        public void SetConnectionData(NetworkEndpoint endPoint, NetworkEndpoint listenEndPoint = default)
        {
            SetConnectionData(endPoint.Host, endPoint.Port, listenEndPoint.IsValid ? listenEndPoint.Host : null);
        }

        public void SetRelayServerData(RelayServerData serverData)
        {
            relayData = serverData;
            hasRelayData = true;
            SetProtocol(ProtocolType.RelayUnityTransport);
        }

        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, bool isSecure = false)
        {
            SetRelayServerData(new RelayServerData(ipAddress, port, allocationIdBytes, connectionData, connectionData, key, isSecure, UseWebSockets));
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure = false)
        {
            SetRelayServerData(new RelayServerData(ipAddress, port, allocationIdBytes, connectionData, hostConnectionData, key, isSecure, UseWebSockets));
        }

        public void SetProtocol(ProtocolType inProtocol)
        {
            m_ProtocolType = inProtocol;
        }

        internal string DescribeEndpoint()
        {
            if (m_ProtocolType == ProtocolType.RelayUnityTransport) return "the Relay allocation";
            return ConnectionData.Address + ":" + ConnectionData.Port;
        }

        internal override string ListenEndpoint(out string error)
        {
            error = null;
            if (m_ProtocolType == ProtocolType.RelayUnityTransport)
            {
                if (!hasRelayData || relayData.HostConnectionData == null || relayData.AllocationId == null)
                {
                    error = "Relay server data is not set.";
                    return null;
                }
                return RelayKey(relayData.HostConnectionData);
            }
            var listen = string.IsNullOrEmpty(ConnectionData.ServerListenAddress) ? ConnectionData.Address : ConnectionData.ServerListenAddress;
            if (string.IsNullOrEmpty(listen) || !IPAddress.TryParse(listen, out _))
            {
                error = "Invalid network listen address " + listen + ".";
                return null;
            }
            return "udp:" + ConnectionData.Port + "|" + listen;
        }

        internal override bool Reaches(string listenEndpoint)
        {
            if (m_ProtocolType == ProtocolType.RelayUnityTransport)
                return hasRelayData && relayData.HostConnectionData != null && listenEndpoint == RelayKey(relayData.HostConnectionData);
            if (!listenEndpoint.StartsWith("udp:", StringComparison.Ordinal)) return false;
            int bar = listenEndpoint.IndexOf('|');
            if (bar < 0 || listenEndpoint.Substring(4, bar - 4) != ConnectionData.Port.ToString()) return false;
            return Accepts(listenEndpoint.Substring(bar + 1), ConnectionData.Address);
        }

        private static string RelayKey(byte[] hostConnectionData) => "relay:" + Convert.ToBase64String(hostConnectionData);

        // A listener on a wildcard address is reached through loopback or any address of this machine;
        // a listener on one address is reached through that address (or loopback for loopback).
        private static bool Accepts(string listenAddress, string clientAddress)
        {
            if (string.IsNullOrEmpty(clientAddress)) return false;
            IPAddress client;
            if (clientAddress == "localhost") client = IPAddress.Loopback;
            else if (!IPAddress.TryParse(clientAddress, out client)) return false;
            if (!IPAddress.TryParse(listenAddress, out var listen)) return false;
            if (listen.Equals(IPAddress.Any) || listen.Equals(IPAddress.IPv6Any))
                return IPAddress.IsLoopback(client) || IsLocalAddress(client);
            if (IPAddress.IsLoopback(listen)) return IPAddress.IsLoopback(client);
            return listen.Equals(client);
        }

        private static bool IsLocalAddress(IPAddress address)
        {
            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                        if (unicast.Address.Equals(address)) return true;
            }
            catch (NetworkInformationException)
            {
            }
            return false;
        }
    }
}
