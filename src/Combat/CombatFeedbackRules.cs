/*
 * Holds the plain data structs and pure rules that decide combat feedback without touching scenes
 * or sessions. Plan reads a CombatEvent and the local player id and returns which impact, shield,
 * damage edge and sound the view should present. ForAttacker reads an AttackResolution and a
 * camera intensity and returns the attacker's crosshair mark and kick. Feel supplies the
 * per-weapon numbers behind that kick.
 */
using CallaDex.Core;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Combat
{
    /// <summary>A weapon's landing feel.</summary>
    public readonly struct WeaponFeel
    {
        public readonly float PauseSeconds;
        /// <summary>
        /// This is the kick angle that the presenter passes to CombatCameraKick.Add, already scaled
        /// by camera intensity in AttackerFeedback.
        /// </summary>
        public readonly float CameraDegrees;
        public readonly float ReturnSeconds;

        public WeaponFeel(float pauseSeconds, float cameraDegrees, float returnSeconds)
        {
            PauseSeconds = pauseSeconds;
            CameraDegrees = cameraDegrees;
            ReturnSeconds = returnSeconds;
        }
    }

    /// <summary>What one combat event asks the view to show. Pure data.</summary>
    public readonly struct CombatFeedbackPlan
    {
        /// <summary>
        /// As produced by Plan, Impact and Shield are never both true: Hit and Killed set Impact,
        /// and Guarded sets Shield.
        /// </summary>
        public readonly bool Impact;
        public readonly bool Shield;
        public readonly bool LocalDamage;
        public readonly CombatFeedbackSound Sound;
        /// <summary>
        /// The weapon number is copied from the event; Present may replace it when choosing a
        /// sound.
        /// </summary>
        public readonly int Weapon;

        public CombatFeedbackPlan(bool impact, bool shield, bool localDamage, CombatFeedbackSound sound, int weapon)
        {
            Impact = impact;
            Shield = shield;
            LocalDamage = localDamage;
            Sound = sound;
            Weapon = weapon;
        }

        /// <summary>
        /// Plan returns default for a null event or an unlisted outcome, and Present treats an
        /// empty plan as nothing to show.
        /// </summary>
        public bool IsEmpty => !Impact && !Shield && !LocalDamage && Sound == CombatFeedbackSound.None;
    }

    /// <summary>The attacker's own feedback for a confirmed swing.</summary>
    public readonly struct AttackerFeedback
    {
        public readonly bool CrosshairMark;
        public readonly float PauseSeconds;
        public readonly float CameraDegrees;
        public readonly float ReturnSeconds;

        public AttackerFeedback(bool crosshairMark, float pauseSeconds, float cameraDegrees, float returnSeconds)
        {
            CrosshairMark = crosshairMark;
            PauseSeconds = pauseSeconds;
            CameraDegrees = cameraDegrees;
            ReturnSeconds = returnSeconds;
        }
    }

    /// <summary>
    /// Pure functions over the incoming authority value — no Unity object, no network session — so
    /// the feedback plan is testable without a scene.
    /// </summary>
    public static class CombatFeedbackRules
    {
        /// <summary>
        /// These are durations in seconds.
        /// </summary>
        public const float FlashSeconds = 0.08f;
        public const float PulseSeconds = 0.08f;
        public const float PulseMinInterval = 0.2f;
        public const float CrosshairSeconds = 0.1f;
        public const float DamageEdgeSeconds = 0.12f;
        public const float ShieldSeconds = 0.15f;
        public const float BossTintSeconds = 0.18f;

        /// <summary>The boss hit tint: coral, with red above 1.</summary>
        public static readonly Color BossTint = new Color(1.25f, 0.32f, 0.26f, 1f);

        /// <summary>
        /// Any unlisted weapon gets the last row. For example, an axe yields a 0.065 s pause, 0.35
        /// degrees and a 0.1 s return, and a shovel's camera value is 0.2.
        /// </summary>
        public static WeaponFeel Feel(int weapon) => weapon switch
        {
            WeaponKind.Sword   => new WeaponFeel(0.045f, 0.25f, 0.08f),
            WeaponKind.Axe     => new WeaponFeel(0.065f, 0.35f, CrosshairSeconds),
            WeaponKind.Pickaxe => new WeaponFeel(0.050f, 0.25f, 0.08f),
            WeaponKind.Shovel  => new WeaponFeel(0.040f, PulseMinInterval, 0.08f),
            _                  => new WeaponFeel(0.025f, CrosshairSeconds, 0.06f),
        };

        public static CombatFeedbackPlan Plan(CombatEvent combatEvent, ulong localPlayerId)
        {
            // A null event produces an empty plan.
            if (combatEvent == null) return default;
            switch (combatEvent.Outcome)
            {
                case CombatOutcome.Hit:
                case CombatOutcome.Killed:
                    var killed = combatEvent.Outcome == CombatOutcome.Killed;
                    // LocalDamage is set only for a hit or kill on the local player. A kill swaps
                    // the hit sound for the kill sound.
                    return new CombatFeedbackPlan(true, false, IsLocalPlayer(combatEvent.Target, localPlayerId), killed ? CombatFeedbackSound.Kill : CombatFeedbackSound.Hit, combatEvent.Weapon);
                case CombatOutcome.Guarded:
                    // A guarded hit shows only the shield and the guard sound, with no damage edge
                    // even when the local player is the target.
                    return new CombatFeedbackPlan(false, true, false, CombatFeedbackSound.Guard, combatEvent.Weapon);
                default:
                    return default;
            }
        }

        /// <summary>
        /// The attacker's own escalation. A report that arrives late or after the attack was
        /// cancelled locally earns nothing but the crosshair mark; a verdict that is not a hit earns
        /// nothing.
        /// </summary>
        public static AttackerFeedback ForAttacker(in AttackResolution resolution, float cameraIntensity)
        {
            // A bow shot only marks the crosshair; it carries no weapon feel.
            if (resolution.Event?.Weapon == WeaponKind.Bow)
                return new AttackerFeedback(resolution.Verdict == AttackVerdict.Approved && !resolution.CanceledLocally && (resolution.Event.Outcome == CombatOutcome.Hit || resolution.Event.Outcome == CombatOutcome.Killed), 0f, 0f, 0f);

            // Any verdict other than Approved, or a missing event, earns nothing, not even the
            // crosshair.
            if (resolution.Verdict != AttackVerdict.Approved || resolution.Event == null) return default;
            switch (resolution.Event.Outcome)
            {
                case CombatOutcome.Hit:
                case CombatOutcome.Killed:
                    // A late or locally cancelled hit still marks the crosshair, but it gets no
                    // pause and no kick.
                    if (resolution.Late || resolution.CanceledLocally) return new AttackerFeedback(true, 0f, 0f, 0f);
                    var feel = Feel(resolution.Event.Weapon);
                    // For example, a sword at intensity 0.5 gives 0.25 × 0.5 = 0.125 degrees. A
                    // NaN or negative intensity gives zero, and the presenter then skips the kick.
                    var intensity = Clamp01(cameraIntensity);
                    return new AttackerFeedback(true, feel.PauseSeconds, feel.CameraDegrees * intensity, feel.ReturnSeconds);
                default:
                    return default;
            }
        }

        static bool IsLocalPlayer(CombatantRef target, ulong localPlayerId)
        {
            // A local id of zero never matches, so no target counts as local before the id is
            // known.
            return target != null && localPlayerId != 0UL && target.Kind == CombatantKind.Player && target.Id == localPlayerId;
        }

        static float Clamp01(float value)
        {
            if (float.IsNaN(value) || value <= 0f) return 0f;
            return value >= 1f ? 1f : value;
        }
    }
}
