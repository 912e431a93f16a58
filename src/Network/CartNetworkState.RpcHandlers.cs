using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    [RequireComponent(typeof(NetworkObject))]
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        /// <summary>
        /// Reports this class's own name so the type name Netcode records for it stays correct when
        /// the class is sealed and partial.
        /// </summary>
        protected internal override string __getTypeName() => nameof(CartNetworkState);

        /// <summary>
        /// Server-side entry for RequestCancelHorseQaRpc. Drops the message when no NetworkManager
        /// is listening, so nothing runs during shutdown or before start.
        /// </summary>
        static void __rpc_handler_258065091(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong cartIndex;
            // The read order and encoding must match how the sender wrote the arguments. Here that
            // is a single bit-packed ulong.
            ByteUnpacker.ReadValueBitPacked(reader, out cartIndex);
            var rpcDelivery = rpcParams.Ext;
            // The exec stage is set to Server only around the call. This lets the RPC method run
            // its body instead of sending the message again, and it is reset to None afterwards.
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCancelHorseQaRpc(cartIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestDepositRpc. The payload is resourceKind (byte), cartIndex
        /// (byte) and amount (bit-packed int), read in that exact order.
        /// </summary>
        static void __rpc_handler_3761240562(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            reader.ReadValueSafe(out byte resourceKind, default(FastBufferWriter.ForPrimitives));
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            // Amount arrives unchecked as any int, including zero or negative values, so any range
            // check happens in RequestDepositRpc.
            ByteUnpacker.ReadValueBitPacked(reader, out int amount);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestDepositRpc(resourceKind, cartIndex, amount, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Like the deposit handler, but a bit-packed objectId comes before the other fields.
        /// Reordering these reads would shift every later field.
        /// </summary>
        static void __rpc_handler_247747556(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong objectId;
            ByteUnpacker.ReadValueBitPacked(reader, out objectId);
            reader.ReadValueSafe(out byte resourceKind, default(FastBufferWriter.ForPrimitives));
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            ByteUnpacker.ReadValueBitPacked(reader, out int amount);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestDepositQaRpc(objectId, resourceKind, cartIndex, amount, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestTakeOutputRpc. The only payload is the cart index as one
        /// byte, so only indices 0 to 255 can be expressed.
        /// </summary>
        static void __rpc_handler_3487765616(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestTakeOutputRpc(cartIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Same as the take-output handler but starts with a bit-packed objectId. The two reads
        /// must keep this order.
        /// </summary>
        static void __rpc_handler_4129056188(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong objectId;
            ByteUnpacker.ReadValueBitPacked(reader, out objectId);
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestTakeOutputQaRpc(objectId, cartIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestPurchaseUpgradeRpc. Its only argument is upgradeId.
        /// </summary>
        static void __rpc_handler_2936574100(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ByteUnpacker.ReadValueBitPacked(reader, out int upgradeId);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestPurchaseUpgradeRpc(upgradeId, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// The four bit-packed fields, targetId, purchaseOrder, objectId and upgradeId, are read in
        /// the order the sender packed them.
        /// </summary>
        static void __rpc_handler_3596809955(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong targetId;
            ByteUnpacker.ReadValueBitPacked(reader, out targetId);
            uint purchaseOrder;
            ByteUnpacker.ReadValueBitPacked(reader, out purchaseOrder);
            ulong objectId;
            ByteUnpacker.ReadValueBitPacked(reader, out objectId);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestPurchaseUpgradeQaRpc(targetId, purchaseOrder, objectId, upgradeId, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// upgradeId is bit-packed, but wantsUpgrade is read as a raw bool. Changing either
        /// encoding on one side only breaks the message.
        /// </summary>
        static void __rpc_handler_1639381438(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ByteUnpacker.ReadValueBitPacked(reader, out int upgradeId);
            reader.ReadValueSafe(out bool wantsUpgrade, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCarryUpgradeRpc(upgradeId, wantsUpgrade, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Reads five fields in order: targetId, requestOrder, objectId, upgradeId, then the
        /// wantsUpgrade bool last.
        /// </summary>
        static void __rpc_handler_4050629813(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong targetId;
            ByteUnpacker.ReadValueBitPacked(reader, out targetId);
            uint requestOrder;
            ByteUnpacker.ReadValueBitPacked(reader, out requestOrder);
            ulong objectId;
            ByteUnpacker.ReadValueBitPacked(reader, out objectId);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            reader.ReadValueSafe(out bool wantsUpgrade, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCarryUpgradeQaRpc(targetId, requestOrder, objectId, upgradeId, wantsUpgrade, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// trackIndex and slotIndex arrive as plain ints with no bounds check here. The called
        /// method has to validate them.
        /// </summary>
        static void __rpc_handler_2867950051(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ByteUnpacker.ReadValueBitPacked(reader, out int upgradeId);
            ByteUnpacker.ReadValueBitPacked(reader, out int trackIndex);
            ByteUnpacker.ReadValueBitPacked(reader, out int slotIndex);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestAttachUpgradeRpc(upgradeId, trackIndex, slotIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Reads six fields in a fixed order: targetId, attachOrder, objectId, upgradeId,
        /// trackIndex, slotIndex.
        /// </summary>
        static void __rpc_handler_3311300057(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong targetId;
            ByteUnpacker.ReadValueBitPacked(reader, out targetId);
            uint attachOrder;
            ByteUnpacker.ReadValueBitPacked(reader, out attachOrder);
            ulong objectId;
            ByteUnpacker.ReadValueBitPacked(reader, out objectId);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            int trackIndex;
            ByteUnpacker.ReadValueBitPacked(reader, out trackIndex);
            int slotIndex;
            ByteUnpacker.ReadValueBitPacked(reader, out slotIndex);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestAttachUpgradeQaRpc(targetId, attachOrder, objectId, upgradeId, trackIndex, slotIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }
}
