// Stand-in for Netcode's NetworkObject: one object per process registered in its session; spawn, despawn and ownership raise the NetworkBehaviour callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [DisallowMultipleComponent]
    public sealed class NetworkObject : MonoBehaviour
    {
        /// <summary>
        /// These replication flags are kept but change nothing in this stub, whereas Netcode reads
        /// them to decide how the object is synchronized and what happens to it when its owner
        /// leaves.
        /// </summary>
        public bool AlwaysReplicateAsRoot;
        public bool SynchronizeTransform = true;
        public bool ActiveSceneSynchronization;
        public bool SceneMigrationSynchronization = true;
        public bool SpawnWithObservers = true;
        public bool DontDestroyWithOwner;
        public bool AutoObjectParentSync = true;

        /// <summary>
        /// The visibility check is only stored in this stub and never called, so every manager of
        /// the session sees the object; Netcode calls it to decide, client by client, whether the
        /// object is shown to that client.
        /// </summary>
        public Func<ulong, bool> CheckObjectVisibility;

        [NonSerialized] private NetworkManager spawnedBy;
        [NonSerialized] private bool spawned;

        public ulong NetworkObjectId { get; internal set; }
        public ulong OwnerClientId { get; internal set; }
        public bool IsSpawned => spawned;
        public bool IsPlayerObject { get; internal set; }
        public bool? IsSceneObject { get; internal set; }
        public bool DestroyWithScene { get; set; }

        /// <summary>The manager that spawned this object (the server), else the process's singleton.</summary>
        public NetworkManager NetworkManager => spawnedBy != null ? spawnedBy : NetworkManager.Singleton;

        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;

        public void Spawn(bool destroyWithScene = false) => Spawn(ResolveServer(), NetworkManager.ServerClientId, destroyWithScene, false);

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) => Spawn(ResolveServer(), clientId, destroyWithScene, false);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) => Spawn(ResolveServer(), clientId, destroyWithScene, true);

        private NetworkManager ResolveServer()
        {
            var manager = spawnedBy != null ? spawnedBy : NetworkManager.Singleton;
            if (manager != null && !manager.IsServer && manager.Session != null) manager = manager.Session.Server;
            return manager;
        }

        internal void Spawn(NetworkManager manager, ulong ownerClientId, bool destroyWithScene, bool playerObject)
        {
            if (manager == null || !manager.IsListening)
                throw new NotListeningException($"{nameof(NetworkManager)} is not listening, start a server or host before spawning objects");
            if (!manager.IsServer)
                throw new NotServerException($"Only server can spawn {nameof(NetworkObject)}s");
            if (spawned)
                throw new SpawnStateException("Object is already spawned");

            var session = manager.Session;
            spawnedBy = manager;
            NetworkObjectId = session.ReserveObjectId();
            OwnerClientId = ownerClientId;
            DestroyWithScene = destroyWithScene;
            IsPlayerObject = playerObject;
            if (IsSceneObject == null) IsSceneObject = false;
            spawned = true;
            session.Spawned[NetworkObjectId] = this;
            if (playerObject && session.Clients.TryGetValue(ownerClientId, out var client)) client.PlayerObject = this;

            foreach (var behaviour in ChildBehaviours())
            {
                behaviour.InternalSpawn();
            }
        }

        public void Despawn(bool destroy = true)
        {
            if (!spawned)
            {
                Debug.LogError("[Netcode] Object is not spawned!");
                return;
            }
            var manager = spawnedBy;
            if (manager != null && !manager.IsServer && manager.IsListening)
                throw new NotServerException("Only server can despawn objects");
            InternalDespawn();
            if (destroy) Destroy(gameObject);
        }

        internal void InternalDespawn()
        {
            if (!spawned) return;
            var session = spawnedBy != null ? spawnedBy.Session : null;
            foreach (var behaviour in ChildBehaviours())
            {
                behaviour.InternalDespawn();
            }
            spawned = false;
            if (session != null)
            {
                if (session.Spawned.TryGetValue(NetworkObjectId, out var registered) && registered == this) session.Spawned.Remove(NetworkObjectId);
                if (IsPlayerObject && session.Clients.TryGetValue(OwnerClientId, out var client) && client.PlayerObject == this) client.PlayerObject = null;
            }
        }

        public void ChangeOwnership(ulong newOwnerClientId)
        {
            if (!spawned) throw new SpawnStateException("Object is not spawned");
            var manager = spawnedBy;
            if (manager != null && !manager.IsServer) throw new NotServerException("Only the server can change ownership");
            if (OwnerClientId == newOwnerClientId) return;
            var behaviours = ChildBehaviours();
            var previous = OwnerClientId;
            bool wasOwner = IsOwner;
            foreach (var behaviour in behaviours) behaviour.InternalOwnershipChanging();
            OwnerClientId = newOwnerClientId;
            if (IsPlayerObject && manager?.Session != null)
            {
                if (manager.Session.Clients.TryGetValue(previous, out var before) && before.PlayerObject == this) before.PlayerObject = null;
                if (manager.Session.Clients.TryGetValue(newOwnerClientId, out var after)) after.PlayerObject = this;
            }
            foreach (var behaviour in behaviours)
            {
                if (wasOwner && !IsOwner) behaviour.OnLostOwnership();
                if (!wasOwner && IsOwner) behaviour.OnGainedOwnership();
                behaviour.OnOwnershipChangedInternal(previous, newOwnerClientId);
            }
        }

        internal List<NetworkBehaviour> ChildBehaviours()
        {
            var result = new List<NetworkBehaviour>();
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                if (behaviour.GetComponentInParent<NetworkObject>(true) == this) result.Add(behaviour);
            }
            return result;
        }

        private void OnDestroy()
        {
            if (spawned) InternalDespawn();
        }
    }
}
