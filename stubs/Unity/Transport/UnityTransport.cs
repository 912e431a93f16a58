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
}

namespace Unity.Networking.Transport.Relay
{
    /// <summary>
    /// Only where this stub parts from the real transport: a client reaches a host here when this
    /// string equals the listener's, and no socket is ever opened. So HeartbeatTimeoutMS,
    /// ConnectTimeoutMS, MaxConnectAttempts, DisconnectTimeoutMS, UseWebSockets and UseEncryption
    /// are never read, while Unity Transport uses them for real connects, retries and timeouts. In
    /// Relay mode this string is built from HostConnectionData, with no Relay server involved.
    /// </summary>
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

        public void SetRelayServerData(RelayServerData serverData)
        {
            relayData = serverData;
            hasRelayData = true;
            SetProtocol(ProtocolType.RelayUnityTransport);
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
            // A wildcard listener is reached here only through loopback or an address of this
            // machine, while a real socket bound to a wildcard address also accepts remote hosts.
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
