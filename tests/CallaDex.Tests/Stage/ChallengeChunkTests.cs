using System;
using System.Linq;
using CallaDex.Stage;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    public class ChallengeChunkTests
    {
        static ChallengeChunkGenerator.Chunk Decode(CallaDex.Network.Proto.ChallengeChunk packet)
        {
            ChallengeChunkContract.Read(packet.Json, packet.Hash);
            return JsonUtility.FromJson<ChallengeChunkGenerator.Chunk>(packet.Json);
        }

        [Fact]
        public void WindowChunksJoinAcrossEveryBoundary()
        {
            const ulong seed = 90210UL;
            var window = new ChallengeChunkWindow(seed, 2);
            Assert.True(window.AdvanceTo(2));
            var chunks = window.Chunks.Select(Decode).ToArray();

            Assert.Equal(Enumerable.Range((int)(2 - ChallengeChunkContract.Behind), (int)(ChallengeChunkContract.Ahead + ChallengeChunkContract.Behind + 1)).Select(i => (uint)i),
                chunks.Select(c => c.index));
            for (int i = 0; i < chunks.Length; i++)
            {
                Assert.Equal((int)chunks[i].index * ChallengeChunkContract.ChunkLength, window.Chunks[i].OriginY);
                ChallengeChunkGenerator.Validate(ChallengeChunkGenerator.Build(seed, chunks[i].index, 2), seed, 2);
                if (i > 0) ChallengeChunkGenerator.ValidatePair(chunks[i - 1], chunks[i]);
            }
        }

        [Fact]
        public void ValidatePairRefusesChunksThatAreNotNeighbours()
        {
            var first = ChallengeChunkGenerator.Build(5UL, 1u, 1);
            var third = ChallengeChunkGenerator.Build(5UL, 3u, 1);
            var error = Assert.Throws<InvalidOperationException>(() => ChallengeChunkGenerator.ValidatePair(first, third));
            Assert.Equal("challenge-pair-route", error.Message);
        }

        [Fact]
        public void ReadRefusesAChunkWhoseTextChanged()
        {
            string json = ChallengeChunkGenerator.Generate(5UL, 0u, 1);
            string hash = ChallengeChunkContract.Hash(json);
            Assert.Throws<InvalidOperationException>(() => ChallengeChunkContract.Read(json.Replace("\"candidate\":", "\"candidate\": "), hash));
        }
    }
}
