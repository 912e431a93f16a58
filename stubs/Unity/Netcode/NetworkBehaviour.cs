// Stand-in for Netcode's NetworkBehaviour: answers the network state of its NetworkObject and receives the spawn, despawn and ownership callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] private NetworkObject networkObject;
        [NonSerialized] private List<NetworkVariableBase> networkVariables;

        public NetworkObject NetworkObject
        {
            get
            {
                if (networkObject == null) networkObject = GetComponentInParent<NetworkObject>(true);
                return networkObject;
            }
        }

        public NetworkManager NetworkManager
        {
            get
            {
                var owner = NetworkObject;
                return owner != null ? owner.NetworkManager : NetworkManager.Singleton;
            }
        }

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsSpawned && NetworkObject.IsOwner;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;
        public ulong NetworkObjectId => NetworkObject != null ? NetworkObject.NetworkObjectId : 0;

        public RpcTarget RpcTarget => new RpcTarget(NetworkManager);

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnGainedOwnership() { }
        public virtual void OnLostOwnership() { }
        public virtual void OnNetworkObjectParentChanged(NetworkObject parentNetworkObject) { }
        protected virtual void OnNetworkPostSpawn() { }
        protected virtual void OnOwnershipChanged(ulong previous, ulong current) { }

        public virtual void OnDestroy()
        {
            if (networkVariables == null) return;
            foreach (var variable in networkVariables) variable.Dispose();
            networkVariables = null;
        }

        /// <summary>
        /// Here OnNetworkPostSpawn follows this behaviour's own OnNetworkSpawn at once. Netcode
        /// calls it only after every NetworkBehaviour on the NetworkObject has run OnNetworkSpawn.
        /// </summary>
        internal void InternalSpawn()
        {
            networkObject = null;
            InitializeVariables();
            OnNetworkSpawn();
            OnNetworkPostSpawn();
        }

        internal void InternalDespawn()
        {
            OnNetworkDespawn();
        }

        internal void InternalOwnershipChanging() { }

        internal void OnOwnershipChangedInternal(ulong previous, ulong current) => OnOwnershipChanged(previous, current);

        private void InitializeVariables()
        {
            if (networkVariables != null) return;
            networkVariables = new List<NetworkVariableBase>();
            for (var type = GetType(); type != null && type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(NetworkVariableBase).IsAssignableFrom(field.FieldType)) continue;
                    if (field.GetValue(this) is NetworkVariableBase variable)
                    {
                        variable.Name = field.Name;
                        variable.Initialize(this);
                        networkVariables.Add(variable);
                    }
                }
            }
        }

        protected virtual void OnSynchronize<T>(ref BufferSerializer<T> serializer) where T : IReaderWriter { }
    }
}
