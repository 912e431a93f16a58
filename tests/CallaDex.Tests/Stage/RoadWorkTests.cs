/*
 * Drives the work key through PlayerWorkInput.BeginWork on a 12 × 12 map with one river cell at
 * (5, 3). A player built on a cell aims at the cell one row north. If that cell holds a road tile
 * that can be recovered, the key takes it into the hand. With two pieces of wood the key bridges
 * the aimed river cell and opens it, and with neither it finds no work. The last test shows that
 * removing a bridge's rows closes the river cell again.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    /// <summary>The work key's dispatch (PlayerWorkInput) reaching the road and bridge handlers of a player.</summary>
    [Collection("Engine")]
    public class RoadWorkTests
    {
        static readonly Vector2Int River = new Vector2Int(5, 3);

        static GameObject World(out RoadManager roads, out StageObstructionMap map)
        {
            var world = new GameObject("World");
            // The world is built inactive so the map's layout is configured before its components
            // enable.
            world.SetActive(false);
            map = world.AddComponent<StageObstructionMap>();
            roads = world.AddComponent<RoadManager>();
            world.AddComponent<BridgeManager>();
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            // Stage 1, size 12 × 12, goal (5, 10), River as the only river cell and an empty last
            // list.
            layout.Fill(1, new Vector2Int(12, 12), new Vector2Int(5, 10), new[] { River }, new Vector2Int[0]);
            map.ConfigureRuntime(layout, null);
            PlayerLoopHost.ActivateSceneObjects(world);
            return world;
        }

        /// <summary>A player on the given cell facing north, with the road and bridge tools a player carries.</summary>
        static GameObject Player(Vector2Int cell)
        {
            var player = new GameObject("Player");
            player.SetActive(false);
            // The player keeps its default rotation. In these tests that makes the aimed cell the
            // one at row + 1.
            player.transform.position = RoadGrid.CellToWorld(cell);
            player.AddComponent<PlayerCarry>();
            player.AddComponent<PlayerRoadTileCarry>();
            var recoverer = player.AddComponent<RoadRecoverer>();
            var binder = player.AddComponent<RoadInputBinder>();
            // The binder is wired to this player's own recoverer.
            CoreFixture.Set(binder, "recoverer", recoverer);
            player.AddComponent<BridgeInstaller>();
            player.AddComponent<PlayerWorkInput>();
            PlayerLoopHost.ActivateSceneObjects(player);
            return player;
        }

        [Fact]
        public void WorkKeyRecoversTheAimedRoadTileIntoTheHand()
        {
            CoreFixture.Reset();
            var world = World(out var roads, out _);
            // From (5, 1) the player aims at (5, 2).
            var player = Player(new Vector2Int(5, 1));
            try
            {
                var straight = new RoadTilePiece(RoadTileShape.Straight, 0);
                // The tiles are installed directly into the road manager rather than from the
                // hand, so the hand starts empty.
                Assert.True(roads.TryInstallTile(new Vector2Int(5, 1), straight));
                Assert.True(roads.TryInstallTile(new Vector2Int(5, 2), straight));
                var hand = player.GetComponent<PlayerRoadTileCarry>();

                // A tile the procession has passed stays: the work key finds nothing to do.
                roads.MarkProcessionPassed(new Vector2Int(5, 2));
                // The aimed tile at (5, 2) has been passed by the procession, so recovery is
                // refused and no other work applies.
                Assert.False(player.GetComponent<PlayerWorkInput>().BeginWork());
                Assert.Equal(RoadRemovalBlockReason.ProcessionPassed, player.GetComponent<RoadRecoverer>().Evaluate(new Vector2Int(5, 2)));
                Assert.Equal(0, hand.Count);

                player.transform.position = RoadGrid.CellToWorld(new Vector2Int(5, 0));
                // From (5, 0) the aim moves to (5, 1), which has not been passed. Its tile comes
                // off into the hand, and the tile at (5, 2) stays.
                Assert.True(player.GetComponent<PlayerWorkInput>().BeginWork());
                Assert.False(roads.TryGetPiece(new Vector2Int(5, 1), out _));
                Assert.True(roads.TryGetPiece(new Vector2Int(5, 2), out _));
                Assert.Equal(1, hand.Count);
            }
            finally
            {
                Object.DestroyImmediate(player);
                Object.DestroyImmediate(world);
            }
        }

        [Fact]
        public void WorkKeyWithWoodInHandBridgesTheAimedRiverCell()
        {
            CoreFixture.Reset();
            var world = World(out _, out var map);
            // From (5, 2), one row south of the river, the player aims at the river cell.
            var player = Player(River + Vector2Int.down);
            try
            {
                var carry = player.GetComponent<PlayerCarry>();
                var bridges = world.GetComponent<BridgeManager>();
                Assert.True(carry.TryCarry(ResourceType.Wood, 1));
                // One piece of wood is not enough for a bridge, and the key finds no other work.
                Assert.False(player.GetComponent<PlayerWorkInput>().BeginWork());
                Assert.False(bridges.IsBridged(River));
                Assert.Equal(BridgePlacementBlockReason.NotEnoughWood, player.GetComponent<BridgeInstaller>().CurrentBlockReason);

                // A second piece makes two, and the bridge uses both, opening the river cell.
                Assert.True(carry.TryCarry(ResourceType.Wood, 1));
                Assert.True(map.IsRiverClosed(River));
                Assert.True(player.GetComponent<PlayerWorkInput>().BeginWork());
                Assert.True(bridges.IsBridged(River));
                Assert.False(map.IsRiverClosed(River));
                Assert.Equal(0, carry.HeldAmount);
            }
            finally
            {
                Object.DestroyImmediate(player);
                Object.DestroyImmediate(world);
            }
        }

        [Fact]
        public void RemovingTheRowsOfABridgeClosesItsRiverCellAgain()
        {
            CoreFixture.Reset();
            var world = World(out _, out var map);
            try
            {
                var bridges = world.GetComponent<BridgeManager>();
                Assert.True(bridges.TryBuild(River));
                Assert.False(map.IsRiverClosed(River));

                // Rows 0 to 12 cover the whole 12-row map, so the bridge on row 3 is removed and
                // its river cell closes again.
                bridges.RemoveYRange(0, 12, new System.Collections.Generic.HashSet<Vector2Int>());
                Assert.False(bridges.IsBridged(River));
                Assert.True(map.IsRiverClosed(River));
            }
            finally
            {
                Object.DestroyImmediate(world);
            }
        }
    }
}
