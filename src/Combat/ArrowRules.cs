/*
 * Models a bow shot: charge sets damage, speed and a time scale, and the time scale sets gravity
 * and drag for a closed-form trajectory. Launch builds an ArrowTrajectory. Advance sweeps it over
 * a window of absolute time in fixed steps, testing each step's straight chord against target
 * cylinders, blocked cells, an obstacle test and the ground, and returns the earliest event or
 * null.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.Combat
{
    public static class ArrowRules
    {
        public const int BowWeapon = 5;
        public const double FullDrawSeconds = 1.5;
        public const double MinDrawSeconds = 0.5;
        public const double CooldownSeconds = 0;
        public const float DrawMovementMultiplier = 0.3f;

        public const double TimeScaleWeak = 2.25;
        public const double TimeScaleFull = 1.5;
        public const double MinDamage = 1;
        public const double BaseMinSpeed = 9, BaseMaxSpeed = 40;
        public const double BaseGravity = 9.8, MaxFlightSeconds = 15;
        public const uint SlowStage = 3;
        public static readonly double[] FullDrawDamage = { 6, 8, 10, 10 };
        public const double StepSeconds = 0.02, GroundY = 0, BaseDrag = 0.4;
        public const int Steps = (int)(MaxFlightSeconds / StepSeconds);
        public const double SelfHitGraceSeconds = 0.5;
        public const double OriginHeight = 0, OriginForward = 0.3;
        public const double PlayerRadius = 0.5, PlayerHeight = 1.33, PlayerBottom = -1;
        public const double BanditRadius = 0.22, BanditHeight = 1.05;
        const double Epsilon = 1e-9;

        public static double Charge(double held) { return Math.Clamp(held / FullDrawSeconds, 0, 1); }
        /// <summary>
        /// Stages 0, 1 and 2 give 6, 8 and 10; higher stages reuse the last entry.
        /// </summary>
        public static double MaxDamage(uint stage) { return FullDrawDamage[Math.Min((int)stage, FullDrawDamage.Length - 1)]; }
        /// <summary>
        /// Damage is held seconds times a per-second rate that rises from 2 to MaxDamage/1.5 as the
        /// draw goes from 0.5 to 1.5 s. At stage 0, charge 1 gives 1.5 × 4 = 6, charge 2/3 gives
        /// 1.0 × 3 = 3, and charge 1/3 gives 1.
        /// </summary>
        public static float Damage(double charge, uint stage) {
            var held = charge * FullDrawSeconds;
            var scale = Math.Clamp((held - MinDrawSeconds) / (FullDrawSeconds - MinDrawSeconds), 0, 1);
            var multiplier = MinDamage / MinDrawSeconds + (MaxDamage(stage) / FullDrawSeconds - MinDamage / MinDrawSeconds) * scale;
            return (float)(held * multiplier);
        }
        public static bool Slows(double charge, uint stage) { return stage >= SlowStage && charge >= 1; }
        public static double TimeScaleFor(double charge) { return TimeScaleWeak + (TimeScaleFull - TimeScaleWeak) * charge; }
        /// <summary>
        /// Speed grows with charge squared and is multiplied by the time scale, which is 2.25 at
        /// charge 0 and 1.5 at full charge: charge 0 gives 20.25 and charge 1 gives 60.
        /// </summary>
        public static double Speed(double charge) { return (BaseMinSpeed + (BaseMaxSpeed - BaseMinSpeed) * charge * charge) * TimeScaleFor(charge); }
        /// <summary>
        /// Gravity scales with the time scale squared and drag with it once, so the flight keeps
        /// its shape but plays faster.
        /// </summary>
        public static double GravityOf(ArrowTrajectory a) { return BaseGravity * a.TimeScale * a.TimeScale; }
        public static double DragOf(ArrowTrajectory a) { return BaseDrag * a.TimeScale; }
        /// <summary>
        /// Cells are 2 × 2 on X and Z; Floor puts x = -0.5 in cell -1.
        /// </summary>
        public static (int, int) Cell(StrikePoint p) { return ((int)Math.Floor(p.X / 2), (int)Math.Floor(p.Z / 2)); }

        public static ArrowTrajectory Launch(ulong shooterId, StrikePoint player, double yaw, double pitch, double charge, double at) {
            yaw = MeleeStrikeRules.FoldYaw(yaw) * Math.PI / 180;
            pitch = Math.Clamp(pitch, -80, 80) * Math.PI / 180;
            // Unit vector: yaw 0 aims along +Z and yaw 90 along +X.
            var d = new StrikePoint(Math.Sin(yaw) * Math.Cos(pitch), Math.Sin(pitch), Math.Cos(yaw) * Math.Cos(pitch));
            var scale = Speed(charge);
            return new ArrowTrajectory(shooterId,
                new StrikePoint(player.X + d.X * OriginForward, player.Y + OriginHeight + d.Y * OriginForward, player.Z + d.Z * OriginForward),
                new StrikePoint(d.X * scale, d.Y * scale, d.Z * scale),
                at, Cell(player), TimeScaleFor(charge));
        }

        /// <summary>
        /// Closed-form linear-drag flight: horizontal speed decays by e^(-kt) and vertical speed
        /// tends to -g/k, which is 36.75 at time scale 1.5. k must be nonzero.
        /// </summary>
        public static StrikePoint Position(ArrowTrajectory a, double elapsed) {
            var k = DragOf(a);
            var e = Math.Exp(-k * elapsed);
            var i = (1 - e) / k;
            var gk = GravityOf(a) / k;
            return new StrikePoint(a.Origin.X + a.Velocity.X * i, a.Origin.Y + (a.Velocity.Y + gk) * i - gk * elapsed, a.Origin.Z + a.Velocity.Z * i);
        }

        public static StrikePoint Velocity(ArrowTrajectory a, double elapsed) {
            var k = DragOf(a);
            var e = Math.Exp(-k * elapsed);
            var gk = GravityOf(a) / k;
            return new StrikePoint(a.Velocity.X * e, (a.Velocity.Y + gk) * e - gk, a.Velocity.Z * e);
        }

        static StrikePoint Lerp(StrikePoint a, StrikePoint b, double u) { return new StrikePoint(a.X + (b.X - a.X) * u, a.Y + (b.Y - a.Y) * u, a.Z + (b.Z - a.Z) * u); }

        /// <summary>
        /// Returns the first u in [low, 1] where segment a→b is inside the candidate's upright
        /// cylinder, or null. Bosses carry their own size; other non-player kinds use the bandit
        /// constants.
        /// </summary>
        static double? Cylinder(StrikePoint a, StrikePoint b, StrikeCandidate c, double low) {
            var boss = c.Kind == CombatTargetKind.Boss;
            var r = boss ? c.Radius : c.Kind == CombatTargetKind.Player ? PlayerRadius : BanditRadius;
            var bottom = c.Kind == CombatTargetKind.Player ? PlayerBottom : GroundY;
            var h = boss ? c.Height : c.Kind == CombatTargetKind.Player ? PlayerHeight : BanditHeight;
            var dx = b.X - a.X; var dy = b.Y - a.Y; var dz = b.Z - a.Z;
            var ox = a.X - c.Position.X; var oz = a.Z - c.Position.Z;
            var t0 = low;
            var t1 = 1.0;
            var d2 = dx * dx + dz * dz;
            double top, bot;
            // Solves |o + u·d|² = r² in XZ. Example: o (0, -1), d (0, 2) and r 0.22 give bq -2, q
            // 0.1936, and u from 0.39 to 0.61.
            if (d2 < 1e-18) { if (ox * ox + oz * oz > r * r) return null; } else {
                var bq = ox * dx + oz * dz;
                var q = bq * bq - d2 * (ox * ox + oz * oz - r * r);
                if (q < 0) return null;
                t0 = Math.Max(t0, (-bq - Math.Sqrt(q)) / d2);
                t1 = Math.Min(t1, (-bq + Math.Sqrt(q)) / d2);
            }
            // top is the lower bound: a player spans Y - 1 to Y + 0.33.
            top = c.Position.Y + bottom; bot = top + h;
            if (Math.Abs(dy) < 1e-18) { if (a.Y < top || a.Y > bot) return null; } else {
                var c0 = (top - a.Y) / dy; var c1 = (bot - a.Y) / dy;
                t0 = Math.Max(t0, Math.Min(c0, c1)); t1 = Math.Min(t1, Math.Max(c0, c1));
            }
            if (t0 > t1 + Epsilon || t0 > 1 || t1 < low) return null;
            return Math.Clamp(t0, low, 1);
        }

        /// <summary>
        /// Same-time ties: hits come before Blocked, then Ground, then other reasons; among hits
        /// players come first, then lower Id.
        /// </summary>
        static (int, int, ulong) Rank(ArrowIntersection end) { return end.Target == null ? (end.Reason == ArrowEnd.Blocked ? 1 : end.Reason == ArrowEnd.Ground ? 2 : 3, 0, 0) : (0, end.Target.Value.Kind == CombatTargetKind.Player ? 1 : 2, end.Target.Value.Id); }
        static void Choose(ref ArrowIntersection? best, ArrowIntersection end) { if (best == null || end.At < best.Value.At - Epsilon || (Math.Abs(end.At - best.Value.At) <= Epsilon && Rank(end).CompareTo(Rank(best.Value)) < 0)) best = end; }

        public static ArrowIntersection? Advance(ArrowTrajectory arrow, double t0, double t1,
            IReadOnlyList<StrikeCandidate> candidates, bool friendlyFire, Func<int, int, bool> blocked,
            Func<StrikePoint, bool> obstacleBlocked = null) {
            if (t1 < t0 || t1 < arrow.FiredAt) return null;
            var f0 = Math.Clamp(t0 - arrow.FiredAt, 0, MaxFlightSeconds);
            var f1 = Math.Clamp(t1 - arrow.FiredAt, 0, MaxFlightSeconds);
            // Epsilon keeps a time on a step boundary from rounding into the earlier step.
            for (int i = Math.Min(Steps - 1, (int)Math.Floor(f0 / StepSeconds + Epsilon)); i < Steps; i++) {
                var begin = i * StepSeconds; var end = (i + 1) * StepSeconds;
                if (begin > f1) break;
                // Each step's curve is replaced by its chord; u0 and u1 clip the chord to the
                // window.
                var a = Position(arrow, begin); var b = Position(arrow, end);
                var u0 = Math.Clamp((f0 - begin) / StepSeconds, 0, 1);
                var u1 = Math.Clamp((f1 - begin) / StepSeconds, 0, 1);
                if (u1 < u0) continue;
                ArrowIntersection Make(double u, ArrowEnd reason, StrikeCandidate? target = null) => new ArrowIntersection(reason,
                    arrow.FiredAt + begin + u * StepSeconds, Lerp(a, b, u), target);
                ArrowIntersection? best = null;
                // The shooter is skipped for steps starting within SelfHitGraceSeconds; non-player
                // kinds ignore friendlyFire.
                foreach (var c in candidates) { if (!c.Alive || (c.Kind == CombatTargetKind.Player && (!friendlyFire || (c.Id == arrow.ShooterId && begin + Epsilon < SelfHitGraceSeconds)))) continue;
                    var u = Cylinder(a, b, c, u0); if (u != null && u <= u1 + Epsilon) Choose(ref best, Make(u.Value, ArrowEnd.Hit, c)); }
                var distance = Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2) + Math.Pow(b.Z - a.Z, 2));
                // Walls are sampled about every 0.1 units: a 0.35-unit chord samples u 0, 0.25,
                // 0.5, 0.75 and 1, stopping at the first blocked sample. The start cell is never
                // wall-blocked.
                var steps = (int)Math.Max(1, Math.Ceiling(distance / 0.1));
                for (int j = 0; j <= steps; j++) { var u = j / (double)steps; if (u + Epsilon < u0 || u > u1 + Epsilon) continue; var p = Lerp(a, b, u); var c = Cell(p);
                    var wallBlocked = c != arrow.StartCell && blocked(c.Item1, c.Item2);
                    var obstacle = !wallBlocked && obstacleBlocked != null && obstacleBlocked(p);
                    if (wallBlocked || obstacle) { Choose(ref best, Make(u, ArrowEnd.Blocked)); break; } }
                var p0 = Lerp(a, b, u0);
                // The ground is hit at u0 if the window starts below ground, otherwise where a
                // descending chord crosses GroundY: a.Y 0.2 to b.Y -0.2 gives u 0.5.
                if (p0.Y < GroundY || (b.Y < GroundY && b.Y < a.Y)) { var u = p0.Y < GroundY ? u0 : Math.Max(u0, (GroundY - a.Y) / (b.Y - a.Y)); if (u <= u1 + Epsilon) Choose(ref best, Make(u, ArrowEnd.Ground)); }
                // Expiry is reported only on the final step, once the window reaches 15 s.
                if (i == Steps - 1 && f1 >= MaxFlightSeconds) Choose(ref best, Make(1, ArrowEnd.Expired));
                // The first step with any event returns, so later steps are never checked.
                if (best != null) return best;
            }
            return null;
        }
    }
}
