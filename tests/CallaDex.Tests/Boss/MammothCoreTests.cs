/*
 * Follows MammothCore through its life: it sleeps until a player enters the encounter area or hits
 * it, spends WakeSeconds waking with that player as its first target, then loses hp on each hit
 * until it reaches zero and dies.
 */
using CallaDex.Boss;
using CallaDex.Combat;
using Xunit;

namespace CallaDex.Tests.Boss
{
    public class MammothCoreTests
    {
        [Fact]
        public void TheWinterMammothWakesOnEntryTakesDamageOnAHitAndDiesAtZero()
        {
            var rules = MammothRules.Current;
            var area = rules.Encounter("winter-1-4");
            Assert.NotNull(area);
            // The core is built with the same argument later passed to rules.MaxHp, so max is its
            // starting hp.
            var core = new MammothCore(rules, area, 1);
            float max = rules.MaxHp(1);
            Assert.Equal(MammothPhase.Asleep, core.Phase);

            // A point two radiusX to the side of the centre lies outside the area, so player 5
            // does not wake it from there.
            Assert.False(core.TryEnter(5, area.centerX + area.radiusX * 2, area.centerZ, 1.0));
            Assert.True(core.TryEnter(5, area.centerX, area.centerZ, 1.0));
            Assert.Equal(MammothPhase.Waking, core.Phase);
            Assert.Equal(5ul, core.FirstTarget);
            // Waking ends exactly WakeSeconds after the entry at 1.0.
            Assert.False(core.Tick(1.0 + rules.WakeSeconds - 0.01));
            Assert.True(core.Tick(1.0 + rules.WakeSeconds));
            Assert.True(core.CanAct(1.0 + rules.WakeSeconds));

            // woke is false because the mammoth is already awake.
            var hit = core.ApplyDamage(6, 100f, 5.0, out bool woke);
            Assert.Equal(HitResult.Hit, hit.Result);
            Assert.False(woke);
            Assert.Equal(max - 100f, core.Hp);

            // Damage equal to max exceeds the remaining max − 100, so hp stops at 0 instead of
            // going negative.
            var kill = core.ApplyDamage(6, max, 6.0, out _);
            Assert.Equal(HitResult.Killed, kill.Result);
            Assert.Equal(0f, core.Hp);
            Assert.Equal(MammothPhase.Dead, core.Phase);
            Assert.False(core.Alive);
            // A dead mammoth reports any further hit as a miss.
            Assert.Equal(HitResult.Miss, core.ApplyDamage(6, 10f, 7.0, out _).Result);
        }

        [Fact]
        public void AHitWakesASleepingMammothAndAMissDoesNot()
        {
            var rules = MammothRules.Current;
            var core = new MammothCore(rules, rules.Encounter("winter-1-4"), 4);

            // Zero damage counts as a miss, so it neither wakes the mammoth nor changes its hp.
            Assert.Equal(HitResult.Miss, core.ApplyDamage(3, 0f, 1.0, out bool wokeOnMiss).Result);
            Assert.False(wokeOnMiss);
            Assert.Equal(MammothPhase.Asleep, core.Phase);
            Assert.Equal(core.MaxHp, core.Hp);

            // A positive hit wakes it, records Damaged as the cause and makes the attacker its
            // first target.
            core.ApplyDamage(3, 10f, 2.0, out bool woke);
            Assert.True(woke);
            Assert.Equal(MammothPhase.Waking, core.Phase);
            Assert.Equal(MammothWakeCause.Damaged, core.WakeCause);
            Assert.Equal(3ul, core.FirstTarget);
            Assert.Equal(core.MaxHp - 10f, core.Hp);
        }
    }
}
