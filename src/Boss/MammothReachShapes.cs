/*
 * Builds closed outlines on the ground plane for the mammoth's stab fan, a circle and the charge
 * lane. Each builder clears the caller's list and then fills it with points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Boss
{
    public static class MammothReachShapes
    {
        /// <summary>
        /// Uses sin for x and cos for y, so 0° points along +y and 90° along +x. This matches the
        /// yaw convention MammothMover uses.
        /// </summary>
        public static Vector2 Forward(float yawDegrees)
        {
            var direction = yawDegrees * Mathf.Deg2Rad;
            return new Vector2(Mathf.Sin(direction), Mathf.Cos(direction));
        }

        public static void Sweep(MammothAttackRules rules, Vector2 center, float yawDegrees, List<Vector2> into, int segments = 24)
        {
            into.Clear();
            // The fan starts and ends at the center so the outline closes. Its segments+1 arc
            // points go from yaw−half to yaw+half at radius StabReach; for example, a 90° stab
            // with 24 segments steps 3.75° per point.
            into.Add(center);
            var half = rules.stab.angleDegrees * 0.5f;
            for (var index = 0; index <= segments; index += 1)
                into.Add(center + Forward(yawDegrees - half + rules.stab.angleDegrees * index / segments) * rules.StabReach);
            into.Add(center);
        }

        public static void Circle(Vector2 center, float radius, List<Vector2> into, int segments = 48)
        {
            into.Clear();
            // Index runs to segments inclusive, so the last point (360°) repeats the first and
            // closes the ring.
            for (var index = 0; index <= segments; index += 1)
                into.Add(center + Forward(360f * index / segments) * radius);
        }

        public static void ChargeLane(MammothRules rules, Vector2 center, float yawDegrees, List<Vector2> into)
        {
            var lane = MammothChargeTelegraphRules.Lane(center, yawDegrees, rules);
            into.Clear();
            into.Add(lane.StartLeft);
            into.Add(lane.EndLeft);
            into.Add(lane.EndRight);
            into.Add(lane.StartRight);
            // Repeating StartLeft closes the lane quad.
            into.Add(lane.StartLeft);
        }
    }
}
