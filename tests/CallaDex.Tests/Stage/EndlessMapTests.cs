using System;
using CallaDex.Stage;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    public class EndlessMapTests
    {
        [Fact]
        public void SameSeedGivesTheSameValidLayoutAndHash()
        {
            string first = EndlessFlatMap.GenerateRuntime(4242UL, 3u, 2);
            string second = EndlessFlatMap.GenerateRuntime(4242UL, 3u, 2);

            Assert.Equal(first, second);
            string hash = EndlessFlatMap.Hash(first);
            Assert.Equal(hash, EndlessFlatMap.Hash(second));
            var layout = EndlessFlatMap.Read(first, hash);
            Assert.Equal(3u, layout.segment);
            EndlessFlatMap.Validate(JsonUtility.FromJson<EndlessFlatMap.Layout>(first));
            Assert.NotEqual(first, EndlessFlatMap.GenerateRuntime(4243UL, 3u, 2));
        }

        [Fact]
        public void ReadRefusesAWrongHash()
        {
            string json = EndlessFlatMap.GenerateRuntime(7UL, 1u, 1);
            string wrong = EndlessFlatMap.Hash(json + " ");
            Assert.Throws<InvalidOperationException>(() => EndlessFlatMap.Read(json, wrong));
        }

        [Fact]
        public void ValidateRefusesALayoutWithAMissingChest()
        {
            var layout = JsonUtility.FromJson<EndlessFlatMap.Layout>(EndlessFlatMap.GenerateRuntime(11UL, 2u, 3));
            layout.points = Array.FindAll(layout.points, p => p.type != "chest" || p != Array.Find(layout.points, q => q.type == "chest"));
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
