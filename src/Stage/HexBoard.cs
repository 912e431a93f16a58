/*
 * Contracts for a road-tile holder that reports, consumes or receives tiles, and for checking
 * whether a grid cell is obstructed.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    public interface IRoadTileHolder
    {
        bool HasRoadTile { get; }
        bool TryConsumeRoadTile();
        bool TryReceiveRoadTile();
    }

    public interface IRoadCellObstruction
    {
        bool IsObstructed(Vector2Int cell);
    }
}
