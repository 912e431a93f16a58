using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// The road grid. Every road width in the game is set by this constant and by nothing else.
    /// Width is deliberately data rather than a property of a prefab: once a prefab's footprint
    /// is measured from meshes, changing scale stops changing size and starts changing physics.
    /// </summary>
    public static class RoadGrid
    {
        public const float CellSize = 2f;

        public static Vector3 CellToWorld(Vector2Int cell, float height = 0f)
        {
            // Returns the centre of the cell. For example, cell (1,-1) maps to (3, h, -1).
            return new Vector3((cell.x + 0.5f) * CellSize, height, (cell.y + 0.5f) * CellSize);
        }

        public static Vector2Int WorldToCell(Vector3 worldPosition)
        {
            // Floors instead of truncating, so negative positions land in the right cell: x = -0.5
            // maps to -1, not 0.
            return new Vector2Int(
                Mathf.FloorToInt(worldPosition.x / CellSize),
                Mathf.FloorToInt(worldPosition.z / CellSize));
        }
    }
}
