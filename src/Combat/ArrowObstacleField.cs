/*
 * Answers whether a point lies inside any arrow obstacle using a grid of cells. Add registers an
 * obstacle in every cell its square bounds overlap, so Contains needs to test only the point's own
 * cell. Once UseBake supplies a bake, Contains delegates to it with the supplied callback and
 * ignores the grid entirely.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.Combat
{
    public sealed class ArrowObstacleField
    {
        readonly Dictionary<ValueTuple<int, int>, List<ArrowObstacle>> cells = new Dictionary<ValueTuple<int, int>, List<ArrowObstacle>>();
        ArrowCollisionBake bake;
        Func<int, int, ValueTuple<int, int>> gathered;
        public void UseBake(ArrowCollisionBake value, Func<int, int, ValueTuple<int, int>> nodeGathered) { bake = value; gathered = nodeGathered; }
        public void Add(ArrowObstacle obstacle)
        {
            // The obstacle's bounding square in X/Z; Y is irrelevant to the cell lookup, so it is
            // passed as 0.
            var min = ArrowRules.Cell(new StrikePoint(obstacle.Root.X - obstacle.Radius, 0, obstacle.Root.Z - obstacle.Radius));
            var max = ArrowRules.Cell(new StrikePoint(obstacle.Root.X + obstacle.Radius, 0, obstacle.Root.Z + obstacle.Radius));
            for (var x = min.Item1; x <= max.Item1; x++)
                for (var z = min.Item2; z <= max.Item2; z++)
                {
                    var key = (x, z);
                    if (!cells.TryGetValue(key, out var bucket)) cells[key] = bucket = new List<ArrowObstacle>();
                    bucket.Add(obstacle);
                }
        }
        public bool Contains(StrikePoint point)
        {
            if (bake != null) return bake.ContainsGathered(point, gathered);
            // A point in a cell that no obstacle reached cannot be inside one.
            if (!cells.TryGetValue(ArrowRules.Cell(point), out var bucket)) return false;
            foreach (var obstacle in bucket) if (obstacle.Contains(point)) return true;
            return false;
        }
    }
}
