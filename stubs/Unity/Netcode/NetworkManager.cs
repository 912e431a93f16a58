// Stand-in for Netcode for GameObjects' NetworkManager: hosts, servers and clients of one process meet through an in-process registry.
//
// The model (plain, no replication):
// - A host or server "listens" on its transport's endpoint: the port (UnityTransport.ConnectionData) or, in Relay mode, its
//   allocation. A client of the same process started on that endpoint joins it on its next Update: the server's approval
//   callback runs with the client's NetworkConfig.ConnectionData; if approved the client gets the next client id (the host is
//   0, clients 1, 2, ...), scene synchronization events fire, the player prefab is spawned if asked, and
//   OnClientConnectedCallback fires on the server and then on the client. A refusal (DisconnectReason = the response's
//   Reason) or no listener on that endpoint (a "[Disconnect Event]..." transport text) gives the client
//   OnClientDisconnectCallback, then it shuts down.
// - Host and clients share one session: a NetworkObject and its NetworkVariables exist once and every manager of the session
//   sees the same SpawnedObjects. A spawned object answers IsServer/IsHost/IsClient from the manager that spawned it (the
//   server) and IsOwner from its OwnerClientId against that manager's LocalClientId; so code running in this process sees
//   the session as the server sees it, and a client-owned object is "not owned" here.
// - As in Netcode, NetworkObjects already active in loaded scenes are spawned (owned by the server) when the server starts,
//   and those of a scene loaded through NetworkSceneManager when that load completes.
// - RPC methods run where they are called (an RpcParams left default reports sender 0, the server); named messages are
//   delivered to the receiving manager on its next Update.
// - Shutdown completes at once (ShutdownInternal); a client told of a kick or of the host's shutdown learns it on its next Update.
using System;
using System.Collections.Generic;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        public static NetworkManager Singleton { get; private set; }

        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;
            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public Vector3? Position;
            public Quaternion? Rotation;
            public bool Pending;
            public string Reason;
        }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public bool RunInBackground = true;
        public LogLevel LogLevel = LogLevel.Normal;

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnServerStarted;
        public event Action<bool> OnServerStopped;
        public event Action OnClientStarted;
        public event Action<bool> OnClientStopped;
        public event Action OnTransportFailure;

        internal NetworkSession Session;
        [NonSerialized] private NetworkSpawnManager spawnManagerInstance;
        [NonSerialized] private Queue<Action> inboxQueue;
        [NonSerialized] private List<PendingApproval> approvals;
        private bool connectPending;
        private bool isServer;
        private bool isClient;
        private bool isConnectedClient;

        private sealed class PendingApproval
        {
            public NetworkManager Client;
            public ConnectionApprovalRequest Request;
            public ConnectionApprovalResponse Response;
        }

        private NetworkSpawnManager spawnManager
        {
            get
            {
                if (spawnManagerInstance == null || spawnManagerInstance.NetworkManager != this) spawnManagerInstance = new NetworkSpawnManager(this);
                return spawnManagerInstance;
            }
        }

        private Queue<Action> inbox => inboxQueue ??= new Queue<Action>();
        private List<PendingApproval> pendingApprovals => approvals ??= new List<PendingApproval>();

        public bool IsServer => isServer;
        public bool IsClient => isClient;
        public bool IsHost => isServer && isClient;
        public bool IsListening { get; private set; }
        public bool ShutdownInProgress { get; private set; }
        public ulong LocalClientId { get; internal set; }
        public string DisconnectReason { get; private set; } = string.Empty;
        public NetworkSpawnManager SpawnManager => spawnManager;
        public NetworkSceneManager SceneManager { get; private set; }
        public CustomMessagingManager CustomMessagingManager { get; private set; }

        public NetworkTime ServerTime => new NetworkTime(NetworkConfig.TickRate, Session != null ? Session.Elapsed : 0d);

        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients
        {
            get
            {
                if (!isServer) throw new NotServerException($"{nameof(ConnectedClients)} should only be accessed on server.");
                return Session.Clients;
            }
        }

        public IReadOnlyList<ulong> ConnectedClientsIds
        {
            get
            {
                if (Session == null || (!isServer && !isConnectedClient)) return Array.Empty<ulong>();
                return new List<ulong>(Session.Clients.Keys);
            }
        }

        public IReadOnlyList<NetworkClient> ConnectedClientsList
        {
            get
            {
                if (!isServer) throw new NotServerException($"{nameof(ConnectedClientsList)} should only be accessed on server.");
                return new List<NetworkClient>(Session.Clients.Values);
            }
        }

        private void Awake()
        {
            if (Singleton == null) Singleton = this;
        }

        private void OnEnable()
        {
            if (Singleton == null) Singleton = this;
        }

        private void OnDestroy()
        {
            if (IsListening) ShutdownInternal();
            if (Singleton == this) Singleton = null;
        }

        public bool StartHost() => StartListening(true);

        private bool StartListening(bool host)
        {
            if (IsListening || ShutdownInProgress)
            {
                Debug.LogWarning("[Netcode] Cannot start " + (host ? "Host" : "Server") + " while an instance is already running");
                return false;
            }
            var transport = ResolveTransport();
            if (transport == null)
            {
                Debug.LogError("[Netcode] No transport has been selected!");
                return false;
            }
            var endpoint = transport.ListenEndpoint(out string error);
            if (endpoint == null || !NetworkSession.TryOpen(endpoint, this, out var session))
            {
                Debug.LogError("[Netcode] Server failed to bind. " + (error ?? "Is this port already in use?"));
                return false;
            }

            Session = session;
            DisconnectReason = string.Empty;
            LocalClientId = ServerClientId;
            isServer = true;
            isClient = host;
            IsListening = true;
            BeginRun();
            spawnManager.SpawnSceneObjects(null);

            if (host)
            {
                var request = new ConnectionApprovalRequest { Payload = NetworkConfig.ConnectionData, ClientNetworkId = ServerClientId };
                var response = RunApproval(request);
                if (response.Pending)
                {
                    pendingApprovals.Add(new PendingApproval { Client = this, Request = request, Response = response });
                }
                else if (!response.Approved)
                {
                    Debug.LogWarning("[Netcode] Host's own connection was not approved: " + response.Reason);
                }
                OnServerStarted?.Invoke();
                OnClientStarted?.Invoke();
                if (!response.Pending && response.Approved) AcceptClient(this, ServerClientId, response);
            }
            else
            {
                OnServerStarted?.Invoke();
            }
            return true;
        }

        public bool StartClient()
        {
            if (IsListening || ShutdownInProgress)
            {
                Debug.LogWarning("[Netcode] Cannot start Client while an instance is already running");
                return false;
            }
            if (ResolveTransport() == null)
            {
                Debug.LogError("[Netcode] No transport has been selected!");
                return false;
            }
            DisconnectReason = string.Empty;
            LocalClientId = 0;
            isServer = false;
            isClient = true;
            IsListening = true;
            connectPending = true;
            BeginRun();
            OnClientStarted?.Invoke();
            return true;
        }

        private void BeginRun()
        {
            CustomMessagingManager = new CustomMessagingManager(this);
            SceneManager = new NetworkSceneManager(this);
        }

        private NetworkTransport ResolveTransport()
        {
            if (NetworkConfig.NetworkTransport == null) NetworkConfig.NetworkTransport = GetComponent<NetworkTransport>();
            return NetworkConfig.NetworkTransport;
        }

        private ConnectionApprovalResponse RunApproval(ConnectionApprovalRequest request)
        {
            var response = new ConnectionApprovalResponse { CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
            {
                ConnectionApprovalCallback(request, response);
            }
            else
            {
                response.Approved = true;
            }
            return response;
        }

        private void Update()
        {
            if (connectPending)
            {
                connectPending = false;
                Connect();
            }
            // In this stub a pending response waits here with no time limit. Netcode drops a
            // connection whose approval is not finished within
            // NetworkConfig.ClientConnectionBufferTimeout seconds.
            for (int i = pendingApprovals.Count - 1; i >= 0; i--)
            {
                var pending = pendingApprovals[i];
                if (pending.Response.Pending) continue;
                pendingApprovals.RemoveAt(i);
                FinishApproval(pending.Client, pending.Request.ClientNetworkId, pending.Response);
            }
            int count = inbox.Count;
            while (count-- > 0 && inbox.Count > 0)
            {
                inbox.Dequeue()();
            }
        }

        internal void Post(Action action)
        {
            inbox.Enqueue(action);
        }

        private void Connect()
        {
            if (!IsListening || isServer) return;
            var transport = ResolveTransport();
            var session = transport != null ? NetworkSession.Find(transport) : null;
            if (session == null || !session.Server.IsListening)
            {
                var where = transport is UnityTransport unity ? unity.DescribeEndpoint() : "the server";
                DisconnectReason = "[Disconnect Event][Client-" + LocalClientId + "] Failed to connect to server: no server is listening at " + where + ".";
                if (transport != null)
                {
                    Debug.LogWarning("[Netcode] Failed to connect to server at " + where + ".");
                }
                OnClientDisconnectCallback?.Invoke(LocalClientId);
                if (IsListening) ShutdownInternal();
                return;
            }
            session.Server.ReceiveConnection(this);
        }

        private void ReceiveConnection(NetworkManager client)
        {
            var request = new ConnectionApprovalRequest
            {
                Payload = client.NetworkConfig.ConnectionData,
                ClientNetworkId = Session.ReserveClientId()
            };
            var response = RunApproval(request);
            if (response.Pending)
            {
                pendingApprovals.Add(new PendingApproval { Client = client, Request = request, Response = response });
                return;
            }
            FinishApproval(client, request.ClientNetworkId, response);
        }

        private void FinishApproval(NetworkManager client, ulong clientId, ConnectionApprovalResponse response)
        {
            if (!IsListening || Session == null) return;
            if (client == this)
            {
                if (response.Approved) AcceptClient(this, ServerClientId, response);
                return;
            }
            if (!client.IsListening || client.isServer) return;
            if (!response.Approved)
            {
                client.DisconnectReason = response.Reason ?? string.Empty;
                client.OnClientDisconnectCallback?.Invoke(client.LocalClientId);
                if (client.IsListening) client.ShutdownInternal();
                return;
            }
            client.Session = Session;
            client.LocalClientId = clientId;
            client.isConnectedClient = true;
            AcceptClient(client, clientId, response);
        }

        private void AcceptClient(NetworkManager member, ulong clientId, ConnectionApprovalResponse response)
        {
            var networkClient = new NetworkClient { ClientId = clientId };
            Session.Clients[clientId] = networkClient;
            Session.Members[clientId] = member;
            if (member == this) isConnectedClient = true;

            if (NetworkConfig.EnableSceneManagement && member != this)
            {
                SceneManager?.RaiseSynchronize(clientId);
                if (member.SceneManager != SceneManager) member.SceneManager?.RaiseSynchronize(clientId);
                SceneManager?.RaiseSynchronizeComplete(clientId);
                if (member.SceneManager != SceneManager) member.SceneManager?.RaiseSynchronizeComplete(clientId);
            }

            if (response.CreatePlayerObject && NetworkConfig.PlayerPrefab != null)
            {
                var prefab = NetworkConfig.PlayerPrefab.GetComponent<NetworkObject>();
                if (prefab != null)
                {
                    var position = response.Position ?? Vector3.zero;
                    var rotation = response.Rotation ?? Quaternion.identity;
                    spawnManager.InstantiateAndSpawn(prefab, clientId, false, true, false, position, rotation);
                }
            }

            OnClientConnectedCallback?.Invoke(clientId);
            if (member != this) member.OnClientConnectedCallback?.Invoke(clientId);
        }

        public void DisconnectClient(ulong clientId, string reason)
        {
            if (!isServer) throw new NotServerException("Only server can disconnect remote clients. Please use `Shutdown()` instead.");
            if (clientId == ServerClientId) return;
            if (Session == null || !Session.Members.TryGetValue(clientId, out var member)) return;
            RemoveClient(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
            member.DisconnectReason = reason ?? string.Empty;
            member.Post(() =>
            {
                if (!member.IsListening || member.isServer) return;
                member.OnClientDisconnectCallback?.Invoke(member.LocalClientId);
                if (member.IsListening) member.ShutdownInternal();
            });
        }

        private void RemoveClient(ulong clientId)
        {
            var member = Session.Members.TryGetValue(clientId, out var m) ? m : null;
            Session.Members.Remove(clientId);
            Session.Clients.Remove(clientId);
            if (member != null && member != this)
            {
                member.isConnectedClient = false;
                member.Session = null;
            }
            foreach (var networkObject in new List<NetworkObject>(Session.Spawned.Values))
            {
                if (networkObject == null || networkObject.OwnerClientId != clientId) continue;
                if (networkObject.IsPlayerObject || !networkObject.DontDestroyWithOwner)
                {
                    networkObject.Despawn(true);
                }
                else
                {
                    networkObject.ChangeOwnership(ServerClientId);
                }
            }
        }

        /// <summary>
        /// This stub ignores discardMessageQueue and finishes the shutdown before this call
        /// returns, OnServerStopped and OnClientStopped included. Netcode instead only starts the
        /// shutdown here, handles or drops queued messages as the flag says, and completes it in a
        /// later network update while ShutdownInProgress stays true.
        /// </summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening && !ShutdownInProgress) return;
            ShutdownInternal();
        }

        private void ShutdownInternal()
        {
            if (!IsListening || ShutdownInProgress) return;
            ShutdownInProgress = true;
            bool wasServer = isServer;
            bool wasClient = isClient;
            bool wasHost = wasServer && wasClient;
            var session = Session;
            try
            {
                connectPending = false;
                pendingApprovals.Clear();
                if (wasServer && session != null)
                {
                    foreach (var pair in new List<KeyValuePair<ulong, NetworkManager>>(session.Members))
                    {
                        var member = pair.Value;
                        if (member == this) continue;
                        member.DisconnectReason = "[Disconnect Event][Client-" + member.LocalClientId + "] Disconnected due to host shutting down.";
                        member.Post(() =>
                        {
                            if (!member.IsListening || member.isServer) return;
                            member.OnClientDisconnectCallback?.Invoke(member.LocalClientId);
                            if (member.IsListening) member.ShutdownInternal();
                        });
                    }
                    foreach (var networkObject in new List<NetworkObject>(session.Spawned.Values))
                    {
                        if (networkObject != null && networkObject.IsSpawned) networkObject.Despawn(networkObject.IsSceneObject != true);
                    }
                    session.Close();
                }
                else if (session != null && isConnectedClient && session.Server.Session == session
                    && session.Members.TryGetValue(LocalClientId, out var me) && me == this)
                {
                    var server = session.Server;
                    var id = LocalClientId;
                    server.RemoveClient(id);
                    server.Post(() => server.OnClientDisconnectCallback?.Invoke(id));
                }

                CustomMessagingManager?.Clear();
                Session = null;
                IsListening = false;
                isServer = false;
                isClient = false;
                isConnectedClient = false;
                SceneManager = null;
                inbox.Clear();
            }
            finally
            {
                ShutdownInProgress = false;
            }
            if (wasServer) OnServerStopped?.Invoke(wasHost);
            if (wasClient) OnClientStopped?.Invoke(wasHost);
        }
    }

    public enum LogLevel
    {
        Developer,
        Normal,
        Error,
        Nothing
    }

    public class NotServerException : Exception
    {
        public NotServerException(string message) : base(message) { }
    }

    public class NotListeningException : Exception
    {
        public NotListeningException(string message) : base(message) { }
    }

    public class SpawnStateException : Exception
    {
        public SpawnStateException(string message) : base(message) { }
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public struct NetworkTime
    {
        private readonly double time;

        public NetworkTime(uint tickRate, double timeSec)
        {
            TickRate = tickRate == 0 ? 30u : tickRate;
            time = timeSec;
        }

        public uint TickRate { get; }
        public double Time => time;
    }

    [Serializable]
    public class NetworkConfig
    {
        public ushort ProtocolVersion;
        public NetworkTransport NetworkTransport;
        public GameObject PlayerPrefab;
        public NetworkPrefabs Prefabs = new NetworkPrefabs();
        public uint TickRate = 30;
        public int ClientConnectionBufferTimeout = 10;
        public bool ConnectionApproval;
        [NonSerialized] public byte[] ConnectionData = Array.Empty<byte>();
        public bool EnableTimeResync;
        public int TimeResyncInterval = 30;
        public bool EnsureNetworkVariableLengthSafety;
        public bool EnableSceneManagement = true;
        public bool ForceSamePrefabs = true;
        public bool RecycleNetworkIds = true;
        public float NetworkIdRecycleDelay = 120f;
        public int LoadSceneTimeOut = 120;
        public float SpawnTimeout = 10f;
        public bool EnableNetworkLogs = true;
    }

    [Serializable]
    public class NetworkPrefab
    {
        public GameObject Prefab;
        public GameObject SourcePrefabToOverride;
        public GameObject OverridingTargetPrefab;
    }

    public class NetworkPrefabsList : ScriptableObject
    {
        public List<NetworkPrefab> PrefabList = new List<NetworkPrefab>();
    }

    [Serializable]
    public class NetworkPrefabs
    {
        public List<NetworkPrefabsList> NetworkPrefabsLists = new List<NetworkPrefabsList>();
        private readonly List<NetworkPrefab> prefabs = new List<NetworkPrefab>();
    }

    /// <summary>Base of the transports a NetworkManager can use; here a transport only names the endpoint of the in-process session.</summary>
    public abstract class NetworkTransport : MonoBehaviour
    {
        /// <summary>The endpoint a server of this transport listens on, or null with a reason.</summary>
        internal abstract string ListenEndpoint(out string error);

        /// <summary>The endpoint a client of this transport reaches, matched against listening endpoints.</summary>
        internal abstract bool Reaches(string listenEndpoint);
    }
}
