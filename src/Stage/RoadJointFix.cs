using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 새 조각을 이으려고 함께 다시 놓는 기존 칸 하나.
    /// <see cref="IsRequired"/>가 false 면 다시 놓을 칸이 없다.
    /// </summary>
    public readonly struct RoadJointFix
    {
        /// <summary>보정이 필요하지 않다.</summary>
        public static readonly RoadJointFix None = default;

        public RoadJointFix(Vector2Int cell, RoadTilePiece piece)
        {
            Cell = cell;
            Piece = piece;
            // Only this constructor sets IsRequired, so default and None mean no fix.
            IsRequired = true;
        }

        /// <summary>다시 놓는 칸.</summary>
        public Vector2Int Cell { get; }

        /// <summary>그 칸에 새로 놓이는 조각.</summary>
        public RoadTilePiece Piece { get; }

        /// <summary>true 면 이 칸을 다시 놓아야 한다.</summary>
        public bool IsRequired { get; }

        public override string ToString()
        {
            // The text differs only by IsRequired; None ignores Cell and Piece.
            return IsRequired ? $"Joint {Cell} -> {Piece}" : "Joint None";
        }
    }
}
