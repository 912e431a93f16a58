/*
 * Checks the deterministic randomness in battle rules: a seeded Pcg32 must give a fixed six-value
 * sequence, RunRandom streams must repeat for equal seeds and differ by the second seed argument
 * and by stream kind, a captured state must replay its draws, and RequestResults must run its
 * producer only for a request it does not already hold.
 */
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using Xunit;

namespace CallaDex.Tests.BattleRules
{
    public class RandomTests
    {
        [Fact]
        public void Pcg32MatchesTheReferenceSequence()
        {
            var rng = Pcg32.Seeded(42, 54);
            foreach (uint expected in new uint[] { 0xa15c02b7, 0x7b47f409, 0xba1d3330, 0x83d2f293, 0xbfa4784b, 0xcbed606e })
                Assert.Equal(expected, rng.NextUInt());
        }

        [Fact]
        public void RunStreamsAreReproducibleAndIndependent()
        {
            var a = new RunRandom(7, 2);
            var b = new RunRandom(7, 2);
            uint first = a.Stream(RunStream.Slot).NextUInt();
            Assert.Equal(first, b.Stream(RunStream.Slot).NextUInt());
            // Only the second constructor argument changes here, from 2 to 3, and the Slot
            // stream's first draw must change with it.
            Assert.NotEqual(first, new RunRandom(7, 3).Stream(RunStream.Slot).NextUInt());
            Assert.NotEqual(a.Stream(RunStream.ChestBonus).NextUInt(), b.Stream(RunStream.ChestTribute).NextUInt());
            // Capture snapshots the stream states, so after one more draw Restore rewinds and the
            // same draw comes out again.
            Pcg32[] saved = a.Capture();
            uint next = a.Stream(RunStream.Slot).NextUInt();
            Assert.True(a.Restore(saved));
            Assert.Equal(next, a.Stream(RunStream.Slot).NextUInt());
        }

        [Fact]
        public void RepeatedRequestGetsTheFirstResult()
        {
            var results = new RequestResults<int>(2);
            int calls = 0;
            Assert.True(results.Resolve(1, 5, () => ++calls, out int first));
            Assert.False(results.Resolve(1, 5, () => ++calls, out int again));
            Assert.Equal(first, again);
            Assert.True(results.Resolve(2, 5, () => ++calls, out _));
            Assert.True(results.Resolve(1, 6, () => ++calls, out _));
            // Trace of calls: 1 for (1,5), none for its repeat, 2 for (2,5), 3 for (1,6), and 4
            // here, because after those two later requests (1,5) is no longer held.
            Assert.True(results.Resolve(1, 5, () => ++calls, out _));
            Assert.Equal(4, calls);
        }
    }
}
