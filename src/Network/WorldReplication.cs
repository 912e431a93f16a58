/*
 * Picks which world network state replication code should talk to, and defines three value types
 * for road cells, bridge cells and resource nodes that Netcode for GameObjects serializes field by
 * field. Current checks a registered dedicated state first and falls back to the host singleton.
 * Each entry struct's Equals and hash cover every serialized field, so two entries are equal only
 * when everything they replicate matches.
 */
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// Resolves the world network state that replication callers should use,
    /// and holds the replicated per-cell entries (roads, bridges, resource nodes).
    /// </summary>
    public static class WorldReplication
    {
        /// <summary>
        /// Dedicated is a settable static shared by every caller. Current returns it only while
        /// NetworkAuthority.Dedicated reports an active session, so setting it alone does not
        /// switch callers over.
        /// </summary>
        public static IWorldNetworkState Dedicated { get; set; }

        // Returns the dedicated state (when one is registered AND its
        // authority has an active session), otherwise the host's
        // WorldNetworkState, otherwise null (offline / pre-session).
        public static IWorldNetworkState Current
        {
            get
            {
                // Copying the static into a local reads it once, so the null check and the return
                // see the same value.
                IWorldNetworkState dedicated = Dedicated;
                if (dedicated != null)
                {
                    INetworkAuthority authority = NetworkAuthority.Dedicated;
                    if (authority != null && authority.IsSessionActive) return dedicated;
                }
                // For example, a dedicated state that is registered while its session is inactive
                // ends up here and yields the host instance if one exists.
                WorldNetworkState host = WorldNetworkState.Instance;
                if (host != null) return host;
                return null;
            }
        }
    }

    public struct RoadCellEntry : INetworkSerializable, System.IEquatable<RoadCellEntry>
    {
        public int X;
        public int Y;
        public byte Shape;
        public byte Rotation;
        public bool ProcessionPassed;

        /// <summary>
        /// Cell builds a new Vector2Int from X and Y on each call and is not itself serialized.
        /// </summary>
        public Vector2Int Cell => new Vector2Int(X, Y);

        /// <summary>
        /// Fields are written and read in this fixed order, so the wire layout depends on it and
        /// every peer must build the struct identically.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref X);
            serializer.SerializeValue(ref Y);
            serializer.SerializeValue(ref Shape);
            serializer.SerializeValue(ref Rotation);
            serializer.SerializeValue(ref ProcessionPassed);
        }

        public bool Equals(RoadCellEntry other)
        {
            return X == other.X
                && Y == other.Y
                && Shape == other.Shape
                && Rotation == other.Rotation
                && ProcessionPassed == other.ProcessionPassed;
        }

        public override bool Equals(object obj) => obj is RoadCellEntry other && Equals(other);

        public override int GetHashCode()
        {
            // The hash combines the same five fields that Equals compares, so equal entries always
            // hash alike.
            return System.HashCode.Combine(X, Y, Shape, Rotation, ProcessionPassed);
        }
    }

    public struct BridgeCellEntry : INetworkSerializable, System.IEquatable<BridgeCellEntry>
    {
        public int X;
        public int Y;

        public Vector2Int Cell => new Vector2Int(X, Y);

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref X);
            serializer.SerializeValue(ref Y);
        }

        /// <summary>
        /// Bridge entries hold only a position, so two entries for the same cell are equal.
        /// </summary>
        public bool Equals(BridgeCellEntry other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is BridgeCellEntry other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(X, Y);
    }

    public struct ResourceNodeEntry : INetworkSerializable, System.IEquatable<ResourceNodeEntry>
    {
        public int NodeId;
        public int GatheredCount;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref NodeId);
            serializer.SerializeValue(ref GatheredCount);
        }

        /// <summary>
        /// Equality includes GatheredCount, so the same NodeId with a different count is a
        /// different entry.
        /// </summary>
        public bool Equals(ResourceNodeEntry other) =>
            NodeId == other.NodeId && GatheredCount == other.GatheredCount;
        public override bool Equals(object obj) => obj is ResourceNodeEntry other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(NodeId, GatheredCount);
    }
}
