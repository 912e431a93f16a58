/*
 * Times a first-person tool or attack swing and turns its progress into a viewmodel pose. Advance
 * is fed every frame. While the player is working it keeps a looping swing at that tool's own
 * duration. PlayOnce instead starts a single attack that stops when its time runs out. Motion
 * reads the pose from FirstPersonToolMotion for loops or CombatAttackMotion for one-shots.
 * ReturnToRest and Pause act only on a running one-shot.
 */
using UnityEngine;

namespace CallaDex.Player
{
    public sealed class FirstPersonSwing
    {
        float duration = 0.55f;
        float elapsed;
        Resource.ToolType tool;
        bool active;
        bool once;
        bool reverse;
        bool returning;
        float returnElapsed;
        float returnDuration;
        FirstPersonToolMotion.Pose returnFrom;
        float pauseRemaining;
        public bool IsActive => active;
        public bool IsPaused => active && pauseRemaining > 0;
        public bool IsReturning => active && returning;
        public bool IsSwordAttack => active && once && tool == Resource.ToolType.Sword;
        /// <summary>
        /// During a return, elapsed stops advancing, so the attack weight stays at the progress
        /// where the return began. That weight fades linearly: halfway through returnDuration it is
        /// half.
        /// </summary>
        public float SwordWeight => Combat.CombatAttackMotion.Weight(Progress * 0.45f) * (returning ? Mathf.Clamp01(1 - returnElapsed / returnDuration) : 1);
        public float Progress => active ? Mathf.Clamp01(elapsed / duration) : 1;

        public FirstPersonToolMotion.Pose Motion
        {
            get
            {
                if (returning)
                {
                    // A sword return slides only the position back to zero and keeps the captured
                    // rotation; other one-shots blend both position and rotation to rest.
                    return IsSwordAttack
                        ? new FirstPersonToolMotion.Pose(Vector3.Lerp(returnFrom.Position, Vector3.zero, Mathf.Clamp01(returnElapsed / returnDuration)), returnFrom.Rotation)
                        : FirstPersonToolMotion.Pose.Lerp(returnFrom, Rest, Mathf.Clamp01(returnElapsed / returnDuration));
                }
                return once
                    ? Combat.CombatAttackMotion.FirstPerson(tool, Progress * 0.45f, reverse)
                    : FirstPersonToolMotion.Evaluate(tool, Progress);
            }
        }

        static FirstPersonToolMotion.Pose Rest => new(Vector3.zero, Vector3.zero);

        public void Play(Resource.ToolType type, float seconds)
        {
            tool = type;
            // Floors the duration at 0.05 s so Progress never divides by zero or by a tiny value.
            duration = Mathf.Max(0.05f, seconds);
            elapsed = 0;
            active = true;
            once = false;
            returning = false;
            pauseRemaining = 0;
        }

        public void PlayOnce(Resource.ToolType type, float seconds, bool reverseSlash = false)
        {
            // Play clears once, so the one-shot flags must be set after it.
            Play(type, seconds);
            once = true;
            reverse = reverseSlash;
        }

        public void ReturnToRest(float seconds)
        {
            if (!active || !once || returning) return;
            // Captures the current pose before returning is set, so Motion blends from where the
            // swing really was.
            returnFrom = Motion;
            returnDuration = Mathf.Max(.01f, seconds);
            returnElapsed = 0;
            returning = true;
        }

        public void Pause(float seconds)
        {
            if (active && once && !returning && seconds > 0)
                pauseRemaining = Mathf.Max(pauseRemaining, seconds);
        }
        public void Reset()
        {
            elapsed = 0;
            active = false;
            returning = false;
            pauseRemaining = 0;
        }

        public void Advance(float deltaTime, bool working, Resource.ToolType type)
        {
            if (float.IsNaN(deltaTime) || float.IsInfinity(deltaTime) || deltaTime <= 0) return;
            // A working frame replaces a one-shot, or a loop of a different tool, with a fresh
            // loop at that tool's own duration.
            if (working && type != Resource.ToolType.None && (!active || tool != type || once))
                Play(type, FirstPersonToolMotion.Duration(type));
            if (!active) return;
            if (returning)
            {
                returnElapsed += deltaTime;
                if (returnElapsed >= returnDuration)
                    Reset();
                return;
            }
            if (pauseRemaining > 0)
            {
                // Pause time is used up first: with 0.1 s of pause left and a 0.16 s frame, 0.06 s
                // goes to elapsed.
                float paused = Mathf.Min(pauseRemaining, deltaTime);
                pauseRemaining -= paused;
                deltaTime -= paused;
                if (deltaTime <= 0) return;
            }
            elapsed += deltaTime;
            if (elapsed < duration) return;
            if (working && type != Resource.ToolType.None)
            {
                // Still working, so the swing wraps instead of stopping: duration 0.72 and elapsed
                // 0.75 give 0.03.
                elapsed = Mathf.Repeat(elapsed, duration);
                return;
            }
            elapsed = duration;
            active = false;
        }
    }
}
