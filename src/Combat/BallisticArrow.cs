/*
 * Plain value types for simulated arrows: a vertical cylinder obstacle, a frozen launch state, and
 * a record of how and where a flight ended.
 */
namespace CallaDex.Combat {
    public readonly struct ArrowObstacle {
        public readonly StrikePoint Root;
        public readonly double Radius, Bottom, Height;
        public ArrowObstacle(StrikePoint root, double radius, double bottom, double height) {
            Root = root; Radius = radius; Bottom = bottom; Height = height;
        }
        /// <summary>
        /// The test is inclusive and works on a vertical cylinder. For example, Root.Y 2, Bottom 1
        /// and Height 3 accept Y from 3 to 6 within Radius horizontally.
        /// </summary>
        public bool Contains(StrikePoint p) {
            double dx = p.X - Root.X, dz = p.Z - Root.Z;
            return dx * dx + dz * dz <= Radius * Radius &&
                p.Y >= Root.Y + Bottom && p.Y <= Root.Y + Bottom + Height;
        }
    }

    /// <summary>
    /// Frozen launch state.
    /// </summary>
    public readonly struct ArrowTrajectory {
        public readonly ulong ShooterId;
        public readonly StrikePoint Origin, Velocity;
        public readonly double FiredAt;
        public readonly (int X, int Z) StartCell;
        public readonly double TimeScale;
        /// <summary>
        /// When no time scale is given, it defaults to 1.5.
        /// </summary>
        public ArrowTrajectory(ulong shooterId, StrikePoint origin, StrikePoint velocity,
                               double firedAt, (int, int) startCell, double timeScale = 1.5) {
            ShooterId = shooterId; Origin = origin; Velocity = velocity; FiredAt = firedAt;
            StartCell = startCell; TimeScale = timeScale;
        }
    }

    public readonly struct ArrowIntersection {
        public readonly ArrowEnd Reason; public readonly double At;
        public readonly StrikePoint Position;
        /// <summary>
        /// Null when the flight ended without a strike candidate.
        /// </summary>
        public readonly StrikeCandidate? Target;
        public ArrowIntersection(ArrowEnd reason, double at, StrikePoint position,
                                 StrikeCandidate? target = null) {
            Reason = reason; At = at; Position = position; Target = target;
        }
    }
}
