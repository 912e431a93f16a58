/*
 * Checks enemy navigation on a 5×5 stage where mountains fill column 2 from row 0 up to a given
 * row. World builds the layout, configures an obstruction map from it and wraps that in a
 * navigation world. Capture then starts a search from cell (0,0), and TryRoute asks for a route to
 * cell (4,0). A wall up to row 3 leaves row 4 open to route through, and a wall up to row 4 closes
 * the column.
 */
using System.Linq;
using CallaDex.Enemy;
using CallaDex.Stage;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Enemy
{
    [Collection("Engine")]
    public class EnemyNavigationTests
    {
        /// <summary>A 5×5 stage whose mountains fill column 2 from row 0 up to the given row.</summary>
        private static EnemyNavigationWorld World(int wallTop)
        {
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            layout.Fill(40, new Vector2Int(5, 5), new Vector2Int(-1, -1), new Vector2Int[0],
                Enumerable.Range(0, wallTop + 1).Select(y => new Vector2Int(2, y)));
            var map = new GameObject("Map").AddComponent<StageObstructionMap>();
            map.ConfigureRuntime(layout, null);
            return new EnemyNavigationWorld(map);
        }

        [Fact]
        public void RoutesAroundAWallThroughItsGap()
        {
            // The loop host is reset first, because tests in the Engine collection share it.
            PlayerLoopHost.Reset();
            var world = World(3);
            var navigation = world.Capture(RoadGrid.CellToWorld(new Vector2Int(0, 0)));

            Assert.True(navigation.TryRoute(new EnemyNavigationCandidate(7, RoadGrid.CellToWorld(new Vector2Int(4, 0))), out var route));
            Assert.Equal(EnemyNavigationStatus.Found, navigation.RouteStatus);
            Assert.Contains(new Vector2Int(2, 4), route.Cells);
            // No route cell lies in column 2 below the gap at row 4.
            Assert.DoesNotContain(route.Cells, cell => cell.x == 2 && cell.y < 4);
            Assert.Equal(new Vector2Int(4, 0), route.Cells.Last());
            // Twelve steps of 2 units: up four rows, across four columns, down four rows.
            Assert.Equal(24f, route.Distance, 3);
            // The search made at least one edge check to find the route.
            Assert.True(world.EdgeCheckCount > 0);
        }

        [Fact]
        public void ReportsNoRouteWhenWalledIn()
        {
            PlayerLoopHost.Reset();
            var world = World(4);
            var navigation = world.Capture(RoadGrid.CellToWorld(new Vector2Int(0, 0)));

            // The search ran to completion, so the failed route is a real absence rather than an
            // unfinished search.
            Assert.Equal(EnemySearchStatus.Complete, navigation.Status);
            Assert.False(navigation.TryRoute(new EnemyNavigationCandidate(7, RoadGrid.CellToWorld(new Vector2Int(4, 0))), out var route));
            Assert.Null(route);
            Assert.Equal(EnemyNavigationStatus.RouteUnavailable, navigation.RouteStatus);
            // A direct move from (1,0) to (3,0) would cross the wall, and CanMove refuses it.
            Assert.False(world.CanMove(RoadGrid.CellToWorld(new Vector2Int(1, 0)), RoadGrid.CellToWorld(new Vector2Int(3, 0))));
        }
    }
}
