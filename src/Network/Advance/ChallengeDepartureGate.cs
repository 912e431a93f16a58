/*
 * Decides whether a challenge run may depart by collecting, from every connected member, hashes of
 * the current chunk window for one run and attempt. For each member, RecordSent fixes the state
 * version that Confirm answers must echo. Matching hashes are recorded, while mismatches earn a
 * limited number of resend requests. The gate fails on an invalid scene load, on a third mismatch
 * before completion, or 30 time units after startedAt; Complete latches once every member has
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    public sealed class ChallengeDepartureGate
    {
        readonly AdvanceContext context;
        readonly double startedAt;
        readonly HashSet<ulong> members = new();
        readonly HashSet<ulong> loaded = new();
        readonly Dictionary<ulong, uint> sent = new();
        readonly Dictionary<ulong, HashSet<uint>> confirmed = new();
        readonly Dictionary<ulong, int> retries = new();
        readonly Dictionary<ulong, uint> retriedVersion = new();
        Dictionary<uint, string> wanted;
        bool initialPassed;

        public ChallengeDepartureGate(AdvanceContext context, IReadOnlyList<ChallengeChunk> chunks,
            IEnumerable<ulong> members,
            double startedAt)
        {
            // A null context throws; the stored copy is what answers are checked against.
            this.context = context?.Clone() ?? throw new ArgumentNullException(nameof(context));
            this.startedAt = startedAt;
            // Maps chunk index to expected hash; duplicate indices make ToDictionary throw.
            wanted = chunks.ToDictionary(chunk => chunk.Index, chunk => chunk.Hash);
            Chunks = chunks;
            MembersChanged(members);
        }
        public IReadOnlyList<ChallengeChunk> Chunks { get; private set; }
        public bool Failed { get; private set; }
        /// <summary>
        /// Latches true the first time every current member holds a confirmation for every wanted
        /// index, and stays true through later member or window changes; with no members the
        /// condition holds at once.
        /// </summary>
        public bool Complete
        {
            get
            {
                if (!initialPassed && !Failed && members.All(id =>
                    confirmed.TryGetValue(id, out var indices) && wanted.Keys.All(indices.Contains)))
                    initialPassed = true;
                return initialPassed;
            }
        }
        /// <summary>
        /// Only the latest recorded version counts; non-members are ignored.
        /// </summary>
        public void RecordSent(ulong member, uint version) { if (members.Contains(member)) sent[member] = version; }
        /// <summary>
        /// Members who left lose all recorded progress; newcomers start with none, so before the
        /// latch they hold up Complete.
        /// </summary>
        public void MembersChanged(IEnumerable<ulong> connected)
        {
            var next = new HashSet<ulong>(connected);
            members.RemoveWhere(id => !next.Contains(id));
            foreach (var id in next) members.Add(id);
            loaded.RemoveWhere(id => !next.Contains(id));
            foreach (var id in sent.Keys.Where(id => !next.Contains(id)).ToArray()) sent.Remove(id);
            foreach (var id in confirmed.Keys.Where(id => !next.Contains(id)).ToArray()) confirmed.Remove(id);
            foreach (var id in retries.Keys.Where(id => !next.Contains(id)).ToArray()) retries.Remove(id);
            foreach (var id in retriedVersion.Keys.Where(id => !next.Contains(id)).ToArray()) retriedVersion.Remove(id);
        }
        /// <summary>
        /// Confirmations for indices still in the window survive even if their hash changed; every
        /// member's retry budget starts over.
        /// </summary>
        public void WindowChanged(IReadOnlyList<ChallengeChunk> chunks)
        {
            wanted = chunks.ToDictionary(chunk => chunk.Index, chunk => chunk.Hash);
            Chunks = chunks;
            foreach (var indices in confirmed.Values) indices.RemoveWhere(index => !wanted.ContainsKey(index));
            retries.Clear(); retriedVersion.Clear();
        }
        public void SceneLoaded(ulong member, bool valid)
        {
            if (!members.Contains(member) || initialPassed || Failed) return;
            if (!valid) Failed = true;
            else loaded.Add(member);
        }
        /// <summary>
        /// With startedAt 100, a call at 129.9 returns false, one at 130 fails the gate and returns
        /// true, and later calls return false.
        /// </summary>
        public bool Expire(double now)
        {
            if (Complete || Failed || (now - startedAt) < 30) return false;
            Failed = true; return true;
        }
        // A current answer either confirms its chunk or uses up one retry for that state version.
        public ChallengeConfirmation Confirm(ulong member, ChallengeChunkReady answer)
        {
            if (Failed || !members.Contains(member) || answer?.Context is null ||
                answer.Context.RunId != context.RunId || answer.Context.AttemptId != context.AttemptId ||
                !wanted.TryGetValue(answer.Index, out var hash) || !sent.TryGetValue(member, out var version) ||
                answer.RunStateVersion != version) return ChallengeConfirmation.Ignored;
            if (answer.Hash == hash)
            {
                if (!confirmed.TryGetValue(member, out var indices)) confirmed[member] = indices = new HashSet<uint>();
                indices.Add(answer.Index);
                return ChallengeConfirmation.Accepted;
            }
            // A second mismatch for the same version is ignored, so each version costs at most one
            // retry.
            if (retriedVersion.TryGetValue(member, out var retried) && retried == version)
                return ChallengeConfirmation.Ignored;
            retriedVersion[member] = version;
            retries.TryGetValue(member, out var count);
            retries[member] = ++count;
            // Mismatches on three distinct versions give count 3, which fails the gate before the
            // latch but is only ignored afterwards; counts 1 and 2 ask for a resend.
            if (!initialPassed && count > 2) { Failed = true; return ChallengeConfirmation.Failed;  }
            return count > 2 ? ChallengeConfirmation.Ignored : ChallengeConfirmation.Resend;
        }
    }
}
