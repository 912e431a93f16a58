/*
 * Value describing one owned cart: its kind, instance id and purchase order, plus equipped,
 * upgrade and pending flags. It serializes its seven fields and compares all of them for equality
 * and hashing.
 */
using System;
using Unity.Netcode;

namespace CallaDex.Network
{
    public struct OwnedCartEntry : INetworkSerializable, IEquatable<OwnedCartEntry>
    {
        public byte  Kind;
        public ulong InstanceId;
        public bool  Equipped;
        public uint  PurchaseOrder;
        public bool  Upgraded;
        public bool  UpgradePending;
        public bool  Pending;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // This order is the wire layout. A new field has to be added here to be replicated,
            // and to Equals and GetHashCode to be seen as a change.
            serializer.SerializeValue(ref Kind);
            serializer.SerializeValue(ref InstanceId);
            serializer.SerializeValue(ref Equipped);
            serializer.SerializeValue(ref PurchaseOrder);
            serializer.SerializeValue(ref Upgraded);
            serializer.SerializeValue(ref UpgradePending);
            serializer.SerializeValue(ref Pending);
        }

        public bool Equals(OwnedCartEntry other)
        {
            return Kind           == other.Kind
                && InstanceId     == other.InstanceId
                && Equipped       == other.Equipped
                && PurchaseOrder  == other.PurchaseOrder
                && Upgraded       == other.Upgraded
                && UpgradePending == other.UpgradePending
                && Pending        == other.Pending;
        }

        public override bool Equals(object obj) => obj is OwnedCartEntry other && Equals(other);

        public override int GetHashCode()
        {
            // Seven values fit within HashCode.Combine's eight-argument limit, so no nesting is
            // needed here.
            return HashCode.Combine(Kind, InstanceId, Equipped, PurchaseOrder, Upgraded, UpgradePending, Pending);
        }
    }
}
