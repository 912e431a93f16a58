using System;

namespace CallaDex.Player
{
    /// <summary>
    /// Purchased rank in the ordered solo/team stamina trees. Stage 3 grants the
    /// sole charge rank.
    /// </summary>
    public static class SprintUpgradeRules
    {
        public const uint MaxStage = 3;

        /// <summary>
        /// Charge depends on stage alone, reached at the maximum stage 3.
        /// </summary>
        public static bool HasCharge(uint stage) => stage >= 3;

        public static float SpeedMultiplier(uint stage) => 1f + 0.10f * Clamp(stage);

        public static float DrainMultiplier(uint stage) => 1f - 0.10f * Clamp(stage);

        public static float RecoveryMultiplier(uint stage) => 1f + 0.15f * Clamp(stage);

        /// <summary>
        /// Stat bonuses stop at stage 2: stage 2 and stage 3 both give 1.2x speed, 0.8x drain and
        /// 1.3x recovery.
        /// </summary>
        private static uint Clamp(uint stage) => Math.Min(stage, 2);
    }

    /// <summary>
    /// Observable stamina meter. Call Advance once per fixed simulation tick; it does
    /// no Unity work and is deliberately deterministic.
    /// </summary>
    public sealed class SprintStamina
    {
        public const float Maximum = 100f;
        public const float DrainPerSecond = 25f;
        public const float RecoveryPerSecond = 35f;
        /// <summary>Solo's slower drain: a lone survivor's window stretches to about 6.7s.</summary>
        public const float SoloDrainPerSecond = 15f;
        /// <summary>Solo's faster recovery: a shorted sprint refills to full in 2.22s.</summary>
        public const float SoloRecoveryPerSecond = 45f;
        /// <summary>Seconds a normal sprint attempt waits before recovery starts.</summary>
        public const float RecoveryDelay = 1f;
        /// <summary>
        /// An exhausted meter must refill to this before sprinting can resume.
        /// </summary>
        public const float RestartThreshold = 10f;
        private const float Epsilon = .0001f;

        /// <summary>Whether the solo drain and recovery rates apply instead of the team ones.</summary>
        public bool IsSolo { get; set; }

        /// <summary>
        /// Ordered Solo or Team Stamina purchases. Stage 1 is
        /// +10% speed/≈10% lower drain/+15% recovery; top stage is ≈20/20/30.
        /// </summary>
        public uint UpgradeStage { get; set; }

        /// <summary>
        /// Team at stage 2: 25 × 0.8 = 20 per second, so a full meter lasts 5 s.
        /// </summary>
        public float DrainRate => (IsSolo ? SoloDrainPerSecond : DrainPerSecond) * SprintUpgradeRules.DrainMultiplier(UpgradeStage);

        /// <summary>
        /// Solo at stage 2: 45 × 1.3 = 58.5 per second.
        /// </summary>
        public float RecoveryRate => (IsSolo ? SoloRecoveryPerSecond : RecoveryPerSecond) * SprintUpgradeRules.RecoveryMultiplier(UpgradeStage);

        /// <summary>Fires when the owner-local empty-crossing edge spends or owner-only recovery restores the one charge.</summary>
        public event Action<bool> ChargeChanged;

        private double current = Maximum;
        private double recoveryDelayRemaining;
        private bool chargeAvailable = true;
        private bool dead;

        /// <summary>Adopts the authorized life's charge identity after a public snapshot.</summary>
        public void ReconcileCharge(bool available) => chargeAvailable = available;

        public float Current => (float)current;

        public float Ratio => Current / Maximum;

        public bool IsSprinting { get; private set; }

        public bool IsExhausted { get; private set; }

        public bool IsFull => current >= Maximum;

        /// <summary>Whether this life's one future charge can be spent — false once it fires, and forever after death.</summary>
        public bool ChargeAvailable => !dead && SprintUpgradeRules.HasCharge(UpgradeStage) && chargeAvailable;

        /// <summary>A life's charge has fired and its meter is climbing back toward Full.</summary>
        public bool ChargeRecovering => !dead && SprintUpgradeRules.HasCharge(UpgradeStage) && !chargeAvailable && !IsFull;

        /// <summary>Spends a fixed amount of stamina for a non-sprint action and restarts the recovery wait.</summary>
        public bool TrySpend(float amount)
        {
            // Non-finite, zero or negative amounts, and amounts above Maximum, are rejected
            // without spending.
            if (dead || !float.IsFinite(amount) || amount <= 0f || amount > Maximum) return false;
            if (current < amount) return false;
            current -= amount;
            IsExhausted = IsExhausted || current <= 0;
            DelayRecovery();
            return true;
        }

        /// <summary>Restarts the post-attempt wait after a non-sprint stamina action.</summary>
        public void DelayRecovery()
        {
            IsSprinting = false;
            recoveryDelayRemaining = RecoveryDelay;
        }

        /// <summary>Marks the player dead and freezes the meter — no charge can fire, and recovery stays disarmed for good.</summary>
        public void DiscardLife()
        {
            // Stays dead until Reset; Advance and TrySpend do nothing meanwhile.
            dead = true;
            chargeAvailable = false;
            current = recoveryDelayRemaining = 0;
            IsSprinting = false;
            IsExhausted = true;
        }

        /// <summary>Advances exactly deltaTime.</summary>
        public float Advance(float deltaTime, bool wantsToSprint, bool canRecover = true)
        {
            // Zero, negative or non-finite steps return 0 and change nothing.
            if (dead || deltaTime <= 0f || !float.IsFinite(deltaTime)) return 0f;
            if (wantsToSprint && !IsExhausted && current > 0)
            {
                double consumed = Drain(deltaTime);
                // This can fire at most once per tick, because the flag is cleared before the
                // refill.
                if (current <= 0 && ChargeAvailable)
                {
                    // The charge refills the meter on the emptying tick; any unused
                    // remainder of the tick becomes the charge's first drain.
                    chargeAvailable = false;
                    current = Maximum;
                    ChargeChanged?.Invoke(false);
                    // Example: at team rate with 10 left, a 1 s tick drains 0.4 s to empty, then
                    // spends the remaining 0.6 s on the refilled meter.
                    consumed += Drain(deltaTime - consumed);
                }
                IsExhausted = current <= 0;
                IsSprinting = !IsExhausted;
                // Sprinting always rearms the full wait, so recovery begins only after the delay
                // has elapsed since the last sprint.
                recoveryDelayRemaining = RecoveryDelay;
                if (canRecover) Recover(Math.Max(0, deltaTime - consumed));
                // Fraction of the tick actually spent draining, from 0 to 1, with deltaTime known
                // positive here.
                return (float)(consumed / deltaTime);
            }

            IsSprinting = false;
            if (canRecover) Recover(deltaTime);
            return 0f;
        }

        private double Drain(double seconds)
        {
            // Drain is computed through time to empty, so emptying lands exactly on 0 instead of a
            // tiny residue.
            double timeToEmpty = current / DrainRate;
            double consumed = Math.Min(seconds, timeToEmpty);
            // Exact division also lands at +0 for double(100/25/4); do not rely on
            // floating subtraction cancellation to cross an empty boundary.
            current = consumed >= timeToEmpty ? 0 : current - consumed * DrainRate;
            return consumed;
        }

        private void Recover(double seconds)
        {
            double delaySpent = Math.Min(seconds, recoveryDelayRemaining);
            recoveryDelayRemaining -= delaySpent;
            double recoveringSeconds = Math.Max(0, seconds - delaySpent);
            double recovered = recoveringSeconds * RecoveryRate;
            double before = current;
            current = Math.Min(Maximum, current + recovered);
            // Snaps a value that rounds to 100 as a float to exactly Maximum, so IsFull and the
            // charge restore both see it.
            if ((float)current == Maximum) current = Maximum;

            // Clear exhaustion at the restart threshold, tolerating a rounding shortfall.
            if (IsExhausted && current >= RestartThreshold - Epsilon)
            {
                // Lifts a value just under the threshold to exactly 10, so the meter always shows
                // at least the threshold.
                current = Math.Max(current, RestartThreshold);
                IsExhausted = false;
            }

            if (!chargeAvailable && SprintUpgradeRules.HasCharge(UpgradeStage) &&
                recovered > 0 && before < Maximum && current >= Maximum)
            {
                chargeAvailable = true;
                ChargeChanged?.Invoke(true);
            }
        }

        /// <summary>Releases hold-sprint intent but preserves stamina and recovery delay.</summary>
        public void Stop() => IsSprinting = false;

        /// <summary>Begins a newly-spawned life with a discrete exact-Full meter and no wait.</summary>
        public void Reset()
        {
            current = Maximum;
            dead = false;
            chargeAvailable = true;
            IsSprinting = IsExhausted = false;
            recoveryDelayRemaining = 0;
        }
    }
}
