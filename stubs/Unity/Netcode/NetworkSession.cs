// Stand-in for Netcode's connection layer: the in-process registry of listening servers and the state a session's managers share.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    internal sealed class NetworkSession
    {
        private static readonly Dictionary<string, NetworkSession> Listening = new Dictionary<string, NetworkSession>();

        public readonly NetworkManager Server;
        public readonly string Endpoint;
        public readonly Dictionary<ulong, NetworkClient> Clients = new Dictionary<ulong, NetworkClient>();
        public readonly Dictionary<ulong, NetworkManager> Members = new Dictionary<ulong, NetworkManager>();
        public readonly Dictionary<ulong, NetworkObject> Spawned = new Dictionary<ulong, NetworkObject>();
        private readonly double startedAt;
        private ulong nextClientId = 1;
        private ulong nextObjectId = 1;

        private NetworkSession(NetworkManager server, string endpoint)
        {
            Server = server;
            Endpoint = endpoint;
            startedAt = Time.unscaledTimeAsDouble;
        }

        public double Elapsed => Time.unscaledTimeAsDouble - startedAt;

        public static bool TryOpen(string endpoint, NetworkManager server, out NetworkSession session)
        {
            lock (Listening)
            {
                string port = endpoint.Split('|')[0];
                foreach (var pair in Listening)
                {
                    if (pair.Key.Split('|')[0] == port && pair.Value.Server != null && pair.Value.Server.IsListening)
                    {
                        session = null;
                        return false;
                    }
                }
                session = new NetworkSession(server, endpoint);
                Listening[endpoint] = session;
                return true;
            }
        }

        public static NetworkSession Find(NetworkTransport transport)
        {
            lock (Listening)
            {
                foreach (var pair in Listening)
                {
                    if (transport.Reaches(pair.Key)) return pair.Value;
                }
                return null;
            }
        }

        public void Close()
        {
            lock (Listening)
            {
                if (Listening.TryGetValue(Endpoint, out var existing) && existing == this) Listening.Remove(Endpoint);
            }
        }

        public ulong ReserveClientId() => nextClientId++;
        public ulong ReserveObjectId() => nextObjectId++;

        public NetworkManager MemberFor(ulong clientId) => Members.TryGetValue(clientId, out var member) ? member : null;
    }

    public class NetworkSpawnManager
    {
        private static readonly Dictionary<ulong, NetworkObject> None = new Dictionary<ulong, NetworkObject>();

        internal NetworkSpawnManager(NetworkManager manager)
        {
            NetworkManager = manager;
        }

        public NetworkManager NetworkManager { get; }

        public Dictionary<ulong, NetworkObject> SpawnedObjects => NetworkManager.Session != null ? NetworkManager.Session.Spawned : None;

        public NetworkObject GetPlayerNetworkObject(ulong clientId)
        {
            var session = NetworkManager.Session;
            if (session == null || !session.Clients.TryGetValue(clientId, out var client)) return null;
            return client.PlayerObject;
        }

        public NetworkObject GetLocalPlayerObject() => GetPlayerNetworkObject(NetworkManager.LocalClientId);

        /// <summary>Spawns the not yet spawned NetworkObjects of the loaded scenes (or of one scene), as in-scene objects.</summary>
        internal void SpawnSceneObjects(string sceneName)
        {
            if (!NetworkManager.IsServer) return;
            foreach (var networkObject in UnityEngine.Object.FindObjectsByType<NetworkObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (networkObject == null || networkObject.IsSpawned) continue;
                if (sceneName != null && networkObject.gameObject.scene.name != sceneName) continue;
                networkObject.IsSceneObject = true;
                networkObject.Spawn(NetworkManager, NetworkManager.ServerClientId, true, false);
            }
        }

        /// <summary>
        /// forceOverride is ignored and the prefab is instantiated as given, whereas Netcode
        /// applies the network prefab overrides registered for it.
        /// </summary>
        public NetworkObject InstantiateAndSpawn(NetworkObject networkPrefab, ulong ownerClientId = NetworkManager.ServerClientId,
            bool destroyWithScene = false, bool isPlayerObject = false, bool forceOverride = false,
            Vector3 position = default, Quaternion rotation = default)
        {
            if (networkPrefab == null) throw new ArgumentNullException(nameof(networkPrefab));
            if (!NetworkManager.IsServer)
            {
                Debug.LogError("[Netcode] Only server can spawn NetworkObjects");
                return null;
            }
            if (NetworkManager.ShutdownInProgress) return null;
            var instance = UnityEngine.Object.Instantiate(networkPrefab, position, rotation);
            instance.Spawn(NetworkManager, ownerClientId, destroyWithScene, isPlayerObject);
            return instance;
        }
    }

    public class CustomMessagingManager
    {
        public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);
        public delegate void UnnamedMessageDelegate(ulong clientId, FastBufferReader reader);

        /// <summary>
        /// Nothing in this stub raises this event, and there is no way to send unnamed messages,
        /// unlike Netcode, where it fires for each unnamed message received.
        /// </summary>
        public event UnnamedMessageDelegate OnUnnamedMessage;

        private readonly NetworkManager manager;
        private readonly Dictionary<string, HandleNamedMessageDelegate> handlers = new Dictionary<string, HandleNamedMessageDelegate>();

        internal CustomMessagingManager(NetworkManager manager)
        {
            this.manager = manager;
        }

        public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate callback)
        {
            handlers[name] = callback;
        }

        public void UnregisterNamedMessageHandler(string name)
        {
            handlers.Remove(name);
        }

        /// <summary>
        /// The delivery mode is ignored here: the bytes are queued to the target manager in the
        /// same process, while Netcode sends them over its transport with the chosen reliability.
        /// </summary>
        public void SendNamedMessage(string messageName, ulong clientId, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            Deliver(messageName, clientId, messageStream.ToArray());
        }

        public void SendNamedMessage(string messageName, IReadOnlyList<ulong> clientIds, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            if (clientIds == null) throw new ArgumentNullException(nameof(clientIds), "You must pass in a valid clientId list");
            if (!manager.IsServer) throw new NotServerException("Clients may not send messages to multiple clients.");
            var bytes = messageStream.ToArray();
            foreach (var clientId in clientIds) Deliver(messageName, clientId, bytes);
        }

        private void Deliver(string messageName, ulong clientId, byte[] bytes)
        {
            var session = manager.Session;
            if (!manager.IsListening || session == null) return;
            var target = session.MemberFor(clientId);
            if (target == null) return;
            var sender = manager.LocalClientId;
            target.Post(() =>
            {
                if (target.Session != session || target.CustomMessagingManager == null) return;
                target.CustomMessagingManager.Receive(messageName, sender, bytes);
            });
        }

        private void Receive(string messageName, ulong sender, byte[] bytes)
        {
            if (!handlers.TryGetValue(messageName, out var handler) || handler == null) return;
            using (var reader = new FastBufferReader(bytes, Unity.Collections.Allocator.Temp))
            {
                handler(sender, reader);
            }
        }

        internal void Clear()
        {
            handlers.Clear();
            OnUnnamedMessage = null;
        }
    }
}
