using CallaDex.Bot;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Enemy
{
    public sealed partial class EnemyNavigationWorld
    {
        // The cached answers of one capture: a cell slot or an edge slot holds
        // 0 until asked, then 1 for clear and -1 for blocked.
        sealed partial class Snapshot
        {
            int Index(Vector2Int cell)
            {
                return (cell.y - OriginY) * Size.x + cell.x;
            }

            bool Contains(Vector2Int cell)
            {
                return cell.x >= 0 && cell.y >= OriginY && cell.x < Size.x && cell.y < Size.y;
            }

            // The captured terrain alone: outside the grid or a blocked cell.
            // Vehicles are tested separately along a segment.
            public bool CellBlocked(Vector2Int cell)
            {
                return !Contains(cell) || cells[Index(cell)];
            }

            // Terrain, or a carriage standing over the cell's centre.
            public bool Blocked(Vector2Int cell)
            {
                if (CellBlocked(cell)) return true;
                if (vehicles.Length == 0) return false;
                int index = Index(cell);
                if (occupied[index] == 0)
                    occupied[index] = VehicleBlocked(RoadGrid.CellToWorld(cell)) ? (sbyte)-1 : (sbyte)1;
                return occupied[index] < 0;
            }

            // A step between neighbouring cell centres is answered once per
            // capture, in both directions; any other segment is checked exactly.
            public bool SegmentClear(Vector3 from, Vector3 to)
            {
                Vector2Int a = RoadGrid.WorldToCell(from);
                Vector2Int b = RoadGrid.WorldToCell(to);
                int direction = Direction(b - a);
                if (direction < 0 || !Contains(a) || !Contains(b) || !IsCentre(from, a) || !IsCentre(to, b))
                    return Check(from, to);
                int edge = Index(a) * 4 + direction;
                if (edges[edge] == 0)
                {
                    sbyte answer = Check(from, to) ? (sbyte)1 : (sbyte)-1;
                    edges[edge] = answer;
                    edges[Index(b) * 4 + (direction + 2) % 4] = answer;
                }
                return edges[edge] > 0;
            }

            bool Check(Vector3 from, Vector3 to)
            {
                EdgeCheckCount++;
                return EnemyNavigationWorld.SegmentClear(Size, OriginY, from, to, cellCheck,
                                                         vehicles.Length == 0 ? null : vehicleCheck, radius);
            }

            static int Direction(Vector2Int step)
            {
                for (int i = 0; i < SoloBotNavigation.Directions.Length; i++)
                    if (SoloBotNavigation.Directions[i] == step)
                        return i;
                return -1;
            }

            static bool IsCentre(Vector3 point, Vector2Int cell)
            {
                Vector3 centre = RoadGrid.CellToWorld(cell);
                return point.x == centre.x && point.z == centre.z;
            }
        }
    }
}
