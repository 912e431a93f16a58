/*
 * Runs CombatAuthority against an in-memory world of two players and checks what it broadcasts and
 * what it sends to single players. The constructor starts a campaign run and its first attempt on
 * the ledger, applies that state to the session, and collects the authority's direct sends and
 * broadcasts in lists the tests read back. Requests reach the authority through the client-side
 * outbox or the bow input, each of which hands them straight to HandleRequest. Nothing resolves
 * until Tick is called with a later time. The tests cover sword strikes, arrows with obstacles,
 * downing and revival, and dodge windows.
 */
using System.Collections.Generic;
using System.Linq;
using CallaDex.Combat;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using Xunit;

namespace CallaDex.Tests.Combat
{
    public class CombatAuthorityTests
    {
        /// <summary>Players standing on open ground, as the authority's world reports them.</summary>
        sealed class OpenField : ICombatWorld, IArrowCombatWorld, IPlayerDodgeWorld
        {
            public readonly Dictionary<ulong, (StrikePoint At, int Weapon, bool Alive)> Players = new();
            public readonly List<ArrowObstacle> Obstacles = new();
            public readonly Dictionary<ulong, FoxDodgeWindow> Dodges = new();

            public bool TryGetAttackWeapon(ulong playerId, out int weapon)
            {
                // An unknown player gets weapon 0; a known player can attack only while alive.
                weapon = Players.TryGetValue(playerId, out var p) ? p.Weapon : 0;
                return Players.ContainsKey(playerId) && p.Alive;
            }
            public bool TryGetPosition(ulong playerId, out StrikePoint position)
            {
                // An unknown player reports the default position and false.
                position = Players.TryGetValue(playerId, out var p) ? p.At : default;
                return Players.ContainsKey(playerId);
            }
            public void CollectCandidates(List<StrikeCandidate> into)
            {
                foreach (var p in Players) into.Add(new StrikeCandidate(CombatTargetKind.Player, p.Key, p.Value.At, p.Value.Alive));
            }
            public bool IsStrikeBlocked(int x, int y) => false;
            public bool IsArrowTerrainBlocked(int x, int y) => false;
            public void CollectArrowObstacles(ArrowObstacleField into) { foreach (var o in Obstacles) into.Add(o); }
            /// <summary>
            /// A player with no recorded window never dodges; otherwise the window decides for the
            /// hit time.
            /// </summary>
            public bool IsDodging(ulong playerId, double hitAt) => Dodges.TryGetValue(playerId, out var d) && d.IsInvulnerable(hitAt);
        }

        readonly AdvanceLedger ledger = new AdvanceLedger();
        readonly AdvanceSession session = new AdvanceSession();
        readonly OpenField world = new OpenField();
        readonly List<Envelope> broadcast = new List<Envelope>();
        readonly List<(ulong To, Envelope Message)> direct = new List<(ulong, Envelope)>();
        readonly CombatAuthority authority;

        public CombatAuthorityTests()
        {
            ledger.BeginRun(RunMode.Campaign, true);
            ledger.BeginAttempt(1, 0);
            session.Apply(ledger.ToRunState());
            // Direct sends record their recipient; broadcasts keep only the envelope.
            authority = new CombatAuthority(ledger, world, (to, e) => direct.Add((to, e)), broadcast.Add);
            // Player 1 holds a sword at z 0, and player 2 stands unarmed 2 units north of it.
            world.Players[1] = (new StrikePoint(0, 1, 0), WeaponKind.Sword, true);
            world.Players[2] = (new StrikePoint(0, 1, 2), 0, true);
        }

        /// <summary>
        /// Only envelopes that carry a combat event; arrow endings are read separately.
        /// </summary>
        IEnumerable<CombatEvent> Events => broadcast.Where(e => e.CombatEvent != null).Select(e => e.CombatEvent);

        /// <summary>A sword swing from player 1's attack input, sent when the outbox flushes 0.1 s later.</summary>
        uint Swing(AttackRequestOutbox outbox, int attackId, double at)
        {
            uint sent = 0;
            outbox.Queue(new AttackInputEvent(attackId, AttackInputKind.Combat, ToolType.Sword, at));
            // The flush time is passed to HandleRequest, so a swing queued at 10.0 reaches the
            // authority at 10.1. sent captures the request ID.
            outbox.Flush(at + 0.1, () => 0f, session, e => { sent = e.AttackRequest.RequestId; authority.HandleRequest(1, e.AttackRequest, at + 0.1); });
            return sent;
        }

        [Fact]
        public void SwingLandsAfterItsDelayAndASecondSwingInsideTheCooldownIsRefused()
        {
            var outbox = new AttackRequestOutbox();
            var outcomes = new AttackOutcomeTracker();
            outbox.Sent += outcomes.Sent;

            uint first = Swing(outbox, 1, 10.0);
            // At 10.15 the strike has not landed. By 10.2 it has, with a hit time of 10.18, and
            // player 2 drops below 50 HP.
            authority.Tick(10.15);
            Assert.Empty(Events);
            Assert.Equal(50f, authority.HpOf(2));

            authority.Tick(10.2);
            var hit = Assert.Single(Events);
            Assert.Equal(CombatOutcome.Hit, hit.Outcome);
            Assert.Equal(2UL, hit.Target.Id);
            Assert.Equal(10.18, hit.HitAt, 6);
            Assert.True(authority.HpOf(2) < 50f);

            // A swing at 10.5 reaches the authority at 10.6, inside the cooldown. Its rejection
            // goes only to player 1, and nothing new is broadcast.
            uint second = Swing(outbox, 2, 10.5);
            var refusal = Assert.Single(direct);
            Assert.Equal(1UL, refusal.To);
            Assert.Equal(CombatOutcome.Rejected, refusal.Message.CombatEvent.Outcome);
            authority.Tick(11.0);
            Assert.Single(Events);

            // The tracker matches each reply to its request ID: the hit resolves the first swing
            // as approved and the refusal resolves the second as rejected.
            Assert.True(outcomes.TryResolve(hit, 10.2, out var landed));
            Assert.Equal(first, hit.RequestId);
            Assert.Equal(AttackVerdict.Approved, landed.Verdict);
            Assert.True(outcomes.TryResolve(refusal.Message.CombatEvent, 10.7, out var refused));
            Assert.Equal(second, refusal.Message.CombatEvent.RequestId);
            Assert.Equal(AttackVerdict.Rejected, refused.Verdict);
        }

        ArrowEnded Shoot()
        {
            // The bow fires from z 0 at a target 10 units north. Press at 1.0, release at 2.5 and
            // a tick at 4.0 let the arrow finish its flight.
            world.Players[1] = (new StrikePoint(0, 1, 0), WeaponKind.Bow, true);
            world.Players[2] = (new StrikePoint(0, 1, 10), 0, true);
            var bow = new BowInputState();
            bow.Press(1.0, session, e => authority.HandleRequest(1, e.AttackRequest, 1.0));
            bow.Release(2.5, 0f, 0f, session, e => authority.HandleRequest(1, e.AttackRequest, 2.5));
            authority.Tick(4.0);
            // Exactly one ArrowEnded is expected among the broadcasts.
            return broadcast.Select(e => e.ArrowEnded).Single(e => e != null);
        }

        [Fact]
        public void ArrowHitsATargetInLine()
        {
            var end = Shoot();
            Assert.Equal(ArrowEndReason.Hit, end.Reason);
            Assert.Equal(2UL, end.Target.Id);
            Assert.True(authority.HpOf(2) < 50f);
        }

        [Fact]
        public void ArrowStopsAtAnObstacleBeforeTheTarget()
        {
            // An obstacle at z 5 stands halfway to the target. The arrow ends short of it, and
            // player 2 keeps 50 HP.
            world.Obstacles.Add(new ArrowObstacle(new StrikePoint(0, 0, 5), 0.8, 0, 3));
            var end = Shoot();
            Assert.Equal(ArrowEndReason.Blocked, end.Reason);
            Assert.Null(end.Target);
            Assert.True(end.Z < 5);
            Assert.Equal(50f, authority.HpOf(2));
        }

        [Fact]
        public void PlayerAtZeroHpIsDownedAndRevivedAtFullHealth()
        {
            var outbox = new AttackRequestOutbox();
            // At 1 HP, the next strike kills.
            authority.SetHpForTest(2, 1f, 9.0);
            Swing(outbox, 1, 10.0);
            authority.Tick(10.2);
            Assert.Equal(CombatOutcome.Killed, Assert.Single(Events).Outcome);
            Assert.Equal(0f, authority.HpOf(2));
            Assert.False(authority.IsCombatAlive(2));

            // The world reports player 2 dead at 12.0 and alive at 13.0, and after that tick the
            // authority restores 50 HP.
            world.Players[2] = (world.Players[2].At, 0, false);
            authority.Tick(12.0);
            world.Players[2] = (world.Players[2].At, 0, true);
            authority.Tick(13.0);
            Assert.Equal(50f, authority.HpOf(2));
            Assert.True(authority.IsCombatAlive(2));

            // Just revived: the next strike inside the 1.5 s protection is guarded.
            Swing(outbox, 2, 13.2);
            authority.Tick(13.5);
            Assert.Equal(CombatOutcome.Guarded, Events.Last().Outcome);
            Assert.Equal(50f, authority.HpOf(2));
            CombatDeathFlow.ClearForNewAttempt();
        }

        [Fact]
        public void FoxDodgeInTheAirMakesTheStrikeMiss()
        {
            // The samples at 10.05 and 10.3 have the flag set, and they bracket a strike that
            // lands near 10.18, so the hit does no damage.
            var dodge = new FoxDodgeWindow();
            world.Dodges[2] = dodge;
            dodge.Observe(0.1f, false, 10.0);
            dodge.Observe(0.15f, true, 10.05);
            dodge.Observe(0.4f, true, 10.3);
            var outbox = new AttackRequestOutbox();
            Swing(outbox, 1, 10.0);
            authority.Tick(10.2);
            var dodged = Assert.Single(Events);
            Assert.Equal(0f, dodged.Damage);
            Assert.Equal(50f, authority.HpOf(2));

            // A sample at 10.4 clears the flag, so the swing at 11.0 lands as a normal hit.
            dodge.Observe(0.5f, false, 10.4);
            Swing(outbox, 2, 11.0);
            authority.Tick(11.2);
            Assert.Equal(CombatOutcome.Hit, Events.Last().Outcome);
            Assert.True(authority.HpOf(2) < 50f);
        }
    }
}
