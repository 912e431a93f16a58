/*
 * Checks the grid pathfinder the solo bot uses: SoloBotNavigation.Find searches from a start cell
 * over the stage obstruction map until the goal predicate holds, and returns the path cell by
 * cell.
 */
using System.Collections.Generic;
using CallaDex.Bot;
using CallaDex.Stage;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Bot
{
    /// <summary>
    /// Tests in the Engine collection do not run in parallel with each other, because they share
    /// engine state.
    /// </summary>
    [Collection("Engine")]
    public class SoloBotNavigationTests
    {
        [Fact]
        public void FindsTheShortestPathAroundTheStageObstructions()
        {
            PlayerLoopHost.Reset();
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            // A river across row 2 with one opened bridge cell at x=3, and a mountain on (0,1).
            var river = new List<Vector2Int>();
            for (int x = 0; x < 4; x++) river.Add(new Vector2Int(x, 2));
            layout.Fill(40, new Vector2Int(4, 4), new Vector2Int(-1, -1), river, new[] { new Vector2Int(0, 1) });
            var map = new GameObject("Map").AddComponent<StageObstructionMap>();
            map.ConfigureRuntime(layout, null);

            // With every river cell on row 2 closed, row 3 cannot be reached, so Find fails.
            Assert.False(SoloBotNavigation.Find(map.GridSize, new Vector2Int(0, 0), map.IsObstructed,
                cell => cell == new Vector2Int(0, 3), out _));

            Assert.True(map.OpenRiverCell(new Vector2Int(3, 2)));
            Assert.True(SoloBotNavigation.Find(map.GridSize, new Vector2Int(0, 0), map.IsObstructed,
                cell => cell == new Vector2Int(0, 3), out var path));
            // The path goes right first because (0,1) is a mountain, crosses at (3,2), the only
            // open river cell, then walks back along row 3: ten cells, nine steps.
            Assert.Equal(new[]
            {
                new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(1, 1), new Vector2Int(2, 1),
                new Vector2Int(3, 1), new Vector2Int(3, 2), new Vector2Int(3, 3), new Vector2Int(2, 3),
                new Vector2Int(1, 3), new Vector2Int(0, 3)
            }, path);
        }
    }
}
