/*
 * Pairs an upgrade id with its level as a serializable value whose equality and hash use both
 * fields, so a level change alone makes a different entry.
 */
using System;
using Unity.Netcode;

namespace CallaDex.Network
{
    public struct UpgradeEntry : INetworkSerializable, IEquatable<UpgradeEntry>
    {
        public int UpgradeId;
        public int Level;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Both ints are written in this order, id before level.
            serializer.SerializeValue(ref UpgradeId);
            serializer.SerializeValue(ref Level);
        }

        public bool Equals(UpgradeEntry other)
        {
            return UpgradeId == other.UpgradeId
                && Level     == other.Level;
        }

        public override bool Equals(object obj) => obj is UpgradeEntry other && Equals(other);

        public override int GetHashCode()
        {
            return HashCode.Combine(UpgradeId, Level);
        }
    }
}
