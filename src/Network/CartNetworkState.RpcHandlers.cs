/*
 * Server-side decoders for the cart RPCs. Each static handler takes the raw message for a
 * CartNetworkState and drops it when there is no listening NetworkManager. Otherwise it reads the
 * arguments from the FastBufferReader in a fixed order and calls the matching Request…Rpc method,
 * passing on the sender's delivery parameters. Five of the requests come in a plain form and a Qa
 * form, and the Qa payload starts with extra bit-packed fields such as qaEpoch, qaRevision and
 * qaRequest. The only shared state the handlers touch is the target's __rpc_exec_stage, which is
 * Server only while the request method runs and None before and after.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    [RequireComponent(typeof(NetworkObject))]
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        /// <summary>
        /// Returns the class name as a fixed string, and nameof keeps it in step if the class is
        /// renamed.
        /// </summary>
        protected internal override string __getTypeName() => nameof(CartNetworkState);

        /// <summary>
        /// Server-side entry for RequestCancelHorseQaRpc, whose whole payload is one bit-packed
        /// qaEpoch.
        /// </summary>
        static void __rpc_handler_258065091(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            // Casting to object turns the null test into a plain reference check, bypassing
            // Unity's overloaded equality. When the manager is absent or not listening, the
            // message is dropped unread and the request method is never called.
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            // Bit-packed reads use a variable-length encoding, so a small qaEpoch such as 5 takes
            // fewer than the eight bytes of a full ulong, and the sender must pack it the same
            // way.
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            // Ext carries the sender's delivery details and is handed to the request method
            // unchanged.
            var rpcDelivery = rpcParams.Ext;
            // Setting the stage to Server marks the call that follows as the incoming execution on
            // the receiving side. Every handler follows this same set, call, reset pattern.
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCancelHorseQaRpc(qaEpoch, rpcDelivery);
            // Restoring None once the call returns keeps the Server stage confined to this one
            // dispatch.
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestDepositRpc. The payload is cartIndex (byte), resourceType
        /// (byte) and amount (bit-packed int), read in that exact order.
        /// </summary>
        static void __rpc_handler_3761240562(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            // ReadValueSafe checks that the buffer still holds enough bytes before reading. Each
            // index takes exactly one byte, so cartIndex and resourceType can only be 0 to 255
            // here.
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            reader.ReadValueSafe(out byte resourceType, default(FastBufferWriter.ForPrimitives));
            // amount is a bit-packed signed int, and nothing in this handler limits its range or
            // rejects negative values.
            ByteUnpacker.ReadValueBitPacked(reader, out int amount);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestDepositRpc(cartIndex, resourceType, amount, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Like the deposit handler, but a bit-packed qaEpoch comes before the other fields.
        /// Reordering these reads would shift every later field.
        /// </summary>
        static void __rpc_handler_247747556(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            reader.ReadValueSafe(out byte resourceType, default(FastBufferWriter.ForPrimitives));
            ByteUnpacker.ReadValueBitPacked(reader, out int amount);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestDepositQaRpc(qaEpoch, cartIndex, resourceType, amount, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestTakeOutputRpc, whose whole payload is one raw cartIndex
        /// byte, so only indices 0 to 255 can be named.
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
        /// Same as the take-output handler but starts with a bit-packed qaEpoch. The two reads
        /// must keep this order.
        /// </summary>
        static void __rpc_handler_4129056188(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            reader.ReadValueSafe(out byte cartIndex, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            // The Qa variant adds only qaEpoch in front of the same single-byte cartIndex.
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestTakeOutputQaRpc(qaEpoch, cartIndex, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Server-side entry for RequestPurchaseUpgradeRpc. The payload is a single bit-packed
        /// upgradeId whose size on the wire varies with its value.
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
        /// The four bit-packed fields, qaEpoch, qaRevision, qaRequest and upgradeId, are read in
        /// the order the sender packed them.
        /// </summary>
        static void __rpc_handler_3596809955(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            uint qaRevision;
            // qaRevision is read as a uint while qaEpoch and qaRequest are ulong. Bit-packed reads
            // are typed, so each field's type here has to match the type it was packed with.
            ByteUnpacker.ReadValueBitPacked(reader, out qaRevision);
            ulong qaRequest;
            ByteUnpacker.ReadValueBitPacked(reader, out qaRequest);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestPurchaseUpgradeQaRpc(qaEpoch, qaRevision, qaRequest, upgradeId, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// upgradeId is bit-packed, but returnOnly is read as a raw bool. Changing either
        /// encoding on one side only breaks the message.
        /// </summary>
        static void __rpc_handler_1639381438(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ByteUnpacker.ReadValueBitPacked(reader, out int upgradeId);
            // returnOnly is passed straight through, and this handler does not interpret it.
            reader.ReadValueSafe(out bool returnOnly, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCarryUpgradeRpc(upgradeId, returnOnly, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Reads five fields in order: qaEpoch, qaRevision, qaRequest, upgradeId, then the
        /// returnOnly bool last.
        /// </summary>
        static void __rpc_handler_4050629813(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            uint qaRevision;
            ByteUnpacker.ReadValueBitPacked(reader, out qaRevision);
            ulong qaRequest;
            ByteUnpacker.ReadValueBitPacked(reader, out qaRequest);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            // The fixed-size bool read comes after four variable-length reads, so its position
            // depends on how many bytes those four took.
            reader.ReadValueSafe(out bool returnOnly, default(FastBufferWriter.ForPrimitives));
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestCarryUpgradeQaRpc(qaEpoch, qaRevision, qaRequest, upgradeId, returnOnly, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// cartIndex and side arrive as plain ints with no bounds check here. The called
        /// method has to validate them.
        /// </summary>
        static void __rpc_handler_2867950051(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            // Here cartIndex is a bit-packed int, unlike the single raw byte used by the deposit
            // and take-output messages, so the two encodings are not interchangeable.
            ByteUnpacker.ReadValueBitPacked(reader, out int cartIndex);
            ByteUnpacker.ReadValueBitPacked(reader, out int side);
            ByteUnpacker.ReadValueBitPacked(reader, out int upgradeId);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestAttachUpgradeRpc(cartIndex, side, upgradeId, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        /// <summary>
        /// Reads six fields in a fixed order: qaEpoch, qaRevision, qaRequest, cartIndex,
        /// side, upgradeId.
        /// </summary>
        static void __rpc_handler_3311300057(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager == null || !networkManager.IsListening)
                return;

            ulong qaEpoch;
            ByteUnpacker.ReadValueBitPacked(reader, out qaEpoch);
            uint qaRevision;
            ByteUnpacker.ReadValueBitPacked(reader, out qaRevision);
            ulong qaRequest;
            ByteUnpacker.ReadValueBitPacked(reader, out qaRequest);
            int cartIndex;
            // cartIndex, side and upgradeId use the same bit-packed int encoding as the plain
            // attach handler, placed after the three qa fields.
            ByteUnpacker.ReadValueBitPacked(reader, out cartIndex);
            int side;
            ByteUnpacker.ReadValueBitPacked(reader, out side);
            int upgradeId;
            ByteUnpacker.ReadValueBitPacked(reader, out upgradeId);
            var rpcDelivery = rpcParams.Ext;
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((CartNetworkState)target).RequestAttachUpgradeQaRpc(qaEpoch, qaRevision, qaRequest, cartIndex, side, upgradeId, rpcDelivery);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }
}
