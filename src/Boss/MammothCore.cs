/*
 * Tracks a Mammoth boss through the phases Asleep, Waking, Awake and Dead, with the caller passing
 * the current time to each call. Max HP is fixed at construction from the starting player count.
 * Entering the area or taking an applied hit wakes the boss and records the cause, the first
 * target and when waking ends. Tick must be called to move Waking to Awake once that time arrives,
 * and CanAct also waits for it.
 */
using System;
using CallaDex.Combat;

namespace CallaDex.Boss
{
    /// <summary>Authoritative Mammoth state with injected time.</summary>
    public sealed class MammothCore
    {
        private readonly MammothRules rules;
        private readonly MammothEncounterArea area;

        public MammothCore(MammothRules rules, MammothEncounterArea area, int startingPlayers)
        {
            this.rules = rules ?? throw new ArgumentNullException(nameof(rules));
            this.area = area ?? throw new ArgumentNullException(nameof(area));
            MaxHp = rules.MaxHp(startingPlayers);
            Hp = MaxHp;
        }

        public MammothPhase Phase { get; private set; } = MammothPhase.Asleep;
        public MammothWakeCause WakeCause { get; private set; } = MammothWakeCause.None;
        public float MaxHp { get; }
        public float Hp { get; private set; }
        public ulong FirstTarget { get; private set; }
        public double WakeStartedAt { get; private set; }
        public double AwakeAt { get; private set; }
        public double DiedAt { get; private set; }
        public bool Alive => Phase != MammothPhase.Dead;
        public bool CanAct(double now) => Phase == MammothPhase.Awake && now >= AwakeAt;

        /// <summary>
        /// Only an entry while asleep wakes the boss. A player id of 0, a non-finite time or a
        /// point outside the area is rejected.
        /// </summary>
        public bool TryEnter(ulong player, double x, double z, double now)
        {
            if (Phase != MammothPhase.Asleep || player == 0 || !double.IsFinite(now) || !area.Contains(x, z)) return false;
            Wake(MammothWakeCause.Entered, player, now);
            return true;
        }

        /// <summary>
        /// If the boss is dead or the time is not finite, this reports a Miss with the current Hp
        /// and changes nothing. A killing blow on a sleeping boss both wakes it and marks it dead
        /// in the same call.
        /// </summary>
        public HitOutcome ApplyDamage(ulong attacker, float damage, double now, out bool woke)
        {
            woke = false;
            if (Phase == MammothPhase.Dead || !double.IsFinite(now)) return new HitOutcome(HitResult.Miss, 0f, Hp);
            var outcome = CombatHealthRules.ApplyHit(Hp, damage, 0, now);
            // Only Hit and Killed results change Hp or wake the boss here. Any other result
            // returns without being applied.
            if (outcome.Result != HitResult.Hit && outcome.Result != HitResult.Killed) return outcome;
            Hp = outcome.HpAfter;
            if (Phase == MammothPhase.Asleep) { Wake(MammothWakeCause.Damaged, attacker, now); woke = true; }
            if (outcome.Result == HitResult.Killed) { Phase = MammothPhase.Dead; DiedAt = now; }
            return outcome;
        }

        public bool Tick(double now)
        {
            // Returns true only on the call that switches Waking to Awake; later calls return
            // false.
            if (Phase != MammothPhase.Waking || !double.IsFinite(now) || now < AwakeAt) return false;
            Phase = MammothPhase.Awake;
            return true;
        }

        /// <summary>
        /// Example: with WakeSeconds 3 and now 10, AwakeAt becomes 13.
        /// </summary>
        private void Wake(MammothWakeCause cause, ulong target, double now)
        {
            Phase = MammothPhase.Waking;
            WakeCause = cause;
            FirstTarget = target;
            WakeStartedAt = now;
            AwakeAt = now + rules.WakeSeconds;
        }
    }
}
