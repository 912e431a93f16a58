/*
 * Checks the chunk stream that an authority publishes for a challenge run. Each packet's JSON must
 * pass the contract's hash check, and the indices must run consecutively from 1. Each chunk must
 * also regenerate byte for byte from the seed, and each pair of neighbours must pass ValidatePair.
 * Two more tests show ValidatePair refusing a gap and Read refusing text that changed after
 * hashing.
 */
using System;
using System.Linq;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class ChallengeChunkTests
    {
        static ChallengeChunkGenerator.Chunk Decode(ChallengeChunk packet)
        {
            // Read throws if the text no longer matches the hash. Its result is not used, and the
            // chunk is decoded separately.
            ChallengeChunkContract.Read(packet.Json, packet.Hash);
            return JsonUtility.FromJson<ChallengeChunkGenerator.Chunk>(packet.Json);
        }

        [Fact]
        public void AuthorityStreamsChunksThatJoinAcrossEveryBoundary()
        {
            CoreFixture.Reset();
            IAdvanceLink link = AdvanceLink.Current;
            try
            {
                link.Authority.BeginRun(RunMode.Challenge, false, 90210UL);
                link.Authority.PrepareChallenge(2);
                Assert.True(link.Authority.AdvanceChallenge(2));
                var chunks = AdvanceLink.Session.Run.Chunks.Select(Decode).ToArray();

                // The window holds Ahead + Behind + 1 chunks, expected as indices counting up from
                // 1 in order.
                Assert.Equal(Enumerable.Range(1, (int)(ChallengeChunkContract.Ahead + ChallengeChunkContract.Behind + 1)).Select(i => (uint)i),
                    chunks.Select(c => c.index));
                for (int i = 0; i < chunks.Length; i++)
                {
                    Assert.Equal(ChallengeChunkGenerator.Generate(90210UL, chunks[i].index, 2), AdvanceLink.Session.Run.Chunks[i].Json);
                    if (i > 0) ChallengeChunkGenerator.ValidatePair(chunks[i - 1], chunks[i]);
                }
            }
            finally
            {
                // Ending the run in finally keeps a failed assertion from leaving the run open for
                // the next test in the shared Engine collection.
                link.Authority.EndRun();
            }
        }

        [Fact]
        public void ValidatePairRefusesChunksThatAreNotNeighbours()
        {
            var first = ChallengeChunkGenerator.Build(5UL, 1u, 1);
            var third = ChallengeChunkGenerator.Build(5UL, 3u, 1);
            // Indices 1 and 3 skip chunk 2, so the pair is refused with the route message.
            var error = Assert.Throws<InvalidOperationException>(() => ChallengeChunkGenerator.ValidatePair(first, third));
            Assert.Equal("challenge-pair-route", error.Message);
        }

        [Fact]
        public void ReadRefusesAChunkWhoseTextChanged()
        {
            string json = ChallengeChunkGenerator.Generate(5UL, 0u, 1);
            string hash = ChallengeChunkContract.Hash(json);
            // One added space changes the text but not the data, and the hash check still catches
            // it.
            Assert.Throws<InvalidOperationException>(() => ChallengeChunkContract.Read(json.Replace("\"candidate\":", "\"candidate\": "), hash));
        }
    }
}
