using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 도로의 모양(직선/커브)과 회전을 함께 담은 "칸에 놓인 타일 하나".
    ///
    /// 방향별 이웃 칸 오프셋:
    ///   North = (0,+1), East = (+1,0), South = (0,-1), West = (-1,0)
    ///
    /// 모양 정의는 회전 0 기준:
    ///   Straight: North + South
    ///   Curve:    North + East    (반대쪽은 회전으로 나온다)
    /// 회전은 90도 단위로만 허용한다.
    /// </summary>
    public readonly struct RoadTilePiece
    {
        /// <summary>한 칸에서 나올 수 있는 회전 경우의 수. 90도 단위.</summary>
        public const int RotationCount = 4;

        /// <summary>타일이 이어 줄 수 있는 네 방향.</summary>
        public static readonly RoadDirection[] AllDirections =
            { RoadDirection.North, RoadDirection.East, RoadDirection.South, RoadDirection.West };

        /// <summary>
        /// Shape order decides TryFind's preference: Straight is tried before Curve, so a two-way
        /// mask that both could match resolves to a straight tile.
        /// </summary>
        public static readonly RoadTileShape[] AllShapes =
            { RoadTileShape.Straight, RoadTileShape.Curve };

        public RoadTilePiece(RoadTileShape shape, int rotationSteps = 0)
        {
            Shape = shape;
            // Steps are normalized here, so callers may pass negative or large values; for
            // example, -1 is stored as 3 and 5 as 1.
            RotationSteps = Normalize(rotationSteps);
        }

        /// <summary>타일 종류(직선/커브)</summary>
        public RoadTileShape Shape { get; }

        /// <summary>회전. 시계 방향 90도 단위, 항상 0~3으로 정규화된다.</summary>
        public int RotationSteps { get; }

        /// <summary>이 타일이 이어 주는 방향들</summary>
        public RoadDirection Connections => Rotate(BaseConnections(Shape), RotationSteps);

        /// <summary>시각화 회전각 (Y축, 시계 방향)</summary>
        public float YawDegrees => RotationSteps * 90f;

        public bool ConnectsTo(RoadDirection direction)
        {
            // True when the direction's bit is in the mask. A combined mask passes if any one of
            // its bits is present.
            return (Connections & direction) != 0;
        }

        /// <summary>같은 모양을 시계 방향으로 <paramref name="steps"/>번 돌린 타일</summary>
        public RoadTilePiece Rotated(int steps)
        {
            return new RoadTilePiece(Shape, RotationSteps + steps);
        }

        /// <summary>
        /// Keeps the current rotation while swapping the shape, so the connections can change, for
        /// example from North+South to North+East at step 0.
        /// </summary>
        public RoadTilePiece WithShape(RoadTileShape shape)
        {
            return new RoadTilePiece(shape, RotationSteps);
        }

        /// <summary>회전 0 기준 모양의 연결 방향</summary>
        public static RoadDirection BaseConnections(RoadTileShape shape)
        {
            switch (shape)
            {
                case RoadTileShape.Straight: return RoadDirection.North | RoadDirection.South;
                case RoadTileShape.Curve: return RoadDirection.North | RoadDirection.East;
                // Unknown shapes connect nowhere, which means TryFind can never return them.
                default: return RoadDirection.None;
            }
        }

        public static RoadDirection Opposite(RoadDirection direction)
        {
            switch (direction)
            {
                case RoadDirection.North: return RoadDirection.South;
                case RoadDirection.East: return RoadDirection.West;
                case RoadDirection.South: return RoadDirection.North;
                case RoadDirection.West: return RoadDirection.East;
                // None or combined masks have no single opposite and come back as None.
                default: return RoadDirection.None;
            }
        }

        /// <summary>그 방향으로 한 칸 간 이웃의 오프셋.</summary>
        public static Vector2Int Offset(RoadDirection direction)
        {
            switch (direction)
            {
                case RoadDirection.North: return new Vector2Int(0, 1);
                case RoadDirection.East: return new Vector2Int(1, 0);
                case RoadDirection.South: return new Vector2Int(0, -1);
                case RoadDirection.West: return new Vector2Int(-1, 0);
                // Combined or None directions give a zero offset, which points back at the same
                // cell.
                default: return Vector2Int.zero;
            }
        }

        /// <summary>
        /// 원하는 연결 방향을 이어 주는 타일을 하나 고른다.
        /// 직선을 먼저 보고, 안 맞으면 커브를 본다.
        /// </summary>
        public static bool TryFind(RoadDirection connections, out RoadTilePiece piece)
        {
            // Tries all 8 shape and rotation pairs and returns the first exact match. Masks with
            // one, three or four directions match nothing, so the method returns false.
            foreach (var shape in AllShapes)
            {
                for (int steps = 0; steps < RotationCount; steps++)
                {
                    var candidate = new RoadTilePiece(shape, steps);
                    // The match must be exact: a mask that is only a subset of a tile's
                    // connections is not accepted.
                    if (candidate.Connections == connections)
                    {
                        piece = candidate;
                        return true;
                    }
                }
            }
            // On failure the out value is the default struct, which is Straight at rotation 0 as
            // long as Straight is the enum's zero value.
            piece = default;
            return false;
        }

        public override string ToString()
        {
            return $"{Shape}@{RotationSteps * 90}° ({Connections})";
        }

        private static RoadDirection Rotate(RoadDirection mask, int steps)
        {
            // Only the low four bits take part in the rotation, so any higher flag bits are
            // dropped.
            int bits = (int)mask & 0b1111;
            steps = Normalize(steps);
            // A 4-bit left rotate moves each bit one direction clockwise. For example, the Curve
            // mask N|E rotated by 1 becomes E|S, which assumes the flag bits run N, E, S, W from
            // low to high. When steps is 0, the right shift by 4 clears all bits, so the mask
            // comes back unchanged.
            return (RoadDirection)(((bits << steps) | (bits >> (RotationCount - steps))) & 0b1111);
        }

        private static int Normalize(int steps)
        {
            // The double modulo keeps the result in 0 to 3 for negative input, since C# % keeps
            // the sign of the dividend (-5 % 4 is -1, and the result here is 3).
            return ((steps % RotationCount) + RotationCount) % RotationCount;
        }
    }
}
