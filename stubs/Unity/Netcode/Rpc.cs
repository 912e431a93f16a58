// Stand-in for Netcode's RPC attributes and parameters: without IL post-processing an RPC method simply runs where it is called.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Netcode
{
    public enum SendTo
    {
        Owner,
        NotOwner,
        Server,
        NotServer,
        Me,
        NotMe,
        Everyone,
        ClientsAndHost,
        Authority,
        NotAuthority,
        SpecifiedInParams
    }

    public enum RpcDelivery
    {
        Unreliable,
        Reliable
    }

    public enum RpcInvokePermission
    {
        Everyone,
        Server,
        Owner
    }

    public enum RpcTargetUse
    {
        Temp,
        Persistent
    }

    public enum NetworkDelivery
    {
        Unreliable,
        UnreliableSequenced,
        Reliable,
        ReliableSequenced,
        ReliableFragmentedSequenced
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target) { Target = target; }
        public SendTo Target { get; }
        public RpcDelivery Delivery = RpcDelivery.Reliable;
        public bool RequireOwnership;
        public RpcInvokePermission InvokePermission;
        public bool DeferLocal;
        public bool AllowTargetOverride;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : RpcAttribute
    {
        public ClientRpcAttribute() : base(SendTo.ClientsAndHost) { }
    }

    /// <summary>A chosen set of receivers for an RPC sent with SendTo.SpecifiedInParams.</summary>
    public class BaseRpcTarget
    {
        internal BaseRpcTarget(IReadOnlyList<ulong> clientIds, RpcTargetUse use)
        {
            ClientIds = clientIds;
            Use = use;
        }

        public IReadOnlyList<ulong> ClientIds { get; }
        public RpcTargetUse Use { get; }
    }

    /// <summary>The RpcTarget property of a NetworkBehaviour: builders of receiver sets.</summary>
    public class RpcTarget
    {
        private readonly NetworkManager manager;

        internal RpcTarget(NetworkManager manager) { this.manager = manager; }

        /// <summary>
        /// Every call builds a new target from clientId, stores the use argument without acting on
        /// it, and never uses manager. In Netcode, a Temp target is a reused object that is valid
        /// only until the next such call.
        /// </summary>
        public BaseRpcTarget Single(ulong clientId, RpcTargetUse use) => new BaseRpcTarget(new[] { clientId }, use);
    }

    public struct RpcSendParams
    {
        public BaseRpcTarget Target;
        public bool? LocalDeferMode;
    }

    public struct RpcReceiveParams
    {
        public ulong SenderClientId;
    }

    public struct RpcParams
    {
        public RpcSendParams Send;
        public RpcReceiveParams Receive;

        public static implicit operator RpcParams(BaseRpcTarget target) => new RpcParams { Send = new RpcSendParams { Target = target } };
        public static implicit operator RpcParams(RpcReceiveParams receive) => new RpcParams { Receive = receive };
    }

    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
        public NativeArray<ulong>? TargetClientIdsNativeArray;
    }

    public struct ClientRpcReceiveParams
    {
    }

    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
        public ClientRpcReceiveParams Receive;
    }
}
