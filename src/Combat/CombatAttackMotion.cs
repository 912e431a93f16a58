/*
 * Computes a first-person tool pose for an attack at a given elapsed time. Swords are handed to
 * SwordClipMotion, while other tools blend from neutral to ready, hit, follow and back to neutral
 * across four timed phases. Weight gives a fade factor on the same timeline, and Reverse derives a
 * direction flag from a request id.
 */
using UnityEngine;
using CallaDex.Resource;
using ToolMotion = CallaDex.Player.FirstPersonToolMotion;

namespace CallaDex.Combat
{
    public static class CombatAttackMotion
    {
        public const float ReadyAt = 0.11f, HitAt = 0.18f, FollowAt = 0.28f, EndAt = 0.45f;
        /// <summary>
        /// True only for nonzero even ids: 4 gives true, while 3 and 0 give false.
        /// </summary>
        public static bool Reverse(uint requestId) { return requestId != 0 && (requestId & 1) == 0; }
        public static float Weight(float seconds)
        {
            // Ramps up over the first 0.06 s and down over the last 0.12 s, clamped to 0..1; at
            // 0.36 s, min(6, 0.75) gives 0.75.
            return Mathf.Clamp01(Mathf.Min(seconds / 0.06f, (EndAt - seconds) / 0.12f));
        }
        private static float Segment(float seconds, out int key)
        {
            float start, end;
            if (seconds < ReadyAt) { key = 0; start = 0f; end = ReadyAt; }
            else if (seconds < HitAt) { key = 1; start = ReadyAt; end = HitAt; }
            else if (seconds < FollowAt) { key = 2; start = HitAt; end = FollowAt; }
            else { key = 3; start = FollowAt; end = EndAt; }
            float t = Mathf.Clamp01((seconds - start) / (end - start));
            // Phase 1 (ready to hit) eases in quadratically, accelerating toward the hit; the
            // other phases use smooth step.
            return key == 1 ? t * t : Mathf.SmoothStep(0f, 1f, t);
        }
        public static ToolMotion.Pose FirstPerson(ToolType tool, float seconds, bool reverse)
        {
            var neutral = new ToolMotion.Pose(Vector3.zero, Vector3.zero);
            // Outside the open interval (0, EndAt) the pose stays neutral.
            if (seconds <= 0f || seconds >= EndAt) return neutral;
            if (tool == ToolType.Sword) return SwordClipMotion.FirstPerson(seconds, reverse);
            ToolMotion.Pose ready, hit, follow;
            switch (tool)
            {
                case ToolType.Axe:
                    ready = Pose(.02f, .12f, -.08f, -65, -10, 15); hit = Pose(-.07f, -.02f, .20f, 35, -10, 15); follow = Pose(-.08f, -.11f, .14f, 65, -10, 15);
                    break;
                case ToolType.Pickaxe:
                    ready = Pose(-.03f, .16f, -.05f, -45, 8, -10); hit = Pose(-.03f, .01f, .24f, 70, 8, -10); follow = Pose(-.03f, -.09f, .20f, 85, 8, -10);
                    break;
                case ToolType.Shovel:
                    ready = Pose(.15f, -.02f, -.04f, 20, 65, 65); hit = Pose(-.12f, .01f, .20f, 20, -20, 80); follow = Pose(-.22f, -.02f, .10f, 20, -60, 90);
                    break;
                default:
                    // Axe, Pickaxe and Shovel have their own pose sets; every other tool uses this
                    // one.
                    ready = Pose(.01f, .02f, -.10f, -10, 5, -10); hit = Pose(-.04f, .03f, .65f, 5, -5, -65); follow = Pose(-.03f, .02f, .52f, 5, -5, -65);
                    break;
            }
            // At 0.145 s the phase is 1 with t = 0.5, which squares to 0.25, so the pose is a
            // quarter of the way from ready to hit.
            float t = Segment(seconds, out var phase);
            return phase switch
            {
                0 => ToolMotion.Pose.Lerp(neutral, ready, t), 1 => ToolMotion.Pose.Lerp(ready, hit, t),
                2 => ToolMotion.Pose.Lerp(hit, follow, t), _ => ToolMotion.Pose.Lerp(follow, neutral, t)
            };
        }
        private static ToolMotion.Pose Pose(float x, float y, float z, float rx, float ry, float rz)
        {
            return new ToolMotion.Pose(new Vector3(x, y, z), new Vector3(rx, ry, rz));
        }
    }
}
