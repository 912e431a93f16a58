using System;
using CallaDex.Network.Proto;

namespace CallaDex.Player
{
    /// <summary>
    /// Applies exact charge-life identity without allowing a same-frequency
    /// reset reveal to restart stamina at 100 again.
    /// </summary>
    public sealed class SprintChargeLife
    {
        public bool Waiting { get; private set; }

        private readonly SprintStamina stamina;
        /// <summary>
        /// life is the last server-confirmed life; physicalLife is the highest life reached
        /// locally; resetLife is the life the last reset belongs to.
        /// </summary>
        private uint? life;
        private uint? physicalLife;
        private uint? resetLife;
        private uint? pendingPhysicalLife;
        /// <summary>
        /// True while the last reset was not matched to a known life number.
        /// </summary>
        private bool unstampedReset = true;
        /// <summary>
        /// Lowest life number still accepted; only Reconcile's Empty branch and Died raise it, and
        /// it falls back to 0 only in BeginAttempt.
        /// </summary>
        private uint minimumLife;
        private bool preserveOnLocalReset;

        public SprintChargeLife(SprintStamina stamina)
        {
            this.stamina = stamina ?? throw new ArgumentNullException(nameof(stamina));
        }

        /// <summary>Starts a genuine new life before its spawn pose is applied.</summary>
        public void BeginAttempt()
        {
            // Clears every life identity, so the next snapshot claims this attempt.
            pendingPhysicalLife = life = resetLife = physicalLife = null;
            minimumLife = 0;
            Waiting = preserveOnLocalReset = false;
            unstampedReset = true;
            stamina.Reset();
        }

        /// <summary>
        /// Excludes the spent life before the player is unregistered, then
        /// publishes the process-local empty-bar moment which overlaps spawn.
        /// </summary>
        public void Died(uint? authorityLife = null)
        {
            // A local death cannot know Empty's replicated Life increment until the server has
            // applied it. Keep its deterministic fallback below a future lower-id reveal. Public
            // server ids count deaths (1, 2, ...), so a count-authority reset arriving before
            // its transition closure still reuses the one this client already advanced to.
            pendingPhysicalLife = authorityLife ??
                (physicalLife ?? life ?? minimumLife) + 1;
            // Keeps minimumLife from decreasing, so a stale snapshot for the dead life cannot
            // revive it.
            minimumLife = Math.Max(minimumLife, pendingPhysicalLife.Value);
            // True when a reset has already been applied for this or a later life; that reset's
            // full meter is kept instead of wiped.
            preserveOnLocalReset = resetLife.HasValue &&
                pendingPhysicalLife.HasValue &&
                resetLife.Value >= pendingPhysicalLife.Value;
            if (preserveOnLocalReset)
            {
                stamina.Stop();
                stamina.ReconcileCharge(available: false);
            }
            else
            {
                stamina.DiscardLife();
                unstampedReset = false;
            }
            Waiting = true;
        }

        public void ResetStamina()
        {
            // While waiting after a death that kept the meter, this does not reset stamina a
            // second time.
            if (!Waiting || !preserveOnLocalReset) stamina.Reset();
            if (Waiting && pendingPhysicalLife.HasValue)
            {
                // Taking the maximum keeps physicalLife from going backward when resets arrive out
                // of order.
                physicalLife = Math.Max(physicalLife ?? 0, pendingPhysicalLife.Value);
                if (!preserveOnLocalReset) resetLife = pendingPhysicalLife;
                unstampedReset = false;
            }
            else
            {
                resetLife = life;
                physicalLife = life;
                unstampedReset = life is null;
            }
            // A count-authority Life adopts this reveal without releasing the
            // process-local queue waiting for the complete transition closure.
        }

        /// <summary>
        /// Adopts ownership's predicted state only after the simulation tick belonging to its
        /// exact reset stamp has committed. The self-predicted host body still receives replicated
        /// snapshots for bracket interpolation, so charge identity is corrected at this edge too.
        /// </summary>
        public void Reconcile(SprintCharge canonical, SprintCharge predicted, bool executed)
        {
            // Any mismatch, an older life, or an executed body only withholds the charge; stamina
            // itself is not reset.
            if (canonical is null || predicted is null ||
                canonical.Life < minimumLife || predicted.Life != canonical.Life || executed)
            {
                // Unknown or backwards state cannot revive a dead life. A stale future snapshot
                // remains permission until a lower authoritative life claims prediction.
                stamina.ReconcileCharge(available: false);
            }
            else if (!canonical.Available && canonical.EventId == 0)
            {
                // Empty observation is final for this life. Do not let either an earlier or a
                // late lower-id Ready from an obsolete event restore the charge. Public Life
                // begins with zero before the first death, so the first Empty frame may name
                // the real first life even though startup fallback used count -1.
                minimumLife = Math.Max(minimumLife, canonical.Life);
                // The next local death numbers from this life instead of guessing.
                pendingPhysicalLife = canonical.Life;
                if (resetLife == canonical.Life || (unstampedReset && Waiting))
                {
                    // Host death-placement emitted the client's local reset before Empty.
                    // Owner-direct and remote peers both saw death first; adopt recovery.
                    stamina.ReconcileCharge(available: false);
                }
                else
                {
                    // Empty for a life this client never reset means that life is dead here too.
                    stamina.DiscardLife();
                    unstampedReset = false;
                }
                Waiting = true;
            }
            else
            {
                // Resets only when the confirmed life differs from the one already reset, so the
                // same life's reveal does not refill the meter twice.
                if (!unstampedReset && resetLife != canonical.Life) stamina.Reset();
                minimumLife = Math.Max(minimumLife, canonical.Life);
                life = resetLife = canonical.Life;
                physicalLife = Math.Max(physicalLife ?? 0, canonical.Life);
                unstampedReset = false;
                Waiting = preserveOnLocalReset = false;
                // Charge availability follows the prediction only after the life numbers agree.
                stamina.ReconcileCharge(predicted.Available);
            }
        }
    }
}
