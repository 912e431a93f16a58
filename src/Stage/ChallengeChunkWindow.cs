/*
 * Keeps a sliding window of generated challenge chunks, keyed by index, for a fixed seed and
 * player count. The constructor loads indexes 0 through Ahead. AdvanceTo moves the king index
 * forward only, generating chunks up to king plus Ahead and dropping those below king minus
 * Behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Network.Proto;

namespace CallaDex.Stage
{
    public sealed class ChallengeChunkWindow
    {
        private readonly ulong seed;
        private readonly int players;
        private readonly Func<ulong, uint, int, string> generate;
        private readonly SortedDictionary<uint, ChallengeChunk> chunks = new SortedDictionary<uint, ChallengeChunk>();

        public ChallengeChunkWindow(ulong seed, int players,
            Func<ulong, uint, int, string> generate = null)
        {
            this.seed = seed;
            this.players = players;
            this.generate = generate ?? ChallengeChunkGenerator.Generate;
            for (var index = 0u; index <= ChallengeChunkContract.Ahead; index++)
                chunks.Add(index, Load(index));
        }

        public uint KingIndex { get; private set; }
        /// <summary>
        /// Builds a new array on each access, in ascending index order.
        /// </summary>
        public IReadOnlyList<ChallengeChunk> Chunks => chunks.Values.ToArray();

        public bool AdvanceTo(uint kingIndex)
        {
            // An equal or lower index changes nothing; KingIndex starts at 0.
            if (kingIndex <= KingIndex) return false;
            // Throws before any change if king plus Ahead overflows uint.
            var wanted = checked(kingIndex + ChallengeChunkContract.Ahead);
            var added = new List<ChallengeChunk>();
            var last = chunks.Keys.Last();
            if (last < wanted)
                for (var index = last + 1; ; index++)
                {
                    added.Add(Load(index));
                    if (index == wanted) break;
                }
            // Inserting only after every Load succeeds leaves the window unchanged if the
            // generator throws.
            foreach (var chunk in added) chunks.Add(chunk.Index, chunk);
            // For example, king 5 with Behind 2 keeps indexes 3 and up.
            var keepFrom = kingIndex > ChallengeChunkContract.Behind
                ? kingIndex - ChallengeChunkContract.Behind
                : 0;
            // ToArray snapshots the keys, so removing entries does not disturb the enumeration.
            foreach (var index in chunks.Keys.Where(index => index < keepFrom).ToArray())
                chunks.Remove(index);
            KingIndex = kingIndex;
            return true;
        }

        private ChallengeChunk Load(uint index)
        {
            var json = generate(seed, index, players);
            // Multiplying as long avoids uint wraparound, and the checked cast throws if the
            // origin exceeds int.
            var origin = checked((int)((long)index * ChallengeChunkContract.ChunkLength));
            return new ChallengeChunk
            {
                Index = index, OriginY = origin, Json = json,
                Hash = ChallengeChunkContract.Hash(json)
            };
        }
    }
}
