/*
 * Drives the mammoth fight logic with explicit times and positions. MammothAttacks picks a charge,
 * stab or slam from wake state, cooldowns and how many players stand near, then gates each pattern
 * on its telegraph time, hit shape and end time. MammothKingPressure turns the mammoth's distance
 * into mood drain with separate enter and exit distances. MammothRunRewards grants the acorn
 * reward once per encounter and a gather buff on kill, both reset by attempts. The tests call the
 * attack in start, telegraph, hit and finish order.
 */
using System.Collections.Generic;
using CallaDex.Boss;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Boss
{
    public class MammothAttackTests
    {
        [Fact]
        public void AWokenMammothChargesFirstHittingEachPlayerOnceThenStabsOnlyWhatIsInItsCone()
        {
            var rules = MammothRules.Current.Attacks;
            // The charge seed is fixed so whatever the charge draws from it is the same on every
            // run.
            var attacks = new MammothAttacks(rules, chargeSeed: 7);
            var boss = Vector2.zero;
            var far = new Vector2(0f, 10f);

            // Asleep, a far target draws nothing; once awake the charge comes first.
            Assert.False(attacks.TryStart(0, boss, 1, far, new[] { far }));
            attacks.Awaken(1.0);
            Assert.True(attacks.TryStart(1.0, boss, 1, far, new[] { far }));
            Assert.Equal(MammothPattern.Charge, attacks.Pattern);
            // Departure is due exactly telegraphSeconds after the start at 1.0, and 0.01 s earlier
            // it is not.
            Assert.False(attacks.Depart(1.0 + rules.charge.telegraphSeconds - 0.01));
            Assert.True(attacks.Depart(1.0 + rules.charge.telegraphSeconds));

            // Player 1 stands straight up the y axis on the charge line, while player 2 at (5,5)
            // stays off it.
            var players = new List<(ulong, Vector2)> { (1, far), (2, new Vector2(5f, 5f)) };
            var hits = new List<ulong>();
            double at = 1.0 + rules.charge.telegraphSeconds;
            // The predicate reports nothing as blocking and hits gathers the ids struck; after two
            // advances player 1 is still listed once.
            var position = attacks.AdvanceCharge(at, boss, 1f, _ => false, players, hits);
            position = attacks.AdvanceCharge(at + 1, position, 1f, _ => false, players, hits);
            Assert.Equal(new ulong[] { 1 }, hits);
            // With nothing blocking, the charge stops after maxDistance along y, so the position's
            // y equals it to three decimals.
            Assert.Equal(MammothChargeEnd.MaxDistance, attacks.ChargeEnd);
            Assert.Equal(rules.charge.maxDistance, position.y, 3);
            // Tick returns true once the attack's end time is reached, after which a new TryStart
            // is accepted.
            Assert.True(attacks.Tick(attacks.EndAt));

            // Inside the charge cooldown a near target is stabbed, not crowded into a slam.
            var near = position + new Vector2(0f, 3f);
            Assert.True(attacks.TryStart(at + 3, position, 1, near, new[] { near }));
            Assert.Equal(MammothPattern.Stab, attacks.Pattern);
            Assert.False(attacks.StrikeDue(at + 3 + rules.stab.telegraphSeconds - 0.01));
            Assert.True(attacks.StrikeDue(at + 3 + rules.stab.telegraphSeconds));
            // The stab's cone faces the target chosen at start, up the y axis: the point 3 ahead
            // is hit, the points 3 to the side and 3 behind are not, and neither is a point 0.5
            // past StabReach.
            Assert.True(attacks.Hits(position, near));
            Assert.False(attacks.Hits(position, position + new Vector2(3f, 0f)));
            Assert.False(attacks.Hits(position, position - new Vector2(0f, 3f)));
            Assert.False(attacks.Hits(position, position + new Vector2(0f, rules.StabReach + 0.5f)));
            // Damage reports the stab's value while that pattern is active.
            Assert.Equal(rules.stab.damage, attacks.Damage);
        }

        [Fact]
        public void TwoPlayersInsideTheRadiusDrawASlamThatHitsAllAround()
        {
            var rules = MammothRules.Current.Attacks;
            var attacks = new MammothAttacks(rules);
            var a = new Vector2(0f, 3f);
            var b = new Vector2(-2f, -2f);
            // a at distance 3 and b at about 2.83 both lie inside the slam radius, so two players
            // near the mammoth draw a slam instead of a stab.
            Assert.True(attacks.TryStart(0, Vector2.zero, 1, a, new[] { a, b }));
            Assert.Equal(MammothPattern.Slam, attacks.Pattern);
            // The slam strikes all around, so b is hit even though it stands on the far side from
            // the target.
            Assert.True(attacks.Hits(Vector2.zero, b));
            Assert.False(attacks.Hits(Vector2.zero, new Vector2(rules.slam.radius + 0.5f, 0f)));
            attacks.MarkStruck();
            Assert.True(attacks.Tick(attacks.EndAt));
            // The slam cools down: the same crowd now draws a stab at the target.
            Assert.True(attacks.TryStart(attacks.EndAt, Vector2.zero, 1, a, new[] { a, b }));
            Assert.Equal(MammothPattern.Stab, attacks.Pattern);
        }

        [Fact]
        public void TheKingLosesMoodOnlyWhileTheMammothStaysCloseAndTheRewardIsGivenOncePerEncounter()
        {
            var rules = MammothRules.Current;
            var pressure = new MammothKingPressure(rules.KingPressure);
            // Each Advance takes a time, a flag and the mammoth's distance and returns the mood
            // lost since the last call; outside enterDistance nothing drains.
            Assert.Equal(0f, pressure.Advance(0, true, rules.KingPressure.enterDistance + 1));
            // Reaching enterDistance starts the drain, but no draining time has passed yet, so
            // this call returns 0.
            Assert.Equal(0f, pressure.Advance(1, true, rules.KingPressure.enterDistance));
            Assert.True(pressure.Draining);
            // Between the enter and exit distance the drain goes on.
            Assert.Equal(2f * rules.KingPressure.moodPerSecond, pressure.Advance(3, true, rules.KingPressure.exitDistance - 0.1), 4);
            // At exitDistance the last second, from 3 to 4, still counts, and then the drain
            // stops.
            Assert.Equal(rules.KingPressure.moodPerSecond, pressure.Advance(4, true, rules.KingPressure.exitDistance), 4);
            Assert.False(pressure.Draining);
            // The first call after the drain has stopped returns 0 even at distance 0.
            Assert.Equal(0f, pressure.Advance(5, true, 0));

            var rewards = new MammothRunRewards(rules.Reward);
            rewards.BeginAttempt(1, 0);
            // The encounter key gets the acorn reward on its first grant and 0 on any later one.
            Assert.Equal(rules.Reward.acorns, rewards.Grant("winter-1-4"));
            Assert.Equal(0, rewards.Grant("winter-1-4"));
            // A kill turns on the gather buff, whose time factor comes straight from the rules.
            Assert.True(rewards.OnKill());
            Assert.Equal(rules.Reward.gatherTimeFactor, rewards.GatherTimeFactor);
            // Retrying the same segment restores the buff as it was on entry; a new run clears it.
            rewards.BeginAttempt(1, 0);
            Assert.False(rewards.GatherBuff);
            Assert.False(rewards.Granted("winter-1-4"));
            rewards.OnKill();
            // A different first argument starts a new run, which drops the buff that the previous
            // kill set.
            rewards.BeginAttempt(2, 0);
            Assert.False(rewards.GatherBuff);
        }
    }
}
