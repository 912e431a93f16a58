/*
 * Checks three advance-state rules in isolation. A challenge run state hands clients the speed
 * step the host uses. A session accepts a lower-version run state when it belongs to a newer
 * attempt. Movement buffs can target bandits but not bombs.
 */
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class AdvanceSlipTests
    {
        [Fact]
        public void ChallengeRunStateGivesClientsTheSpeedTheHostMovesAt()
        {
            var ledger = new AdvanceLedger();
            ledger.BeginRun(RunMode.Challenge, false);
            uint king = 7;
            // Builds Ahead + 1 chunks, numbered upward from the king's index 7.
            var chunks = new ChallengeChunk[ChallengeChunkContract.Ahead + 1];
            for (uint i = 0; i < chunks.Length; i++)
                chunks[i] = new ChallengeChunk { Index = king + i, Hash = "h" + i };
            ledger.SetChallengeChunks(chunks);

            RunState state = ledger.ToRunState();
            // Clients read the step through the same SpeedMilli the host calls with the king's index.
            Assert.Equal(ChallengeChunkContract.SpeedMilli(2, king),
                ChallengeChunkContract.SpeedMilli(2, state.ChallengeSpeedStep));
            // Speed differs between index 7 and index 0, so the equality above could not hold with
            // a step of 0.
            Assert.True(ChallengeChunkContract.SpeedMilli(2, king) > ChallengeChunkContract.SpeedMilli(2, 0));
        }

        [Fact]
        public void ARunStateForAnAttemptAdoptedFromAnEarlierPardonUpdateIsStillApplied()
        {
            var session = new AdvanceSession();
            Assert.True(session.Apply(new RunState { Version = 5, Context = new AdvanceContext { RunId = 3, AttemptId = 1 } }));
            // Attempt 2's pardons arrive first; its run state comes from a new ledger with a lower version.
            Assert.True(session.ApplyPardons(new PardonState { Version = 1, Context = new AdvanceContext { RunId = 3, AttemptId = 2 } }, 0));
            Assert.True(session.Apply(new RunState { Version = 1, Context = new AdvanceContext { RunId = 3, AttemptId = 2 } }));
            // Version 1 replaced version 5 because it belongs to attempt 2. The pardons already
            // applied for attempt 2 were kept.
            Assert.Equal(1u, session.Run.Version);
            Assert.NotNull(session.Pardons);
        }

        [Fact]
        public void BanditsCanBeStunnedAndSlowed()
        {
            var buffs = new MovementBuffs();
            var bandit = new CombatantRef { Kind = CombatantKind.Bandit, Id = 9 };
            Assert.NotNull(buffs.GrantStun(1, bandit, 11, 5.0));
            Assert.NotNull(buffs.GrantSlow(3, bandit, 13, 5.0, out _));
            // Same id 9, but of kind Bomb, so the stun is refused.
            Assert.Null(buffs.GrantStun(2, new CombatantRef { Kind = CombatantKind.Bomb, Id = 9 }, 12, 5.0));
        }
    }
}
