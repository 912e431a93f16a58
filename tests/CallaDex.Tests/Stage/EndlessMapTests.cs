/*
 * Checks the endless flat map layout. The authority publishes a layout and hash that Read accepts.
 * The same seed, segment and count regenerate identical text and hash, while another seed changes
 * the text. Read refuses a wrong hash, and Validate refuses a layout missing a chest. The replay
 * of the fallback candidate is also shown to validate.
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
    public class EndlessMapTests
    {
        [Fact]
        public void AuthorityPublishesALayoutThatClientsReadAndThatTheSameSeedRebuilds()
        {
            CoreFixture.Reset();
            IAdvanceLink link = AdvanceLink.Current;
            try
            {
                link.Authority.BeginRun(RunMode.Endless, false, 4242UL);
                link.Authority.PrepareFlatMap(1u, 2);
                var run = AdvanceLink.Session.Run;

                var layout = EndlessFlatMap.Read(run.LayoutJson, run.LayoutHash);
                Assert.Equal(1u, layout.segment);
                string again = EndlessFlatMap.GenerateRuntime(4242UL, 1u, 2);
                // Generation is deterministic: seed 4242, segment 1 and 2 rebuild the published
                // text exactly, so the hashes agree as well.
                Assert.Equal(run.LayoutJson, again);
                Assert.Equal(run.LayoutHash, EndlessFlatMap.Hash(again));
                Assert.NotEqual(again, EndlessFlatMap.GenerateRuntime(4243UL, 1u, 2));
            }
            finally
            {
                link.Authority.EndRun();
            }
        }

        [Fact]
        public void ReadRefusesAWrongHash()
        {
            string json = EndlessFlatMap.GenerateRuntime(7UL, 1u, 1);
            // Hashing the text plus one trailing space gives the hash of different text.
            string wrong = EndlessFlatMap.Hash(json + " ");
            Assert.Throws<InvalidOperationException>(() => EndlessFlatMap.Read(json, wrong));
        }

        [Fact]
        public void ValidateRefusesALayoutWithAMissingChest()
        {
            var layout = JsonUtility.FromJson<EndlessFlatMap.Layout>(EndlessFlatMap.GenerateRuntime(11UL, 2u, 3));
            int chest = Array.FindIndex(layout.points, p => p.type == "chest");
            // Drops only the first chest point, found by its index, and keeps the other points in
            // order.
            layout.points = layout.points.Where((p, i) => i != chest).ToArray();
            var error = Assert.Throws<InvalidOperationException>(() => EndlessFlatMap.Validate(layout));
            Assert.Equal("chest-count", error.Message);
        }

        [Fact]
        public void FallbackCandidateIsValid()
        {
            var layout = JsonUtility.FromJson<EndlessFlatMap.Layout>(EndlessFlatMap.ReplayCandidate(1UL, 1u, 1, EndlessGeneration.FallbackCandidate));
            Assert.Equal(EndlessGeneration.FallbackCandidate, layout.candidate);
            EndlessFlatMap.Validate(layout);
        }
    }
}
