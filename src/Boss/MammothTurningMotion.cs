using UnityEngine;

namespace CallaDex.Boss
{
    // Turns the boss's visible shell toward the actor's heading at a limited rate and reports
    // a TurnLeft/Right pose while moving or a PivotLeft/Right pose while standing, whose phase
    // advances with travel and rotation. Attacks keep their own pose; frozen time holds still.
    public sealed class MammothTurningMotion
    {
        public const float ModelTravelPerCycle = .24f, TurnDegreesPerCycle = 30f, PivotDegreesPerCycle = 40f;
        public readonly struct Pose
        {
            public readonly string State;
            public readonly float Phase;
            public readonly float Weight;
            public readonly bool HasPhase;
            public Pose(string state, float phase, float weight)
            { State = state; Phase = phase; Weight = weight; HasPhase = true; }
        }
        private readonly Transform actor, visual;
        private readonly Quaternion restRotation;
        private float yaw, phase, weight, signedWeight;
        private int direction = 1;
        private bool pivot;
        public float Yaw => yaw;
        public float MetersPerCycle => ModelTravelPerCycle *
            (visual != null ? Mathf.Abs(visual.lossyScale.x) : 10.1827f);
        public Pose Current => new Pose(pivot
            ? (direction > 0 ? "PivotRight" : "PivotLeft") : (direction > 0 ? "TurnRight" : "TurnLeft"),
            phase, weight);

        public MammothTurningMotion(Transform owner, Animator animator)
        {
            actor = owner;
            if (animator != null)
            {
                // Rotate the direct child of the actor that holds the animator, not only the animator itself.
                visual = animator.transform;
                while (visual.parent != null && visual.parent != actor) visual = visual.parent;
                // The animator must sit under the actor and not be the actor itself; otherwise no
                // shell is turned.
                if (visual == actor || visual.parent != actor) visual = null;
            }
            restRotation = visual != null ? visual.localRotation : Quaternion.identity;
            Reset();
        }
        // travel = metres covered since the last frame; <0 means use the chase speed * dt.
        // attackOwnsPose leaves animation control to the attack.
        public Pose Advance(float dt, bool moving, MammothAttacks attack = null,
            bool frozen = false, float travel = -1, bool attackOwnsPose = false)
        {
            if (visual == null) return default;
            if (frozen) { Apply(); return Current; }
            // Caps a long frame at 0.1 s so a hitch cannot turn or advance the cycle in one large
            // jump.
            dt = Mathf.Clamp(dt, 0, .1f);
            if (travel < 0) travel = moving ? MammothRules.Current.Chase.speed * dt : 0;
            float error = Mathf.DeltaAngle(yaw, actor.eulerAngles.y);
            bool attackActive = attackOwnsPose || attack != null && attack.Busy;
            var chase = MammothRules.Current.Chase;
            // Outside attacks the rate is the faster of the turn and pivot rates, whether moving
            // or standing.
            float maxTurn = attackActive ? 720 : Mathf.Max(chase.turnDegreesPerSecond, chase.pivotDegreesPerSecond);
            float movement = Mathf.Clamp(error, -maxTurn * dt, maxTurn * dt);
            // yaw stays in [0, 360), matching eulerAngles.y, so DeltaAngle takes the short way
            // round.
            yaw = Mathf.Repeat(yaw + movement, 360);
            if (attackActive)
            {
                // During the telegraph the shell keeps turning toward the actor; otherwise it snaps to it.
                weight = signedWeight = 0;
                if (attack == null || attack.Phase != MammothAttackPhase.Telegraph) yaw = actor.eulerAngles.y;
                Apply();
                return default;
            }
            // At most a quarter cycle of travel counts per frame, so a teleport cannot spin the
            // phase.
            travel = Mathf.Clamp(travel, 0, MetersPerCycle * .25f);
            float cycles = moving
                ? Mathf.Max(travel / Mathf.Max(.01f, MetersPerCycle), Mathf.Abs(movement) / TurnDegreesPerCycle)
                : Mathf.Abs(movement) / PivotDegreesPerCycle;
            // Phase wraps at 1000 cycles to keep float precision, not at 1; callers presumably use
            // only the fraction.
            phase = Mathf.Repeat(phase + cycles, 1000);
            bool active = Mathf.Abs(movement) > .0001f;
            // Pivot or turn is chosen only while actually rotating, so the last pose kind is kept
            // while fading out.
            if (active) pivot = !moving;
            float target = active ? moving
                ? Mathf.Clamp01(Mathf.Abs(movement) / Mathf.Max(.0001f, cycles * TurnDegreesPerCycle)) : 1f : 0f;
            // The signed weight eases at 5 per second, so reversing turn direction passes through
            // zero instead of flipping the pose.
            signedWeight = Mathf.MoveTowards(signedWeight, target * (movement >= 0 ? 1 : -1), dt * 5);
            weight = Mathf.Abs(signedWeight);
            // Direction holds its last sign once weight reaches zero so the fading pose does not
            // swap sides.
            if (weight > .0001f) direction = signedWeight > 0 ? 1 : -1;
            Apply();
            return Current;
        }
        private void Apply()
        {
            // yaw is the shell's absolute yaw; the rotation is applied relative to the actor.
            visual.localRotation = Quaternion.Euler(0, Mathf.DeltaAngle(actor.eulerAngles.y, yaw), 0) * restRotation;
        }
        public void Reset()
        {
            yaw = actor.eulerAngles.y;
            phase = weight = signedWeight = 0; direction = 1; pivot = false;
            if (visual != null) visual.localRotation = restRotation;
        }
    }
}
