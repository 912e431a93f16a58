using System;
using UnityEngine;
using Unity.Netcode;
using CallaDex.Cart;

namespace CallaDex.Network
{
    /// <summary>
    /// The stage gameplay-replication service (default). The dedicated build injects
    /// <c>DedicatedStageReplication</c> into <see cref="Dedicated"/> during wiring.
    /// </summary>
    public static class StageReplication
    {
        /// <summary>The dedicated stage implementation, if wired.</summary>
        public static IStageNetworkState Dedicated { get; set; }

        /// <summary>
        /// The active implementation. A live dedicated connection owns gameplay state even
        /// if the remote scene has not finished loading; detached players fall back to
        /// local-only replication contexts.
        /// </summary>
        public static IStageNetworkState Current
        {
            // Dedicated wins only while its session is active; otherwise this returns the local
            // instance, which may be null when no stage state exists.
            get
            {
                // Check dedicated first; fall back to the local stage network state.
                var dedicated = Dedicated;
                if (dedicated != null && NetworkAuthority.Dedicated?.IsSessionActive == true)
                {
                    return dedicated;
                }
                var local = StageNetworkState.Instance;
                return local != null ? local : null;
            }
        }
    }

    /// <summary>One authoritative team-run ledger value.</summary>
    public struct TeamRunEconomy : INetworkSerializable, IEquatable<TeamRunEconomy>
    {
        public int AcornsEarned;
        public int AcornsSpent;
        public int AcornsRefunded;
        public int FinalBalance;
        public int Retries;
        public bool HasForwardDistance;
        public uint ForwardDistanceCm;

        /// <summary>
        /// Returns a changed copy and leaves this value untouched. The delta is an absolute value,
        /// so direction comes from the kind alone: before 10, after 4 as Purchase adds 6 to
        /// AcornsSpent.
        /// </summary>
        public TeamRunEconomy Apply(WalletChangeKind kind, int before, int after)
        {
            var next = this;
            int delta = Math.Abs(after - before);
            switch (kind)
            {
                case WalletChangeKind.Income: next.AcornsEarned += delta; break;
                // A revoke lowers AcornsEarned rather than counting as spending.
                case WalletChangeKind.Revoke: next.AcornsEarned -= delta; break;
                case WalletChangeKind.Purchase: next.AcornsSpent += delta; break;
                case WalletChangeKind.Refund: next.AcornsRefunded += delta; break;
            }
            // FinalBalance always takes the wallet's after value, even for kinds that touch no
            // counter.
            next.FinalBalance = after;
            return next;
        }

        /// <summary>
        /// Field order is the wire format; reading and writing must keep the same order.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref AcornsEarned);
            serializer.SerializeValue(ref AcornsSpent);
            serializer.SerializeValue(ref AcornsRefunded);
            serializer.SerializeValue(ref FinalBalance);
            serializer.SerializeValue(ref Retries);
            serializer.SerializeValue(ref HasForwardDistance);
            serializer.SerializeValue(ref ForwardDistanceCm);
        }

        /// <summary>
        /// Compares every serialized field, so a change to any of them counts as a new value.
        /// </summary>
        public bool Equals(TeamRunEconomy other)
        {
            return AcornsEarned == other.AcornsEarned && AcornsSpent == other.AcornsSpent &&
                AcornsRefunded == other.AcornsRefunded && FinalBalance == other.FinalBalance &&
                Retries == other.Retries && HasForwardDistance == other.HasForwardDistance &&
                ForwardDistanceCm == other.ForwardDistanceCm;
        }
    }
}
