/*
 * Holds the keyframed viewmodel poses for tool swings. Duration gives each tool's cycle length in
 * seconds. Evaluate maps a 0..1 progress to a Pose by blending between rest and three per-tool
 * keyframes. Any tool without keyframes gets a procedural punch instead.
 */
using UnityEngine;

namespace CallaDex.Player
{
    public static class FirstPersonToolMotion
    {
        public readonly struct Pose
        {
            public readonly Vector3 Position;
            public readonly Quaternion Rotation;
            /// <summary>
            /// Takes Euler angles in degrees and stores them as a quaternion.
            /// </summary>
            public Pose(Vector3 position, Vector3 euler)
            {
                Position = position;
                Rotation = Quaternion.Euler(euler);
            }

            public Pose(Vector3 position, Quaternion rotation)
            {
                Position = position;
                Rotation = rotation;
            }

            /// <summary>
            /// Positions blend linearly and rotations by spherical interpolation, so t = 0.5 sits
            /// halfway on both.
            /// </summary>
            public static Pose Lerp(Pose a, Pose b, float t) => new(Vector3.Lerp(a.Position, b.Position, t), Quaternion.Slerp(a.Rotation, b.Rotation, t));
        }

        public static float Duration(Resource.ToolType tool) => tool switch
        {
            Resource.ToolType.Axe => .72f,
            Resource.ToolType.Pickaxe => .82f,
            Resource.ToolType.Shovel => 1.02f,
            _ => .55f
        };

        // From rest, the tool is raised, strikes with an accelerating motion,
        // holds briefly, follows through, then settles back to rest.
        // Rotations are Euler degrees: X pitch, Y yaw, Z roll.
        public static Pose Evaluate(Resource.ToolType tool, float progress)
        {
            var rest = new Pose(Vector3.zero, Vector3.zero);
            // Both ends of the cycle are rest, so a loop that wraps around joins without a jump.
            if (progress <= 0 || progress >= 1) return rest;
            Pose up, strike, follow; float startEnd, strikeEnd, holdEnd, followEnd;
            switch (tool)
            {
                case Resource.ToolType.Axe:
                    up = new(new Vector3(.035f, .015f, .055f), new Vector3(-20.2901f, -9.2857f, 42.72182f));
                    strike = new(new Vector3(-.13f, .08f, .13f), new Vector3(-2.0457f, -.8932f, 41.07268f));
                    follow = new(new Vector3(-.17f, .025f, .14f), new Vector3(6.20048f, 2.71774f, 41.20396f));
                    // Each tool's four marks must increase, or a stage gets a zero or negative
                    // span and its divisions break.
                    startEnd = .25f; strikeEnd = .45f; holdEnd = .52f; followEnd = .72f;
                    break;
                case Resource.ToolType.Pickaxe:
                    up = new(new Vector3(-.015f, .04f, .075f), new Vector3(15.31020f, 6.01728f, 17.47855f));
                    strike = new(new Vector3(-.08f, .07f, .12f), new Vector3(70.31020f, 6.01727f, 17.47854f));
                    follow = new(new Vector3(-.085f, .025f, .135f), new Vector3(77.31023f, 6.01727f, 17.47853f));
                    startEnd = .30f; strikeEnd = .46f; holdEnd = .56f; followEnd = .74f;
                    break;
                case Resource.ToolType.Shovel:
                    up = new(new Vector3(.015f, .025f, .025f), new Vector3(85f, -10f, -6f));
                    strike = new(new Vector3(.080218f, .036502f, .297056f), new Vector3(85f, -10f, -6f));
                    follow = new(new Vector3(-.075f, .06f, .11f), new Vector3(18f, 5f, -16f));
                    startEnd = .18f; strikeEnd = .40f; holdEnd = .50f; followEnd = .76f;
                    break;
                default:
                    // Bare hand: a short punch.
                    float punch = Mathf.Sin(Mathf.Sqrt(progress) * Mathf.PI);
                    // The punch peaks at progress 0.25, where the square root is 0.5 and the sine
                    // is 1. It eases back to zero at 1, pushing forward up to .035 and pitching up
                    // to 32 degrees.
                    return new(new Vector3(0, 0, punch * .035f), new Vector3(punch * 32, 0, 0));
            }
            if (progress < startEnd)
                return Pose.Lerp(rest, up, Smooth(progress / startEnd));
            if (progress < strikeEnd)
            {
                // Squaring t eases in so the swing speeds up into the strike. For the axe at
                // progress 0.35, t is 0.5 and the pose is a quarter of the way from up to strike.
                float t = (progress - startEnd) / (strikeEnd - startEnd);
                return Pose.Lerp(up, strike, t * t);
            }
            // Holds the strike pose unchanged until holdEnd.
            if (progress < holdEnd)
                return strike;
            if (progress < followEnd)
                return Pose.Lerp(strike, follow, Smooth((progress - holdEnd) / (followEnd - holdEnd)));
            // Settling spans followEnd to 1, so for the axe at progress 0.86 the fraction is 0.5,
            // and smoothing leaves it at 0.5.
            return Pose.Lerp(follow, rest, Smooth((progress - followEnd) / (1 - followEnd)));
        }

        /// <summary>
        /// Smoothstep, 3t² − 2t³: it starts and ends with zero slope and maps 0.5 to 0.5.
        /// </summary>
        static float Smooth(float t) => t * t * (3 - 2 * t);
    }
}
