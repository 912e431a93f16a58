/*
 * Tests the enemy spawn schedule using a scripted random source and a counter for ids.
 * FailingDraws counts its success draws and returns the top value for each one, while every role
 * draw returns 0. The tests treat these results as a failed round and an aggressor. Tick takes
 * elapsed seconds and a human count, and OnEvent records each event's kind. The first test covers
 * rounds every 30 seconds, two failures, the forced third round, the human cap and a cancellation.
 * The theory checks that stages 2 and 8 never draw.
 */
using System.Collections.Generic;
using CallaDex.Enemy;
using Xunit;

namespace CallaDex.Tests.Enemy
{
    public class EnemySpawnScheduleTests
    {
        /// <summary>Every success draw fails and every role draw picks the aggressor.</summary>
        private sealed class FailingDraws : IEnemySpawnRandom
        {
            public int SuccessDraws;
            public uint Draw(EnemySpawnRandomStream stream, uint exclusiveMax)
            {
                // exclusiveMax - 1 is the largest value the draw can give. For a bound of 10000
                // that is 9999.
                if (stream == EnemySpawnRandomStream.Success) { SuccessDraws++; return exclusiveMax - 1; }
                return 0;
            }
        }

        private sealed class Counter : IEnemySpawnIds
        {
            private ulong next;
            /// <summary>
            /// One counter serves both kinds of id, so event and instance ids never repeat within a
            /// schedule.
            /// </summary>
            public ulong NextEventId() => ++next;
            public ulong NextInstanceId() => ++next;
        }

        [Fact]
        public void DrawsEvery30SecondsForcesASuccessAfterTwoFailuresAndCapsAtTheHumans()
        {
            var random = new FailingDraws();
            var schedule = new EnemySpawnSchedule(5, 1, random, new Counter());
            var events = new List<EnemySpawnEventKind>();
            schedule.OnEvent += e => events.Add(e.Kind);

            // At 29.9 s no round has come yet. The rounds fall at 30 and 60, and 59 falls between
            // them.
            schedule.Tick(29.9, 2);
            Assert.Empty(events);
            schedule.Tick(30, 2);
            schedule.Tick(59, 2);
            schedule.Tick(60, 2);
            Assert.Equal(new[] { EnemySpawnEventKind.RoundFailed, EnemySpawnEventKind.RoundFailed }, events);

            // The third round succeeds without a draw and fills the cap of two humans.
            events.Clear();
            schedule.Tick(90, 2);
            // SuccessDraws is still 2 after the 90-second round, so the forced success made no
            // draw.
            Assert.Equal(2, random.SuccessDraws);
            Assert.Equal(new[] { EnemySpawnEventKind.Reserved, EnemySpawnEventKind.Reserved }, events);
            Assert.All(schedule.Reservations, r => Assert.Equal(EnemyRole.Aggressor, r.Role));

            events.Clear();
            // The two reservations already fill the cap of two humans, so the round at 120 s is
            // blocked.
            schedule.Tick(120, 2);
            Assert.Equal(new[] { EnemySpawnEventKind.BudgetBlocked }, events);

            // One human leaving cancels the newest reservation.
            events.Clear();
            // Dropping to one human cancels one reservation and leaves a single reservation.
            schedule.ReconcileHumans(1);
            Assert.Equal(new[] { EnemySpawnEventKind.Cancelled }, events);
            Assert.Single(schedule.Reservations);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(8)]
        public void StagesOutsideThreeToSevenNeverDraw(int stage)
        {
            var random = new FailingDraws();
            var schedule = new EnemySpawnSchedule(stage, 1, random, new Counter());
            var events = new List<EnemySpawnEventKind>();
            schedule.OnEvent += e => events.Add(e.Kind);
            // The schedule ticks at 0, 30, 60, 90 and 120 seconds with four humans, and no event
            // or draw follows.
            for (int second = 0; second <= 120; second += 30) schedule.Tick(second, 4);
            Assert.Empty(events);
            Assert.Equal(0, random.SuccessDraws);
        }
    }
}
